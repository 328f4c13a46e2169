using System.Collections.Generic;
using OBRIVIK.MOB.APP.WALLET.Models.Dtos;

namespace OBRIVIK.MOB.APP.WALLET.Models.Responses
{
    /// <summary>
    /// The establishments found around a location.
    /// </summary>
    public class EstablishmentGetListResponse : BaseResponse
    {
        #region Properties

        public IList<EstablishmentDto> Establishments { get; set; }

        #endregion
    }
}
