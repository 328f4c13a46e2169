using System.Collections.Generic;

namespace OBRIVIK.MOB.APP.WALLET.Models.Responses
{
    /// <summary>
    /// The transactions of a card.
    /// </summary>
    public class TransactionGetListResponse : BaseResponse
    {
        #region Properties

        public List<TransactionDto> Transactions { get; set; }

        #endregion
    }
}
