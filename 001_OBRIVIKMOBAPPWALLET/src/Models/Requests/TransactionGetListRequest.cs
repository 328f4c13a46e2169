using OBRIVIK.MOB.APP.WALLET.Enums;

namespace OBRIVIK.MOB.APP.WALLET.Models.Requests
{
    /// <summary>
    /// One page of the transactions of a card.
    /// </summary>
    public class TransactionGetListRequest : BaseRequest
    {
        #region Properties

        public TransactionGetListOperation Operation { get; set; }

        public CardDto Card { get; set; }

        public PagingDto Paging { get; set; }

        #endregion
    }
}
