/*
 * Declares a generic POST contract: the request must derive from BaseRequest and the response type
 * from BaseResponse. The first overload takes a process function from RES to T and returns
 * ApiResponse<T>. The second returns only a plain ApiResponse.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Models.Dtos;
using OBRIVIK.MOB.APP.WALLET.Models.Requests;
using OBRIVIK.MOB.APP.WALLET.Models.Responses;

namespace OBRIVIK.MOB.APP.WALLET.Services
{
    public interface IWalletApiService
    {
        Task<ApiResponse<T>> PostAsync<REQ, RES, T>(REQ request, Func<RES, T> process, CancellationTokenSource cancellationTokenSource)
            where REQ : BaseRequest
            where RES : BaseResponse;

        Task<ApiResponse> PostAsync<REQ, RES>(REQ request, CancellationTokenSource cancellationTokenSource)
            where REQ : BaseRequest
            where RES : BaseResponse;
    }
}
