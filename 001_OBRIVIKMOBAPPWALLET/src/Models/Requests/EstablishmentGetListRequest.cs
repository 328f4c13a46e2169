using System.Collections.Generic;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Models.Dtos;

namespace OBRIVIK.MOB.APP.WALLET.Models.Requests
{
    /// <summary>
    /// Establishments around a location that accept the given products; the Ticket Car fields are sent only with fuels.
    /// </summary>
    public class EstablishmentGetListRequest : BaseRequest
    {
        #region Properties

        public EstablishmentGetListOperation Operation { get; set; }

        public EstablishmentDto Establishment { get; set; }

        public IList<int> Fuels { get; set; }

        public IList<CardTechnologyDto> CardTechnologies { get; set; }

        public IList<ProductGroupDto> ProductGroups { get; set; }

        public bool? IsCheapestFilter { get; set; }

        public bool? IsClosest { get; set; }

        #endregion
    }
}
