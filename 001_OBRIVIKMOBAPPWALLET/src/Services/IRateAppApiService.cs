/*
 * Server calls for app ratings: checking whether one exists, submitting a rating with a comment,
 * reading the last rating, and asking whether the current version is rated. GetLastAsync and
 * CurrentVersionIsRatedAsync each have an overload that takes a userIdentifier, so the caller can
 * name the user explicitly.
 */
using OBRIVIK.MOB.APP.WALLET.Models;
using System.Threading;
using System.Threading.Tasks;

namespace OBRIVIK.MOB.APP.WALLET.Services
{
    public interface IRateAppApiService
    {
        Task<ApiResponse<bool>> CheckIfExistAsync(CancellationTokenSource cancellationTokenSource);

        Task<ApiResponse> RateAsync(int rating, string comment, CancellationTokenSource cancellationTokenSource);

        Task<ApiResponse<RatingDto>> GetLastAsync(CancellationTokenSource cancellationTokenSource);

        Task<ApiResponse<RatingDto>> GetLastAsync(CancellationTokenSource cancellationTokenSource, string userIdentifier);

        Task<ApiResponse<bool>> CurrentVersionIsRatedAsync(CancellationTokenSource cancellationTokenSource);

        Task<ApiResponse<bool>> CurrentVersionIsRatedAsync(CancellationTokenSource cancellationTokenSource, string userIdentifier);
    }
}
