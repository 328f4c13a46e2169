/*
 * Fetches the product groups with two wallet API calls, one using the ProductGroupList operation
 * and one using the ProductGroup operation, and keeps both results in the cache service. Calls
 * later on the same day are then answered without the network. The date of the map cache decides
 * whether the cache is fresh, but the value returned comes from the list cache. The second call is
 * made only after the first one succeeds, and both caches are replaced in the same step, only when
 * both calls succeed.
 */
using System.Collections.Generic;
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
    public class ProductApiService : IProductApiService
    {
        /// <inheritdoc />
        public async Task<ApiResponse<IList<ProductGroupDto>>> GetProductGroupListAsync(CancellationTokenSource cancellationTokenSource)
        {
            // Cached data is reused only when the map cache's stamped date equals today's date.
            // For example, a cache stamped yesterday at 23:59 is stale at 00:01, and both requests
            // run again.
            var cachedMapProductGroups = ServiceLocator.Get<ICacheService>().CachedMapProductGroups.Clone();
            if(cachedMapProductGroups != null)
            {
                if(cachedMapProductGroups.DateTime.Date == System.DateTime.Today.Date)
                {
                    return new ApiResponse<IList<ProductGroupDto>>(ServiceLocator.Get<ICacheService>().CachedProductGroups.Value);
                }
            }

            // The first request uses the ProductGroupList operation. If it fails, its response is
            // returned unchanged and the second request is never sent.
            var productGroupList = new ProductGroupGetListRequest(ProductGroupGetListOperation.ProductGroupList);
            var response = await ServiceLocator.Get<IWalletApiService>().PostAsync<ProductGroupGetListRequest, ProductGroupGetListResponse, IList<ProductGroupDto>>(productGroupList, resp => resp.ProductGroupList, cancellationTokenSource);
            if(response.IsSuccess())
            {
                // The second request reads the same ProductGroupList field of the response, but it
                // is built with the ProductGroup operation.
                var productGroup = new ProductGroupGetListRequest(ProductGroupGetListOperation.ProductGroup);
                var mapResponse = await ServiceLocator.Get<IWalletApiService>().PostAsync<ProductGroupGetListRequest, ProductGroupGetListResponse, IList<ProductGroupDto>>(productGroup, resp => resp.ProductGroupList, cancellationTokenSource);
                if(mapResponse.IsSuccess())
                {
                    // Both caches are written together, so the freshness date checked on the map
                    // cache stays in step with the list cache that the fast path returns.
                    ServiceLocator.Get<ICacheService>().CachedProductGroups = new Cache<IList<ProductGroupDto>>(response.Result);
                    ServiceLocator.Get<ICacheService>().CachedMapProductGroups = new Cache<IList<ProductGroupDto>>(mapResponse.Result);
                }
                // On success the caller receives the list groups, matching the cached path above.
                return mapResponse.IsSuccess() ? response : mapResponse;
            }
            else
            {
                return response;
            }
        }
    }
}
