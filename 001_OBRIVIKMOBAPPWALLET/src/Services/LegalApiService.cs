/*
 * Posts an empty ActivateLegalRequest through the wallet API and returns the response's
 * ItIsLegallyActive flag wrapped in an ApiResponse.
 */
using System.Threading;
using System.Threading.Tasks;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Models.Requests;
using OBRIVIK.MOB.APP.WALLET.Models.Responses;

namespace OBRIVIK.MOB.APP.WALLET.Services
{
    public class LegalApiService : ILegalApiService
    {
        /// <summary>
        /// Resolved from ServiceLocator on every access rather than held in a field.
        /// </summary>
        private static IWalletApiService WalletApiService => ServiceLocator.Get<IWalletApiService>();

        public async Task<ApiResponse<bool>> CheckIfActiveAsync(CancellationTokenSource cancellationTokenSource) =>

            await WalletApiService.PostAsync<ActivateLegalRequest, ActivateLegalResponse, bool>(new ActivateLegalRequest(), resp => resp.ItIsLegallyActive, cancellationTokenSource);
    }
}
