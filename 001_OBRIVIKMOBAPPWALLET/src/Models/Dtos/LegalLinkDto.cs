/*
 * Legal link in which the wire field LabelEs becomes Label and Url becomes Link, while LabelEn
 * keeps its name.
 */
using Newtonsoft.Json;

namespace OBRIVIK.MOB.APP.WALLET.Models.Dtos
{
    public class LegalLinkDto
    {
        #region Properties

        [JsonProperty("LabelEs")]
        public string Label { get; set; }

        [JsonProperty("LabelEn")]
        public string LabelEn { get; set; }

        [JsonProperty("Url")]
        public string Link { get; set; }

        #endregion
    }
}
