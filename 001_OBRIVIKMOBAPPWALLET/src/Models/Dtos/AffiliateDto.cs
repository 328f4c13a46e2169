/*
 * Affiliate entry from the API. The wire names Identification and ProductIdentification map to
 * Identifier and ProductIdentifier, and the other properties keep their wire names.
 */
using Newtonsoft.Json;

namespace OBRIVIK.MOB.APP.WALLET.Models.Dtos
{
    public class AffiliateDto
    {
        #region Properties

        [JsonProperty("Identification")]
        public int Identifier { get; set; }

        [JsonProperty("ProductIdentification")]
        public int ProductIdentifier { get; set; }

        public string Text { get; set; }

        public bool HaveAffiliates { get; set; }

        public bool HaveGeoAffiliates { get; set; }

        #endregion
    }
}
