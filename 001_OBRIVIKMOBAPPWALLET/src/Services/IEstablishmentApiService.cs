/*
 * Fetches establishments filtered by product groups, a TicketCarFilter and a radius in meters
 * around a given location, returned inside an ApiResponse.
 */
using OBRIVIK.MOB.APP.WALLET.Models;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace OBRIVIK.MOB.APP.WALLET.Services
{
    public interface IEstablishmentApiService
    {
        Task<ApiResponse<IList<EstablishmentDto>>> GetListAsync(IList<ProductGroupDto> productGroups, LocationDto location, double distanceInMeters, TicketCarFilter ticketCarFilter, CancellationTokenSource cancellationToken);
    }
}
