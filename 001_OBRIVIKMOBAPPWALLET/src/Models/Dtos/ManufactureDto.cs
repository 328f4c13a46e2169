/*
 * Manufacturer identifier with its product groups, read from the ProductGroupList wire field in
 * the same way as EstablishmentDto.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace OBRIVIK.MOB.APP.WALLET.Models.Dtos
{
    public class ManufactureDto
    {
        #region Properties

        public int Identifier { get; set; }

        [JsonProperty("ProductGroupList")]
        public IList<ProductGroupDto> ProductGroups { get; set; }

        #endregion
    }
}
