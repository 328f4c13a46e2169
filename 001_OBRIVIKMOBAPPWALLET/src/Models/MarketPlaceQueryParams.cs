namespace OBRIVIK.MOB.APP.WALLET.Models
{
    /// <summary>
    /// Query parameters of the marketplace URL; Data is the encrypted marketplace JSON.
    /// </summary>
    public class MarketPlaceQueryParams
    {
        #region Properties

        public string Data { get; set; }

        #endregion
    }
}
