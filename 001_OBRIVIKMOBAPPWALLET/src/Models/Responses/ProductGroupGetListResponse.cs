/*
 * Adds the card product group list to the base response; the list stays null unless it is set.
 */
using System.Collections.Generic;

namespace OBRIVIK.MOB.APP.WALLET.Models.Responses
{
    /// <summary>
    /// The card product groups.
    /// </summary>
    public class ProductGroupGetListResponse : BaseResponse
    {
        #region Properties

        public IList<ProductGroupDto> ProductGroupList { get; set; }

        #endregion
    }
}
