/*
 * Sends encrypted JSON requests to the wallet API and decrypts the replies. PostAsync takes the
 * endpoint name from the request type name, serializes the request without nulls, encrypts it and
 * posts it with the app version through a Refit client built for that call. On a successful,
 * non-empty reply it takes the methodName+Result property, decrypts it, deserializes it into RES
 * and maps its status fields into ApiResponse<T>; process turns RES into the result value.
 * Otherwise it copies the transport error type and message.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Models.Dtos;
using OBRIVIK.MOB.APP.WALLET.Models.Refit;
using OBRIVIK.MOB.APP.WALLET.Models.Requests;
using OBRIVIK.MOB.APP.WALLET.Models.Responses;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace OBRIVIK.MOB.APP.WALLET.Services
{
    public class WalletApiService : IWalletApiService
    {
        #region Constants

        /// <summary>
        /// Request type names carry this suffix, so GetCardsRequest yields the endpoint name
        /// GetCards.
        /// </summary>
        const string SUFIX_REQUEST = "Request";
        /// <summary>
        /// The reply JSON holds the encrypted payload under methodName plus this suffix, for
        /// example GetCardsResult.
        /// </summary>
        const string SUFIX_RESULT = "Result";

        #endregion

        #region Methods

        public async Task<ApiResponse<T>> PostAsync<REQ, RES, T>(REQ request, Func<RES, T> process, CancellationTokenSource cancellationTokenSource)
            where REQ : BaseRequest
            where RES : BaseResponse
        {
            // Replace removes every occurrence of Request, ignoring case, and not only a trailing
            // one.
            var methodName = typeof(REQ).Name?.Replace(SUFIX_REQUEST, string.Empty, StringComparison.OrdinalIgnoreCase);
            var serializerSettings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };
            // Null properties are dropped before encryption, and only this encrypted string goes
            // into the body sent.
            var contentRequestValue = await JsonConvert.SerializeObject(request, Formatting.None, serializerSettings).EncryptAsync();
            // The method name is joined to the endpoint with no separator, so WalletApiEndpoint
            // must already end where a name can follow.
            var apiUrl = ServiceLocator.Get<IEnvironmentService>().WalletApiEndpoint + methodName;
            var version = ServiceLocator.Get<IGeneralService>().AppVersion;

            var walletRequest = new WalletRequest
            {
                Value = contentRequestValue,
                Version = version,
                Language = request?.Language
            };

            var contentRequest = JsonConvert.SerializeObject(walletRequest, Formatting.None, serializerSettings);

            var apiResponse = new ApiResponse<T>();

            var handler = new HttpClientHandler();
            // A new handler and HttpClient are created on each call, with the full method URL as
            // the base address.
            var restService = Refit.RestService.For<IRestService>(new HttpClient(handler) { BaseAddress = new Uri(apiUrl) });

            // The body carries the encrypted value and the app version, and the cancellation
            // source is passed to Refit.
            var response = await restService.PostAsync(new RefitContentRequest { value = contentRequestValue, version = ServiceLocator.Get<IGeneralService>().AppVersion }, cancellationTokenSource);

            if (response.IsSuccess() && !string.IsNullOrEmpty(response.Result))
            {
                var result = await (await GetClearReponseAsync(response, methodName)).DeserializeObjectAsync<RES>();
                // A null RES is reported as InternalServerError with the default alert text, and
                // process is not called.
                if (result == null)
                {
                    apiResponse.Type = ApiResponseType.InternalServerError;
                    apiResponse.ErrorMessage = ServiceLocator.Get<IStringsService>().AlertErrorDefault;
                }
                else
                {
                    // process runs even when RES reports a business error, so it must handle
                    // failed responses.
                    apiResponse.Type = result.GetTypeBasedOnErrorAndSuccess();
                    apiResponse.ErrorMessage = result.GetErrorOrDefault();
                    apiResponse.Code = result.GetErrorCode();
                    apiResponse.TokenSession = result.TokenSession;
                    apiResponse.Result = process(result);
                }
            }
            else
            {
                // On this path Result stays default(T).
                apiResponse.Type = response.Type;
                apiResponse.ErrorMessage = response.ErrorMessage;
            }

            return apiResponse;
        }

        /// <summary>
        /// Overload for calls that need no result value. It runs the generic path with process
        /// returning true, and the ApiResponse&lt;bool&gt; comes back typed as ApiResponse.
        /// </summary>
        public async Task<ApiResponse> PostAsync<REQ, RES>(REQ request, CancellationTokenSource cancellationTokenSource)
            where REQ : BaseRequest
            where RES : BaseResponse
        {
            return await PostAsync<REQ, RES, bool>(request, x => true, cancellationTokenSource);
        }

        /// <summary>
        /// Parses the raw reply as a JObject and picks out the encrypted string under methodName
        /// plus Result.
        /// </summary>
        static async Task<string> GetClearReponseAsync(ApiResponse<string> response, string methodName)
        {
            var jsonResult = await response.Result.DeserializeObjectAsync<JObject>();
            var valueToken = await jsonResult?.SelectTokenAsync($"{methodName}{SUFIX_RESULT}");
            var encryptValue = valueToken?.Value<string>();
            // A missing Result property becomes an empty string, so DecryptAsync always gets a
            // non-null input.
            if (encryptValue == null) encryptValue = string.Empty;
            // A null decrypted value is returned as an empty string.
            return await encryptValue?.DecryptAsync() ?? string.Empty;
        }

        #endregion
    }
}
