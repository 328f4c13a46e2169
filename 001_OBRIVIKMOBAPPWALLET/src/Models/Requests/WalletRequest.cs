namespace OBRIVIK.MOB.APP.WALLET.Models.Requests
{
    /// <summary>
    /// The encrypted envelope of a request with the app version and language.
    /// </summary>
    public class WalletRequest
    {
        #region Properties

        public string Value { get; set; }

        public string Version { get; set; }

        public string Language { get; set; }

        #endregion
    }
}
