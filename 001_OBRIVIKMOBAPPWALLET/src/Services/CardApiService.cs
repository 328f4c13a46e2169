/*
 * Wraps the wallet API's card operations (listing, balance, add, activate, remove, lock, unlock,
 * transactions, reorder, cancel, plastic-less activation and e-component link) in typed
 * ApiResponse results. Each method builds a request, mostly through
 * CardExecuteOperation.ToRequest, and sends it with WalletApiService.PostAsync. The typed
 * overloads take a selector that picks the part of the response to return as Result. The list,
 * balance and transaction calls also write successful results into the cache service, and the list
 * call stores the legal info on the session. The caller's CancellationTokenSource is passed
 * straight to every post.
 */
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Models.Requests;
using OBRIVIK.MOB.APP.WALLET.Models.Responses;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using OBRIVIK.MOB.APP.WALLET.Models.Dtos;

namespace OBRIVIK.MOB.APP.WALLET.Services
{
    public class CardApiService : ICardApiService
    {
        #region Constants

        /// <summary>
        /// Milliseconds, so a successful lock or unlock returns five seconds after the server
        /// replies.
        /// </summary>
        private const int DELAY_LOCK_UNLOCK_SUCCESS = 5000;

        #endregion

        #region Dependency Injections

        /// <summary>
        /// These three services are looked up from the ServiceLocator on each use, so they must be
        /// registered before any method runs.
        /// </summary>
        static IWalletApiService WalletApiService => ServiceLocator.Get<IWalletApiService>();

        static ICacheService Cache => ServiceLocator.Get<ICacheService>();

        static ISessionService SessionService => ServiceLocator.Get<ISessionService>();

        #endregion

        public async Task<ApiResponse<IList<CardDto>>> GetListAsync(CancellationTokenSource cancellationTokenSource)
        {
            var request = CardExecuteOperation.GetCardList.ToRequest();
            var response = await WalletApiService.PostAsync<CardExecuteRequest, CardExecuteResponse, CardExecuteResponse>(request, (resp) => resp, cancellationTokenSource);

            // Result starts as an empty list, so a failed call hands back an empty list rather
            // than null, together with the server's type, code and error message.
            var apiResponse = new ApiResponse<IList<CardDto>>
            {
                Result = new List<CardDto>(),
                Type = response.Type,
                Code = response.Code,
                ErrorMessage = response.ErrorMessage,
            };

            if (apiResponse.IsSuccess() && response.Result != null)
            {
                SessionService.FintechLegalInfo = response.Result.LegalContainer;
                apiResponse.Result = response.Result.Cards;
                // The cards are copied into a new list before caching, and the cache is stamped
                // with the current time by the single-argument SetCachedCardsAsync.
                await Cache.SetCachedCardsAsync(new List<CardDto>(apiResponse.Result));
            }

            return apiResponse;
        }

