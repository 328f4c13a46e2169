/*
 * Builds enrollment requests and posts them through the wallet API service, returning the
 * Enrollment or EnrolledStores field of each response as an ApiResponse. All execute calls use one
 * request type that differs only in its Operation value. Most of them pass through CallAsync,
 * which adds the session user's identifier before posting. Overloads identify the target either by
 * a token or by card number plus product identifier.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Models.Requests;
using OBRIVIK.MOB.APP.WALLET.Models.Responses;

namespace OBRIVIK.MOB.APP.WALLET.Services
{
    public class EnrollmentApiService : IEnrollmentApiService
    {
        /// <summary>
        /// This is resolved from the service locator on every access instead of being cached, so
        /// each call uses whatever implementation is registered at that moment.
        /// </summary>
        static IWalletApiService WalletApiService => ServiceLocator.Get<IWalletApiService>();

        static ISessionService SessionService => ServiceLocator.Get<ISessionService>();

        /// <summary>
        /// Only the card number and product identifier are sent here. CallAsync adds the user.
        /// </summary>
        public async Task<ApiResponse<EnrollmentDto>> GenerateCvvAsync(string cardNumber, int productIdentifier, CancellationTokenSource cancellationToken)
        {
            return await CallAsync(cancellationToken,
                new EnrollmentExecuteRequest
                {
                    Operation = EnrollmentExecuteOperation.GenerateCvv,
                    CardNumber = cardNumber,
                    ProductIdentifier = productIdentifier
                });
        }

        public async Task<ApiResponse<EnrollmentDto>> EnrollAsync(string cardNumber, string expirationDate, string cvv, string code, int productIdentifier, CancellationTokenSource cancellationToken)
        {
            // The first two characters become the month and the next two the year, so "0927" gives
            // "09" and "27". A null date leaves both null, and a string shorter than four
            // characters makes Substring throw ArgumentOutOfRangeException.
            var expirationMonth = expirationDate?.Substring(0, 2);
            var expirationYear = expirationDate?.Substring(2, 2);

            var req = new EnrollmentExecuteRequest
            {
                Operation = EnrollmentExecuteOperation.Enroll,
                CardNumber = cardNumber,
                ExpirationMonth = expirationMonth,
                ExpirationYear = expirationYear,
                Cvv = cvv,
                ProductIdentifier = productIdentifier
            };
            // The code is set on the request's existing User object instead of a new one. This
            // method posts directly rather than through CallAsync, so no session identifier is
            // added.
            req.User.CodePassword = code;

            return await WalletApiService.PostAsync<EnrollmentExecuteRequest, EnrollmentExecuteResponse, EnrollmentDto>(req,
                resp => resp.Enrollment, cancellationToken);
        }

        /// <summary>
        /// This overload confirms the activation code against a token rather than a card.
        /// </summary>
        public async Task<ApiResponse<EnrollmentDto>> ConfirmCodeAsync(string code, string token, CancellationTokenSource cancellationToken)
        {
            return await CallAsync(cancellationToken,
                new EnrollmentExecuteRequest
                {
                    Operation = EnrollmentExecuteOperation.ConfirmActivation,
                    ActivationCode = code,
                    Token = token,
                });
        }

        /// <summary>
        /// This overload sends the same confirmation, but addresses the enrollment by card number
        /// and product identifier.
        /// </summary>
        public async Task<ApiResponse<EnrollmentDto>> ConfirmCodeAsync(string code, string cardNumber, int productIdentifier, CancellationTokenSource cancellationToken)
        {
            return await CallAsync(cancellationToken,
                new EnrollmentExecuteRequest
                {
                    Operation = EnrollmentExecuteOperation.ConfirmActivation,
                    ActivationCode = code,
                    CardNumber = cardNumber,
                    ProductIdentifier = productIdentifier
                });
        }

        /// <summary>
        /// The result is typed ApiResponse&lt;EnrollmentDto&gt; by CallAsync and is returned here
        /// as a plain ApiResponse.
        /// </summary>
        public async Task<ApiResponse> ResendEmailAsync(string token, CancellationTokenSource cancellationToken)
        {
            return await CallAsync(cancellationToken,
                new EnrollmentExecuteRequest
                {
                    Operation = EnrollmentExecuteOperation.ResendActivationEmail,
                    Token = token,
                });
        }

        public async Task<ApiResponse> ResendEmailAsync(string cardNumber, int productIdentifier, CancellationTokenSource cancellationToken)
        {
            return await CallAsync(cancellationToken,
                new EnrollmentExecuteRequest
                {
                    Operation = EnrollmentExecuteOperation.ResendActivationEmail,
                    CardNumber = cardNumber,
                    ProductIdentifier = productIdentifier
                });
        }

        /// <summary>
        /// The store list uses its own request and response pair. The request is built from the
        /// token alone, and the selector returns the EnrolledStores list.
        /// </summary>
        public async Task<ApiResponse<List<EnrolledStoreDto>>> GetEnrolledStoresAsync(string token, CancellationTokenSource cancellationToken)
        {
            return await WalletApiService.PostAsync<GetStoreListRequest, GetStoreListResponse, List<EnrolledStoreDto>>(new GetStoreListRequest(token),
                resp => resp.EnrolledStores, cancellationToken);
        }

        /// <summary>
        /// This is the same call, with the request built from the product identifier instead.
        /// </summary>
        public async Task<ApiResponse<List<EnrolledStoreDto>>> GetEnrolledStoresAsync(int productIdentifier, CancellationTokenSource cancellationToken)
        {
            return await WalletApiService.PostAsync<GetStoreListRequest, GetStoreListResponse, List<EnrolledStoreDto>>(new GetStoreListRequest(productIdentifier),
                resp => resp.EnrolledStores, cancellationToken);
        }

        private async Task<ApiResponse<EnrollmentDto>> CallAsync(
            CancellationTokenSource cancellationToken, EnrollmentExecuteRequest req)
        {
            // This replaces any User already on the request with one that holds only the session
            // user's identifier, so callers need not set it. SessionService.User is dereferenced
            // directly, so a session user must exist.
            req.User = new UserDto { Identifier = SessionService.User.Identifier };

            return await WalletApiService.PostAsync<EnrollmentExecuteRequest, EnrollmentExecuteResponse, EnrollmentDto>(req,
                resp => resp.Enrollment, cancellationToken);
        }
    }
}
