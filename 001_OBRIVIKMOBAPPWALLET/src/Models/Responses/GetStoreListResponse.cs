using System.Collections.Generic;
using OBRIVIK.MOB.APP.WALLET.Models.Dtos;

namespace OBRIVIK.MOB.APP.WALLET.Models.Responses
{
    /// <summary>
    /// The online stores enrolled for a card.
    /// </summary>
    public class GetStoreListResponse : BaseResponse
    {
        #region Properties

        public List<EnrolledStoreDto> EnrolledStores { get; set; }

        #endregion
    }
}
