/*
 * Asks the server whether a legal-related status is active, returning a bool inside an
 * ApiResponse, cancellable through a CancellationTokenSource.
 */
using OBRIVIK.MOB.APP.WALLET.Models;
using System.Threading;
using System.Threading.Tasks;

namespace OBRIVIK.MOB.APP.WALLET.Services
{
    public interface ILegalApiService
    {
        Task<ApiResponse<bool>> CheckIfActiveAsync(CancellationTokenSource cancellationTokenSource);
    }
}
