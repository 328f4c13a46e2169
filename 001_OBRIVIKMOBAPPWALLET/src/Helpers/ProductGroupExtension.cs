/*
 * Turns a product group into display data by finding its identifier in the cached product group
 * map and building a card from the first product listed there. The image name and color are then
 * read from that card, and the display name is cleaned separately.
 */
using System;
using System.Linq;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Services;

namespace OBRIVIK.MOB.APP.WALLET.Helpers
{
    public static class ProductGroupExtension
    {
        public static string GetImageName(this ProductGroupDto productGroup)
        {
            return productGroup.ToCard().GetProductImageName();
        }

        public static string GetColorString(this ProductGroupDto productGroup)
        {
            return productGroup.ToCard().GetProductColorString();
        }

        public static string GetName(this ProductGroupDto productGroup)
        {
            // Removes every ® sign, and a null group or a null name gives an empty string.
            return productGroup?.ProductName?.Replace("®", string.Empty, StringComparison.OrdinalIgnoreCase) ?? string.Empty;
        }

        public static CardDto ToCard(this ProductGroupDto productGroup)
        {
            var map = ServiceLocator.Get<ICacheService>();
            // A null group searches for identifier 0. If nothing matches or the ProductList is
            // empty, cachedProduct stays null and the card gets product value 0.
            var cachedProductGroup = map
                                     .CachedMapProductGroups
                                     .Value
                                     .FirstOrDefault(x => x.Identifier == (productGroup?.Identifier ?? 0));
            var cachedProduct = cachedProductGroup?.ProductList
                                                  .FirstOrDefault();
            return new CardDto
                {
                    ProductNullable = (Enums.CardProduct)(cachedProduct?.Identifier ?? 0)
                };
        }
    }
}
