using OBRIVIK.MOB.APP.WALLET.Enums;

namespace OBRIVIK.MOB.APP.WALLET.Models.Requests
{
    /// <summary>
    /// The card product groups, listed for BIN detection or for the map.
    /// </summary>
    public class ProductGroupGetListRequest : BaseRequest
    {
        #region Properties

        public ProductGroupGetListOperation Operation { get; set; }

        #endregion

        #region Constructors

        public ProductGroupGetListRequest(ProductGroupGetListOperation operation)
        {
            Operation = operation;
        }

        #endregion
    }
}