        public async Task<ApiResponse<CardDto>> GetCardBalanceAsync(CardDto card, CancellationTokenSource cancellationTokenSource)
        {

            // A null card returns null, not an ApiResponse, so callers must check for null before
            // reading status.
            if (card == null)
                return null;

            // Only the card number and product go out, together with the session user's identifier
            // and email, so SessionService.User must be set.
            var request = new CardBalanceGetItemRequest
            {
                User = new UserDto
                {
                    Identifier = SessionService.User.Identifier,
                    Email = SessionService.User.Email
                },
                Card = new CardDto
                {
                    Number = card.Number,
                    ProductNullable = card.ProductNullable,
                },
            };

            var response = await WalletApiService.PostAsync<CardBalanceGetItemRequest, CardBalanceGetItemResponse, CardBalanceGetItemResponse>(request, (resp) => resp, cancellationTokenSource);

            var cardResponse = new ApiResponse<CardDto>
            {
                Code = response.Code,
                ErrorMessage = response.ErrorMessage,
                TokenSession = response.TokenSession,
                Type = response.Type,
            };

            // On failure, or on success without a card, the response carries only the status
            // fields and Result stays null, and nothing is cached.
            if (!response.IsSuccess() || response.Result?.Card == null)
                return cardResponse;

            // Overwrites each of these fields on the returned card with the caller's value,
            // replacing whatever the server sent for them, so the cached and returned card keeps
            // the product, factory, payment, services, Nectar, landing, fintech and plastic-less
            // data the caller already had.
            response.Result.Card.ProductNullable = card.ProductNullable;
            response.Result.Card.FactoryNullable = card.FactoryNullable;
            response.Result.Card.HasForwardPaymentNullable = card.HasForwardPayment;
            response.Result.Card.ForwardPaymentUrl = card.ForwardPaymentUrl;
            response.Result.Card.HasServicesPayNullable = card.HasServicesPay;
            response.Result.Card.ServicesPayUrl = card.ServicesPayUrl;
            response.Result.Card.HasNectarNullable = card.HasNectarNullable;
            response.Result.Card.NectarAndroidUrl = card.NectarAndroidUrl;
            response.Result.Card.NectarIosData = card.NectarIosData;
            response.Result.Card.LandingUrl = card.LandingUrl;
            response.Result.Card.LandingParametersExtension = card.LandingParametersExtension;
            response.Result.Card.IsFintech = card.IsFintech;
            response.Result.Card.PlasticLessFlag = card.PlasticLessFlag;

            // The message is parsed as lock details only for fraud-prevention locks; a null or
            // empty message is skipped.
            if (response.Result.Card.Status == CardStatus.LockedByFraudPrevention && !string.IsNullOrEmpty(response.Result.Message))
                response.Result.Card.LockMessage = JsonConvert.DeserializeObject<LockMessageDto>(response.Result.Message);

            // Saves the merged card as its own per-card entry, which the cached card list then
            // uses in place of its stored copy of that card.
            await Cache.SetCardAsync(new Cache<CardDto>(response.Result.Card));
            cardResponse.Result = response.Result.Card;
            return cardResponse;
        }

        public async Task<ApiResponse<CardDto>> AddAsync(CardDto card, CancellationTokenSource cancellationTokenSource)
        {
            var request = CardExecuteOperation.AddCard.ToRequest(card);
            // The response is read as a balance response and only its Card becomes Result;
            // ActivateCardAsync below uses the same shape.
            return await WalletApiService.PostAsync<CardExecuteRequest, CardBalanceGetItemResponse, CardDto>(request, (response) => response.Card, cancellationTokenSource);
        }

        public async Task<ApiResponse<CardDto>> ActivateCardAsync(CardDto card, UserDto user, CancellationTokenSource cancellationTokenSource)
        {
            var request = CardExecuteOperation.ActivateCard.ToRequest(card, user);
            return await WalletApiService.PostAsync<CardExecuteRequest, CardBalanceGetItemResponse, CardDto>(request, (response) => response.Card, cancellationTokenSource);
        }

        public async Task<ApiResponse> RemoveAsync(CardDto card, CancellationTokenSource cancellationTokenSource)
        {
            var request = CardExecuteOperation.RemoveCard.ToRequest(card);
            // Uses the untyped overload, so the caller receives only status and error fields, with
            // no card payload; lock, unlock and reorder do the same.
            return await WalletApiService.PostAsync<CardExecuteRequest, CardExecuteResponse>(request, cancellationTokenSource);
        }

        public async Task<ApiResponse> LockAsync(CardDto card, CancellationTokenSource cancellationTokenSource)
        {
            var request = CardExecuteOperation.LockCard.ToRequest(card);
            var response = await WalletApiService.PostAsync<CardExecuteRequest, CardExecuteResponse>(request, cancellationTokenSource);

            // The wait happens only on success; a failed lock returns at once.
            if (response.IsSuccess())
                await Task.Delay(DELAY_LOCK_UNLOCK_SUCCESS);

            return response;
        }

