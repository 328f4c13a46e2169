namespace OBRIVIK.MOB.APP.WALLET.Models.Requests
{
    /// <summary>
    /// The online stores enrolled for a card token or a card product.
    /// </summary>
    public class GetStoreListRequest : BaseRequest
    {
        #region Properties

        public string Token { get; set; }

        public int? ProductIdentifier { get; set; }

        #endregion

        #region Constructors

        public GetStoreListRequest(string token)
        {
            Token = token;
        }

        public GetStoreListRequest(int productIdentifier)
        {
            ProductIdentifier = productIdentifier;
        }

        #endregion
    }
}
