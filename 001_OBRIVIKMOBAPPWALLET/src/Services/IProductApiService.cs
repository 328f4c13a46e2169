/*
 * Fetches product groups from the server as an ApiResponse list;
 * IEstablishmentApiService.GetListAsync takes this same group type.
 */
using OBRIVIK.MOB.APP.WALLET.Models;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace OBRIVIK.MOB.APP.WALLET.Services
{
    public interface IProductApiService
    {
        Task<ApiResponse<IList<ProductGroupDto>>> GetProductGroupListAsync(CancellationTokenSource cancellationTokenSource);
    }
}
