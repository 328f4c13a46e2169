/*
 * Store name and link, where the wire field URL maps to the Url property as a Uri.
 */
using Newtonsoft.Json;

namespace OBRIVIK.MOB.APP.WALLET.Models.Dtos
{
    public class EnrolledStoreDto
    {
        #region Properties

        public string Name { get; set; }

        [JsonProperty("URL")]
        public System.Uri Url { get; set; }

        #endregion
    }
}
