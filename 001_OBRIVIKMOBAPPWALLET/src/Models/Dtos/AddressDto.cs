namespace OBRIVIK.MOB.APP.WALLET.Models.Dtos
{
    /// <summary>
    /// Address in Spanish
    /// Wikipedia: Domicilio
    /// </summary>
    public class AddressDto
    {
        #region Properties
        /// <summary>
        /// Location carries coordinates as strings. Use LocationDto's numeric accessors to read
        /// them as numbers.
        /// </summary>
        public LocationDto Location { get; set; }

        /// <summary>
        /// Gets or sets the street
        /// </summary>
        /// <value>The street.</value>
        public string Street { get; set; }

        /// <summary>
        /// Gets or sets the external number
        /// </summary>
        /// <value>The external number.</value>
        public string ExternalNumber { get; set; }
        
        /// <summary>
        /// Gets or sets the internal number
        /// </summary>
        /// <value>The internal number.</value>
        public string InternalNumber { get; set; }
        
        /// <summary>
        /// Gets or sets the settlement
        /// </summary>
        /// <value>The settlement.</value>
        public string Settlement { get; set; }
        
        /// <summary>
        /// Gets or sets the locality
        /// </summary>
        /// <value>The locality.</value>
        public string Locality { get; set; }
        
        /// <summary>
        /// Gets or sets the state
        /// </summary>
        /// <value>The state.</value>
        public StateDto State { get; set; }
        
        /// <summary>
        /// Gets or sets the zip code
        /// </summary>
        /// <value>The zip code.</value>
        public string Zipcode { get; set; }

        #endregion
    }
}
