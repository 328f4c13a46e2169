using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Services;

namespace OBRIVIK.MOB.APP.WALLET.Helpers
{
    /// <summary>
    /// The establishment extensions.
    /// </summary>
    public static class EstablishmentExtensions
    {
        #region Constants

        /// <summary>
        /// The M_IN_KM
        /// </summary>
        private const int M_IN_KM = 1000;

        #endregion

        #region Properties
        /// <summary>
        /// Gets the strings.
        /// </summary>
        private static IStringsService Strings
        {
            // Resolved on every access, so the service registered at call time is the one used.
            get { return ServiceLocator.Get<IStringsService>(); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the latitude.
        /// </summary>
        /// <param name="establishment">The establishment.</param>
        /// <returns></returns>
        public static double GetLatitude(this EstablishmentDto establishment)
        {
            // Missing parts fall back to the text of 0d, which gives 0. Non-numeric text makes
            // Parse throw, so callers can check HasValidLocation first. Parsing uses the current
            // culture.
            return double.Parse(establishment?.Address?.Location?.Latitude ?? $"{0d}");
        }

        /// <summary>
        /// Gets the longitude.
        /// </summary>
        /// <param name="establishment">The establishment.</param>
        /// <returns></returns>
        public static double GetLongitude(this EstablishmentDto establishment)
        {
            return double.Parse(establishment?.Address?.Location?.Longitude ?? $"{0d}");
        }

        /// <summary>
        /// The result is true only when both coordinates parse as doubles under the current
        /// culture. Missing values become an empty string, which fails to parse.
        /// </summary>
        public static bool HasValidLocation(this EstablishmentDto establishment)
        {
            var latitude = establishment?.Address?.Location?.Latitude ?? string.Empty;
            var longitude = establishment?.Address?.Location?.Longitude ?? string.Empty;

            return double.TryParse(latitude, out _) && double.TryParse(longitude, out _);
        }

        /// <summary>
        /// Gets the category and distance.
        /// </summary>
        /// <param name="establishment">The establishment.</param>
        /// <returns></returns>
        public static string GetCategoryAndDistance(this EstablishmentDto establishment)
        {
            return string.Format(Strings.CategoryAndDistanceFormat, establishment.GetCategory(), establishment.GetDistance());
        }

        /// <summary>
        /// Gets the category.
        /// </summary>
        /// <param name="establishment">The establishment.</param>
        /// <returns></returns>
        public static string GetCategory(this EstablishmentDto establishment)
        {
            return establishment?.CategoryGroup?.Name ?? string.Empty;
        }

        /// <summary>
        /// Gets the distance.
        /// </summary>
        /// <param name="establishment">The establishment.</param>
        /// <returns></returns>
        public static string GetDistance(this EstablishmentDto establishment)
        {
            // A missing establishment or distance is treated as 0 metres.
            var distance = establishment?.Distance ?? 0d;

            // The distance is taken to be in metres. Below 1000 it is truncated to whole metres,
            // so 999.9 shows as "999m". From 1000 up it is shown in km with two decimals, so 1234
            // shows as "1.23km" under the current culture.
            return distance < M_IN_KM
                ? $"{(int)distance}m"
                : $"{distance / M_IN_KM:N2}km";
        }

        public static string GetAddress(this EstablishmentDto establishment)
        {
            string externalNumber = establishment?.Address?.ExternalNumber ?? string.Empty;
            string street = establishment?.Address?.Street ?? string.Empty;
            string internalNumber = establishment?.Address?.InternalNumber ?? string.Empty;

            // Missing parts become empty strings, so the result can contain extra spaces.
            return $"{externalNumber} {street} {internalNumber}";            
        }

        public static string GetTelephone(this EstablishmentDto establishment)
        {
            string telephone = establishment?.Address?.ExternalNumber ?? string.Empty;

            return $"Tel: {telephone}";
        }

        /// <summary>
        /// Checks if two establishments have the same location but different Ids. Certains
        /// establishments have this odd bug for some reason
        /// </summary>
        /// <param name="x">Establishment</param>
        /// <param name="y">Another establishment</param>
        /// <returns></returns>
        public static bool HasDiferentIdButSameLocation(this EstablishmentDto x, EstablishmentDto y)
        {
            // The identifiers must differ, which includes the case where only one of them is null.
            // The coordinates are compared through GetLatitude and GetLongitude, which throw if a
            // present coordinate is not numeric.
            return x?.Identifier != y?.Identifier
                   && x.GetLatitude().IsEqualTo(y.GetLatitude())
                   && x.GetLongitude().IsEqualTo(y.GetLongitude());
        }

        #endregion
    }
}
