namespace OBRIVIK.MOB.APP.WALLET.Models
{
    /// <summary>
    /// A link to another app or social network: the app's own link and package, and the web link used when the app is missing.
    /// </summary>
    public class UniversalLinkData
    {
        #region Properties

        public string IconName { get; set; }

        public string UniversalLink { get; set; }

        public string Link { get; set; }

        public string AndroidPackageName { get; set; }

        #endregion
    }
}
