/*
 * Looks up establishments near a location and returns them with no two sharing exact coordinates.
 * GetListAsync splits the caller's product groups into two request lists: products with a nonzero
 * Factory are grouped under their manufacturer, and the rest are grouped by product group. It then
 * adds the session user and the filter values and posts the request through IWalletApiService. The
 * returned list goes through FixDuplicatesAsync, which drops entries without a valid location and
 * moves establishments that share coordinates onto a small grid of offsets. The only shared state
 * is the static FIX_LOCATION table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Models.Requests;
using OBRIVIK.MOB.APP.WALLET.Models.Responses;

namespace OBRIVIK.MOB.APP.WALLET.Services
{
    public class EstablishmentApiService : IEstablishmentApiService
    {
        /// <summary>
        /// Offsets in degrees for the i-th member of a group of coinciding establishments. The
        /// first member keeps its place and the next eight take the cells around it on a 3x3 grid,
        /// 0.000025 degrees apart, going north first and then clockwise.
        /// </summary>
        private static readonly (double Latitude, double Longitude)[] FIX_LOCATION = new (double Latitude, double Longitude)[]
        {
            (0.0, 0.0),
            (0.000025, 0.0),
            (0.000025, 0.000025),
            (0.0, 0.000025),
            (-0.000025, 0.000025),
            (-0.000025, 0.0),
            (-0.000025, -0.000025),
            (0.0, -0.000025),
            (0.000025, -0.000025)
        };
        private const double SEPARATOR = 0.000025;

        /// <summary>
        /// Needs a session user, because its Identifier is read while building the request.
        /// ticketCarFilter may be null, in which case fuels, card technologies and both ordering
        /// flags stay unset.
        /// </summary>
        public async Task<ApiResponse<IList<EstablishmentDto>>> GetListAsync(IList<ProductGroupDto> productGroups, LocationDto location, double distanceInMeters, TicketCarFilter ticketCarFilter, CancellationTokenSource cancellationToken)
        {
            var request = new EstablishmentGetListRequest
            {
                Operation = EstablishmentGetListOperation.EstablishmentGetList,
                User = new UserDto { Identifier = ServiceLocator.Get<ISessionService>().User.Identifier },
                Establishment = new EstablishmentDto
                {
                    Distance = distanceInMeters,
                    Address = new AddressDto
                    {
                        Location = location,
                    },
                    Manufactures = GetManufactures(productGroups)
                },
                Fuels = ticketCarFilter?.Fuels,
                CardTechnologies = ticketCarFilter?.CardTechnologies,
                ProductGroups = GetProductGroups(productGroups)
            };
            // Cheapest and Closest are sent only together with a fuel filter; when Fuels is null
            // both request flags keep their defaults, even if the filter sets them.
            if (ticketCarFilter?.Fuels != null)
            {
                request.IsCheapestFilter = ticketCarFilter?.Cheapest;
                request.IsClosest = ticketCarFilter?.Closest;
            }
            var response = await ServiceLocator.Get<IWalletApiService>().PostAsync<EstablishmentGetListRequest, EstablishmentGetListResponse, IList<EstablishmentDto>>(request, resp => resp.Establishments, cancellationToken);
            // Result is replaced by the cleaned list, and a null Result becomes an empty list
            // because GetValidEstablishments treats null as empty.
            response.Result = await FixDuplicatesAsync(response.Result);
            return response;
        }

        /// <summary>
        /// Gets the list of product groups.
        /// </summary>
        /// <param name="productGroups">Product group list.</param>
        /// <returns>The list of product groups.</returns>
        private IList<ProductGroupDto> GetProductGroups(IEnumerable<ProductGroupDto> productGroups)
        {
            var result = new List<ProductGroupDto>();
            // Only products with Factory 0 land here, since GetManufactures takes the others, so
            // each product reaches exactly one of the two request lists. A group with no such
            // products is left out, and a product Identifier already in its group is skipped.
            // productGroups and each ProductList must be non-null.
            productGroups.ToList().ForEach(productGroup => productGroup.ProductList.Where(a => a.Factory == 0).ToList().ForEach(product =>
            {
                var resultProductGroup = result.FirstOrDefault(z => z.Identifier == productGroup.Identifier);
                if (resultProductGroup == null)
                {
                    result.Add(new ProductGroupDto
                    {
                        Identifier = productGroup.Identifier,
                        ProductList = new List<ProductDto> { product }
                    });
                }
                else
                {
                    if (!resultProductGroup.ProductList.ToList().Exists(item => item.Identifier == product.Identifier))
                    {
                        resultProductGroup.ProductList.Add(product);
                    }
                }
            }));
            return result;
        }

        /// <summary>
        /// Gets the list of manufactures.
        /// </summary>
        /// <param name="productGroups">Product group list.</param>
        /// <returns>The manufactures list.</returns>
        private IList<ManufactureDto> GetManufactures(IEnumerable<ProductGroupDto> productGroups)
        {
            var result = new List<ManufactureDto>();
            productGroups.ToList().ForEach(productGroup =>
            {
                productGroup.ProductList.ToList().ForEach(product =>
                {
                    // One entry per manufacturer: the first product seen for a Factory value creates
                    // it and later products of the same manufacturer are added to it.
                    if (product.Factory != 0 && !result.Exists(z => z.Identifier == product.Factory))
                    {
                        result.Add(new ManufactureDto
                        {
                            Identifier = product.Factory,
                            ProductGroups = new List<ProductGroupDto>
                            {
                                new ProductGroupDto
                                {
                                    Identifier = productGroup.Identifier,
                                    ProductList = new List<ProductDto> { product }
                                }
                            }
                        });
                    }
                    else if (product.Factory != 0)
                    {
                        // This branch runs only for a manufacturer already in result, so First
                        // finds it. The product joins that manufacturer's matching group, which is
                        // created if missing, and a product Identifier already there is skipped.
                        var manufacture = result.First(z => z.Identifier == product.Factory);
                        var group = manufacture.ProductGroups.FirstOrDefault(z => z.Identifier == productGroup.Identifier);
                        if (group == null)
                        {
                            manufacture.ProductGroups.Add(new ProductGroupDto
                            {
                                Identifier = productGroup.Identifier,
                                ProductList = new List<ProductDto> { product }
                            });
                        }
                        else if (!group.ProductList.Any(z => z.Identifier == product.Identifier))
                        {
                            group.ProductList.Add(product);
                        }
                    }
                });
            });
            return result;
        }

        /// <summary>
        /// Adds fix to duplicate establishments.
        /// </summary>
        /// <param name="list">Establishment list.</param>
        /// <returns>Establishment list fixed.</returns>
        private static async Task<IList<EstablishmentDto>> FixDuplicatesAsync(IList<EstablishmentDto> list)
        {
            // The work runs on a thread-pool task and hands its outcome back through this
            // TaskCompletionSource. Without the fault-forwarding continuation, an exception inside
            // the work would leave task.Task never completed.
            var task = new TaskCompletionSource<IList<EstablishmentDto>>();

            var _ = Task.Run(() =>
            {
                var result = GetValidEstablishments(list).ToList();
                var duplicates = GetDuplicates(result);

                // Example: three entries A, B and C at (19.4, -99.1) form one group. A gets offset
                // 0 and stays, B moves to (19.400025, -99.1) and C to (19.400025, -99.099975).
                // Passes repeat because a shifted point can land on another establishment already
                // there.
                do
                {
                    duplicates.ToList().ForEach(duplicate =>
                    {
                        for (var i = 0; i < duplicate.Value.Count; i++)
                        {
                            // Entries are found by Identifier because earlier iterations replaced
                            // them with clones; the group's order decides which offset each one
                            // gets.
                            var value = result.First(x => x?.Identifier == duplicate.Value[i].Identifier);
                            // Members from the ninth on all get the last offset, so they coincide
                            // again and the next pass spreads them.
                            var index = i < FIX_LOCATION.Length ? i : FIX_LOCATION.Length - 1;
                            // Location holds coordinates as text, so the shifted sums are
                            // formatted back into strings.
                            var latitude = $"{value.GetLatitude() + FIX_LOCATION[index].Latitude}";
                            var longitude = $"{value.GetLongitude() + FIX_LOCATION[index].Longitude}";
                            var valueClone = value.Clone();
                            valueClone.Address.Location.Latitude = latitude;
                            valueClone.Address.Location.Longitude = longitude;
                            // The entry is replaced rather than edited, and the clone is appended,
                            // so it moves to the end of result and the order of later groups
                            // changes.
                            result.Remove(result.First(f => f.Identifier == value.Identifier));
                            result.Add(valueClone);
                        }
                    });

                    duplicates = GetDuplicates(result);
                } while (duplicates.Any());

                task.SetResult(result);
            }).ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    // Passing the inner exceptions makes the caller's await rethrow the original
                    // exception instead of an AggregateException.
                    task.TrySetException(t.Exception.InnerExceptions);
                }
            });

            return await task.Task;
        }

        /// <summary>
        /// Gets the duplicate establishments.
        /// </summary>
        /// <param name="list">List to evaluate.</param>
        /// <returns>Duplicated establishments list.</returns>
        private static Dictionary<string, List<EstablishmentDto>> GetDuplicates(IList<EstablishmentDto> list)
        {
            var duplicates = new Dictionary<string, List<EstablishmentDto>>();
            // Every pair is compared, so the cost grows with the square of the list size. x is
            // listed under its own "latitude,longitude" key when another entry has a different
            // Identifier but the same location, and at most once per key.
            list.ToList().ForEach(x => list.ToList().ForEach(y =>
            {
                if (x.HasDiferentIdButSameLocation(y))
                {
                    var key = $"{x.GetLatitude()},{x.GetLongitude()}";
                    if (duplicates.Keys.ToList().Exists(z => z == key))
                    {
                        if (!duplicates[key].Exists(z => z.Identifier == x.Identifier))
                        {
                            duplicates[key].Add(x);
                        }
                    }
                    else
                    {
                        duplicates.Add(key, new List<EstablishmentDto> { x });
                    }
                }
            }));
            return duplicates;
        }

        /// <summary>
        /// Gets the valid establishments.
        /// </summary>
        /// <param name="list">Establishments list to evaluate.</param>
        /// <returns>Establishment valid list.</returns>
        private static IEnumerable<EstablishmentDto> GetValidEstablishments(IList<EstablishmentDto> list)
        {
            // A null list yields an empty sequence. Only entries whose HasValidLocation returns
            // true pass, and this is what drops the others from the final result.
            var listTemp = list?.ToList() ?? new List<EstablishmentDto>();
            return listTemp.Where(x => x.HasValidLocation());
        }
    }
}
