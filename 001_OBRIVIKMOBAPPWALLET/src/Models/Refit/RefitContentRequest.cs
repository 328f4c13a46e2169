namespace OBRIVIK.MOB.APP.WALLET.Models.Refit
{
    /// <summary>
    /// The body posted to the wallet API. The lower-case names are the field names on the wire.
    /// </summary>
    public class RefitContentRequest
    {
        #region Properties

        /// <summary>
        /// The encrypted request JSON.
        /// </summary>
        public string value { get; set; }

        /// <summary>
        /// The app version.
        /// </summary>
        public string version { get; set; }

        #endregion
    }
}
