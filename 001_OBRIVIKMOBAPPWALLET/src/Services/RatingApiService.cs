/*
 * Wraps the rating calls of the wallet API: checking whether a rating exists, fetching the last
 * rating, comparing it with the running app version, and adding or updating a rating. Each call
 * turns a UserExecuteOperation into a UserExecuteRequest through ToRequest, posts it through the
 * wallet API service, and picks one field of UserExecuteResponse as the result. The overloads
 * without a user identifier pass null. RateAsync relies on GetLastAsync to choose between adding
 * and updating. MockRatingApiService implements the same interface with fixed answers after a
 * one-second delay and makes no API call.
 */
using System.Threading;
using System.Threading.Tasks;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Models.Requests;
using OBRIVIK.MOB.APP.WALLET.Models.Responses;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.Services
{
    /// <inheritdoc />
    public class RatingApiService : IRateAppApiService
    {
        /// <inheritdoc />
        public async Task<ApiResponse<bool>> CheckIfExistAsync(CancellationTokenSource cancellationTokenSource)
        {
            // The result is the ExistsRating flag of the response.
            return await ServiceLocator.Get<IWalletApiService>()
                .PostAsync<UserExecuteRequest, UserExecuteResponse, bool>(UserExecuteOperation.GetRatingExists.ToRequest(),
                 resp => resp.ExistsRating, cancellationTokenSource);
        }

        /// <inheritdoc />
        public async Task<ApiResponse<RatingDto>> GetLastAsync(CancellationTokenSource cancellationTokenSource)
        {
            return await GetLastAsync(cancellationTokenSource, null);
        }

        /// <inheritdoc />
        public async Task<ApiResponse<RatingDto>> GetLastAsync(CancellationTokenSource cancellationTokenSource, string userIdentifier)
        {
            // This sends the same GetRatingExists operation as CheckIfExistAsync, but it carries
            // the user identifier and reads the RatingExists field instead of ExistsRating.
            return await ServiceLocator.Get<IWalletApiService>()
                .PostAsync<UserExecuteRequest, UserExecuteResponse, RatingDto>(UserExecuteOperation.GetRatingExists.ToRequest(userIdentifier),
                resp => resp.RatingExists, cancellationTokenSource);
        }

        /// <inheritdoc />
        public async Task<ApiResponse<bool>> CurrentVersionIsRatedAsync(CancellationTokenSource cancellationTokenSource)
        {
            return await CurrentVersionIsRatedAsync(cancellationTokenSource, null);
        }

        /// <inheritdoc />
        public async Task<ApiResponse<bool>> CurrentVersionIsRatedAsync(CancellationTokenSource cancellationTokenSource, string userIdentifier)
        {
            // The version check is built on the last stored rating, so it costs one API round
            // trip.
            var rating = await GetLastAsync(cancellationTokenSource, userIdentifier);
            
            // The result is true only when the fetch succeeded and the last rating's VersionName
            // equals the current AppVersion. For example, a stored 2.3.0 against a running 2.4.0
            // gives false. Type and ErrorMessage are copied so a caller can tell a failed fetch
            // from a real false.
            return new ApiResponse<bool>
            {
                Result = rating.IsSuccess() ? rating.Result.VersionName == ServiceLocator.Get<IGeneralService>().AppVersion : false,
                Type = rating.Type,
                ErrorMessage = rating.ErrorMessage
            };
        }

        /// <inheritdoc />
        public async Task<ApiResponse> RateAsync(int rating, string comment, CancellationTokenSource cancellationTokenSource)
        {
            // The last rating is read first. If that fails, its type and message are returned and
            // nothing is posted.
            var last = await GetLastAsync(cancellationTokenSource);
            if (!last.IsSuccess())
            {
                return new ApiResponse(last.Type, last.ErrorMessage);
            }
            // An Identifier of 0 means no rating is stored yet, so AddRating is used. Any other
            // value selects UpdateRating for that identifier.
            var operation = last.Result.Identifier == 0 ?
                UserExecuteOperation.AddRating :
                UserExecuteOperation.UpdateRating;
            // The user identifier is null here, matching the single-argument GetLastAsync above.
            // The existing rating's identifier is sent along so an update targets it.
            var request = operation.ToRequest(null, rating, comment, last.Result.Identifier);

            // This overload is posted without a result selector, so the caller only learns the
            // outcome type and any error message.
            return await ServiceLocator.Get<IWalletApiService>().PostAsync<UserExecuteRequest, UserExecuteResponse>(
                request, cancellationTokenSource);
        }
    }

    /// <inheritdoc />
    public class MockRatingApiService : IRateAppApiService
    {
        /// <inheritdoc />
        public async Task<ApiResponse<bool>> CheckIfExistAsync(CancellationTokenSource cancellationTokenSource)
        {
            // The delay stands in for network time. The mock always reports that no rating exists.
            await Task.Delay(1000);
            return new ApiResponse<bool>(false);
        }

        /// <inheritdoc />
        public async Task<ApiResponse<RatingDto>> GetLastAsync(CancellationTokenSource cancellationTokenSource)
        {
            return await GetLastAsync(cancellationTokenSource, null);
        }

        /// <inheritdoc />
        public async Task<ApiResponse<RatingDto>> GetLastAsync(CancellationTokenSource cancellationTokenSource, string userIdentifier)
        {
            await Task.Delay(1000);
            // Returns a default RatingDto, so its fields hold their type defaults.
            return new ApiResponse<RatingDto>(new RatingDto());
        }

        /// <inheritdoc />
        public async Task<ApiResponse<bool>> CurrentVersionIsRatedAsync(CancellationTokenSource cancellationTokenSource)
        {
            return await CurrentVersionIsRatedAsync(cancellationTokenSource, null);
        }

        /// <inheritdoc />
        public async Task<ApiResponse<bool>> CurrentVersionIsRatedAsync(CancellationTokenSource cancellationTokenSource, string userIdentifier)
        {
            await Task.Delay(1000);
            // Answers not rated directly, without going through GetLastAsync as the real service
            // does.
            return new ApiResponse<bool>(false);
        }

        /// <inheritdoc />
        public async Task<ApiResponse> RateAsync(int rating, string comment, CancellationTokenSource cancellationTokenSource)
        {
            await Task.Delay(1000);
            // Rating always reports success and stores nothing.
            return new ApiResponse(ApiResponseType.Success);
        }
    }
}