        public async Task<ApiResponse> UnlockAsync(CardDto card, CancellationTokenSource cancellationTokenSource)
        {
            var request = CardExecuteOperation.UnlockCard.ToRequest(card);
            var response = await WalletApiService.PostAsync<CardExecuteRequest, CardExecuteResponse>(request, cancellationTokenSource);

            // The same five-second wait as LockAsync, only after a successful unlock.
            if (response.IsSuccess())
                await Task.Delay(DELAY_LOCK_UNLOCK_SUCCESS);

            return response;
        }

        public async Task<ApiResponse<List<TransactionDto>>> GetTransactionListAsync(CardDto card, CancellationTokenSource cancellationTokenSource)
        {
            // As in GetCardBalanceAsync, a null card returns null instead of a response.
            if (card == null)
                return null;

            var request = new TransactionGetListRequest
            {
                Operation = TransactionGetListOperation.GetTransactionsList,
                Card = new CardDto
                {
                    Number = card.Number,
                    ProductNullable = card.ProductNullable,
                },
                User = new UserDto
                {
                    Identifier = SessionService.User.Identifier,
                },
                Paging = new PagingDto
                {
                    All = true,
                    PageNumber = 1,
                    PageRecords = 500,
                    TotalRecords = 0,
                }
            };

            var response = await WalletApiService.PostAsync<TransactionGetListRequest, TransactionGetListResponse, List<TransactionDto>>(request, (response) => response.Transactions, cancellationTokenSource);

            // Only a successful result is cached, under the card number plus the transaction
            // suffix, replacing any earlier list for that card.
            if (response.IsSuccess())
                Cache.SetCardTransactions(card.Number, response.Result);

            return response;
        }

        public async Task<ApiResponse> ReorderCardsAsync(IList<CardDto> cards, CancellationTokenSource cancellationTokenSource)
        {
            // Copies the IList into a new List and passes it by the named parameter cards, since
            // the other ToRequest arguments are left at their defaults.
            var request = CardExecuteOperation.ReorderedCards.ToRequest(cards: new List<CardDto>(cards));
            return await WalletApiService.PostAsync<CardExecuteRequest, CardExecuteResponse>(request, cancellationTokenSource);
        }

        public async Task<ApiResponse<string>> CancelAsync(CardDto card, CancellationTokenSource cancellationTokenSource)
        {
            var request = CardExecuteOperation.CancelCard.ToRequest(card);
            // The selector returns the cancellation folio as Result; this method does not save it
            // in the cache.
            var response = await WalletApiService.PostAsync<CardExecuteRequest, CardExecuteResponse, string>(request, r => r.CancellationFolio, cancellationTokenSource);
            return response;
        }

        public async Task<ApiResponse<ValidatePayrollNumberDto>> ActivatePlasticLessCardAsync(CardDto card, string payrollNumber, CancellationTokenSource cancellationTokenSource)
        {
            // A null card is accepted: the number and product are sent as null. The user fields
            // come from the session along with the payroll number given.
            var request = new ValidatePayrollNumberEandCRequest
            {
                Card = new CardDto
                {
                    Number = card?.Number,
                    ProductNullable = card?.ProductNullable,
                },
                User = new UserDto
                {
                    Email = SessionService.User.Email,
                    Name = SessionService.User.Name,
                    Identifier = SessionService.User.Identifier,
                    PayrollNumber = payrollNumber,
                }
            };

            var response = await WalletApiService.PostAsync<ValidatePayrollNumberEandCRequest, ValidatePayrollNumberEandCResponse, ValidatePayrollNumberDto>(request, x => x.ValidatePayrollNumber, cancellationTokenSource);

            return response;
        }

        public async Task<ApiResponse<Uri>> GenerateEcomponentUriAsync(CardDto card, CancellationTokenSource cancellationTokenSource)
        {
            var request = CardExecuteOperation.GenerateEcomponentUri.ToRequest(card);
            // Result is the EcomponentUrl value of the response as a Uri.
            return await WalletApiService.PostAsync<CardExecuteRequest, CardExecuteResponse, Uri>(request, (response) => response.EcomponentUrl, cancellationTokenSource);
        }
    }
}
