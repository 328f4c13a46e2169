namespace OBRIVIK.MOB.APP.WALLET.Models
{
    /// <summary>
    /// The app rating of a user for an app version; Identifier 0 means not rated yet.
    /// </summary>
    public class RatingDto
    {
        #region Properties

        public int Identifier { get; set; }

        public int Rate { get; set; }

        public string Comments { get; set; }

        public string VersionName { get; set; }

        public string SystemCode { get; set; }

        public string SystemVersion { get; set; }

        #endregion
    }
}
