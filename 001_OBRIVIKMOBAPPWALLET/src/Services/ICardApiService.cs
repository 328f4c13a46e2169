/*
 * Contract for card requests to the API: list, balance, add, activation, removal, lock, unlock,
 * transactions, reordering, cancellation, payroll-based activation of plastic-less cards and
 * Ecomponent URI generation. Every method takes a CancellationTokenSource and returns an
 * ApiResponse, typed when the call yields data.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using OBRIVIK.MOB.APP.WALLET.Models;

namespace OBRIVIK.MOB.APP.WALLET.Services
{
    public interface ICardApiService
    {
        Task<ApiResponse<IList<CardDto>>> GetListAsync(CancellationTokenSource cancellationTokenSource);
        Task<ApiResponse<CardDto>> GetCardBalanceAsync(CardDto card, CancellationTokenSource cancellationTokenSource);
        Task<ApiResponse<CardDto>> AddAsync(CardDto card, CancellationTokenSource cancellationTokenSource);
        /// <summary>
        /// Activation needs the user as well as the card.
        /// </summary>
        Task<ApiResponse<CardDto>> ActivateCardAsync(CardDto card, UserDto user, CancellationTokenSource cancellationTokenSource);
        Task<ApiResponse> RemoveAsync(CardDto card, CancellationTokenSource cancellationTokenSource);
        Task<ApiResponse> LockAsync(CardDto card, CancellationTokenSource cancellationTokenSource);
        Task<ApiResponse> UnlockAsync(CardDto card, CancellationTokenSource cancellationTokenSource);
        Task<ApiResponse<List<TransactionDto>>> GetTransactionListAsync(CardDto card, CancellationTokenSource cancellationTokenSource);
        Task<ApiResponse> ReorderCardsAsync(IList<CardDto> cards, CancellationTokenSource cancellationTokenSource);
        /// <summary>
        /// Cancellation returns a string payload, unlike RemoveAsync and LockAsync, which return an
        /// untyped response.
        /// </summary>
        Task<ApiResponse<string>> CancelAsync(CardDto card, CancellationTokenSource cancellationTokenSource);
        /// <summary>
        /// Plastic-less activation sends a payroll number and returns a ValidatePayrollNumberDto.
        /// </summary>
        Task<ApiResponse<ValidatePayrollNumberDto>> ActivatePlasticLessCardAsync(CardDto card, string payrollNumber, CancellationTokenSource cancellationTokenSource);
        Task<ApiResponse<Uri>> GenerateEcomponentUriAsync(CardDto card, CancellationTokenSource cancellationTokenSource);
    }
}
