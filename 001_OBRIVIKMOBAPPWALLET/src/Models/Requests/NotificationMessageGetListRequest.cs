using OBRIVIK.MOB.APP.WALLET.Enums;

namespace OBRIVIK.MOB.APP.WALLET.Models.Requests
{
    /// <summary>
    /// One page of the notifications of the user.
    /// </summary>
    public class NotificationMessageGetListRequest : BaseRequest
    {
        #region Properties

        public NotificationMessageGetListOperation Operation { get; set; }

        public PagingDto Paging { get; set; }

        #endregion
    }
}
