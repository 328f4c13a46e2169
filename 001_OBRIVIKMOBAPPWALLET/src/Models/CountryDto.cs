namespace OBRIVIK.MOB.APP.WALLET.Models
{
    /// <summary>
    /// A country of the phone prefix list; CountrySide is the dialling prefix, such as "+52".
    /// </summary>
    public class CountryDto
    {
        #region Properties

        public string CountryImageName { get; set; }

        public string CountryName { get; set; }

        public string CountrySide { get; set; }

        #endregion
    }
}
