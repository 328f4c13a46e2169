/*
 * After a one-second pause, returns a fixed list of one establishment that sits at the requested
 * location and carries the requested product groups; distance, filter and cancellation are not
 * used.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using OBRIVIK.MOB.APP.WALLET.Models;

namespace OBRIVIK.MOB.APP.WALLET.Services
{
    public class MockEstablishmentApiService : IEstablishmentApiService
    {
        public async Task<ApiResponse<IList<EstablishmentDto>>> GetListAsync(IList<ProductGroupDto> productGroups, LocationDto location, double distanceInMeters, TicketCarFilter ticketCarFilter, CancellationTokenSource cancellationToken)
        {
            // The delay takes no token, so cancelling does not cut it short.
            await Task.Delay(1000);

            return new ApiResponse<IList<EstablishmentDto>>(new List<EstablishmentDto>
            {
                new EstablishmentDto
                {
                    // Reusing the caller's location together with Distance 0 places the single
                    // result exactly at the search point.
                    Identifier = 0,
                    Name = "FARMACIAS DEL AHORRO SUC. VIADUCTO POR LA PERA",
                    CategoryGroup = new CategoryGroupDto
                    {
                        Name = "Salud y Belleza"
                    },
                    Address = new AddressDto
                    {
                        Location = location,
                        Street = "Wall Street",
                        ExternalNumber = "1",
                        InternalNumber = "1"
                    },
                    Distance = 0,
                    ProductGroups = productGroups
                }
            });
        }
    }
}
