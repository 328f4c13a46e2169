namespace OBRIVIK.MOB.APP.WALLET.Models
{
    /// <summary>
    /// The user as the marketplace sees it.
    /// </summary>
    public class UserMarketPlaceDto
    {
        #region Properties

        public string Identifier { get; set; }

        #endregion
    }
}
