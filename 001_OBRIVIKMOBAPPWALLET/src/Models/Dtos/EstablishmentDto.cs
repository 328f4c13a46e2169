/*
 * Establishment from the API with its address, distance, category, and lists of product groups,
 * technologies and manufacturers. These three lists are renamed from wire fields ending in List.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace OBRIVIK.MOB.APP.WALLET.Models.Dtos
{
    public class EstablishmentDto
    {
        #region Properties

        public long Identifier { get; set; }

        [JsonProperty("EstablishmentName")]
        public string Name { get; set; }

        public AddressDto Address { get; set; }

        public double Distance { get; set; }

        public CategoryGroupDto CategoryGroup { get; set; }

        [JsonProperty("ProductGroupList")]
        public IList<ProductGroupDto> ProductGroups { get; set; }

        /// <summary>
        /// The pin fields are JsonIgnore, so app code sets the pin image and tint instead of the
        /// API.
        /// </summary>
        [JsonIgnore]
        public string PinImageName { get; set; }

        [JsonIgnore]
        public bool IsNeedApplyTintToPin { get; set; }

        [JsonIgnore]
        public string PinTintColorString { get; set; }

        [JsonProperty("TechnologyList")]
        public IList<CardTechnologyDto> TechnologiesGroups { get; set; }

        [JsonProperty("ManufactureList")]
        public IList<ManufactureDto> Manufactures { get; set; }

        #endregion
    }
}
