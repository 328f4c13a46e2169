namespace OBRIVIK.MOB.APP.WALLET.Models.Dtos
{
    /// <summary>
    /// Location
    /// Wikipedia: Localizacion
    /// </summary>
    public class LocationDto
    {
        /// <summary>
        /// Gets or sets the latitude.
        /// </summary>
        /// <value>The latitude.</value>
        public string Latitude { get; set; }

        /// <summary>
        /// Unparsable or null text yields 0, so invalid coordinates become 0 rather than throwing.
        /// Parsing uses the current culture.
        /// </summary>
        public double LatitudeAsDouble =>
            double.TryParse(Latitude, out var latitude)
            ? latitude 
            : 0;

        /// <summary>
        /// Gets or sets the longitude.
        /// </summary>
        /// <value>The longitude.</value>
        public string Longitude { get; set; }

        public double LongitudeAsDouble =>
            double.TryParse(Longitude, out var longitude)
            ? longitude
            : 0;

        public LocationDto()
        {

        }

        public LocationDto(double latitude, double longitude)
        {
            // Coordinates are formatted with the current culture, so a comma-decimal locale writes
            // "19,4" and that round-trips only under the same culture.
            Latitude = $"{latitude}";
            Longitude = $"{longitude}";
        }
    }
}
