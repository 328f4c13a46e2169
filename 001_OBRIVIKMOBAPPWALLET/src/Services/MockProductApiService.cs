/*
 * Serves product groups from two bundled JSON responses, read through FileTo, and stores both in
 * ICacheService. Callers receive CachedProductGroups, and CachedMapProductGroups is kept beside
 * it. Every call first pauses one second; a cache dated today is then reused, and otherwise both
 * resources are read again.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Models.Responses;

namespace OBRIVIK.MOB.APP.WALLET.Services
{
    public class MockProductApiService : IProductApiService
    {
        private const string PRODUCT_GROUPS_JSON = "Responses.ProductGroupGetList_1_Result";
        private const string PRODUCT_MAP_GROUPS_JSON = "Responses.ProductGroupGetList_3_Result";

        public async Task<ApiResponse<IList<ProductGroupDto>>> GetProductGroupListAsync(CancellationTokenSource cancellationTokenSource)
        {
            await Task.Delay(1000);
            var cachedMapProductGroups = ServiceLocator.Get<ICacheService>().CachedMapProductGroups.Clone();

            if (cachedMapProductGroups != null)
            {
                // Freshness is judged only by the map cache's date, yet the other cache is
                // returned. This works because both caches are written together below.
                if (cachedMapProductGroups.DateTime.Date == System.DateTime.Today.Date)
                {
                    return new ApiResponse<IList<ProductGroupDto>>(ServiceLocator.Get<ICacheService>().CachedProductGroups.Value);
                }
            }

            var productGroupGetListResponse = PRODUCT_GROUPS_JSON.FileTo<ProductGroupGetListResponse>();
            var productMapGetListResponse = PRODUCT_MAP_GROUPS_JSON.FileTo<ProductGroupGetListResponse>();

            // Both caches are replaced as a pair, so the date check above stays valid for
            // CachedProductGroups.
            ServiceLocator.Get<ICacheService>().CachedProductGroups = new Cache<IList<ProductGroupDto>>(productGroupGetListResponse.ProductGroupList);
            ServiceLocator.Get<ICacheService>().CachedMapProductGroups = new Cache<IList<ProductGroupDto>>(productMapGetListResponse.ProductGroupList);
            return new ApiResponse<IList<ProductGroupDto>>(productGroupGetListResponse.ProductGroupList);
        }
    }
}
