/*
 * Declares the remote calls of a card enrollment flow: generating a CVV, enrolling a card,
 * confirming a code, resending an email and listing enrolled stores. Confirmation, resending and
 * store listing each come in two overloads. One is keyed by a token string; the other by card
 * number and product identifier, or by product identifier alone for stores. Callers pick the
 * overload that matches the identifier they hold. Every call returns an ApiResponse wrapper and
 * takes a CancellationTokenSource rather than a CancellationToken.
 */
using OBRIVIK.MOB.APP.WALLET.Models;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace OBRIVIK.MOB.APP.WALLET.Services
{
    public interface IEnrollmentApiService
    {
        Task<ApiResponse<EnrollmentDto>> GenerateCvvAsync(string cardNumber, int productIdentifier, CancellationTokenSource cancellationToken);

        Task<ApiResponse<EnrollmentDto>> EnrollAsync(string cardNumber, string expirationDate, string cvv, string code, int productIdentifier, CancellationTokenSource cancellationToken);

        Task<ApiResponse<EnrollmentDto>> ConfirmCodeAsync(string code, string token, CancellationTokenSource cancellationToken);

        Task<ApiResponse<EnrollmentDto>> ConfirmCodeAsync(string code, string cardNumber, int productIdentifier, CancellationTokenSource cancellationToken);

        Task<ApiResponse> ResendEmailAsync(string token, CancellationTokenSource cancellationToken);

        Task<ApiResponse> ResendEmailAsync(string cardNumber, int productIdentifier, CancellationTokenSource cancellationToken);

        Task<ApiResponse<List<EnrolledStoreDto>>> GetEnrolledStoresAsync(string token, CancellationTokenSource cancellationToken);

        Task<ApiResponse<List<EnrolledStoreDto>>> GetEnrolledStoresAsync(int productIdentifier, CancellationTokenSource cancellationToken);
    }
}
