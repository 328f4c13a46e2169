using System.Collections.Generic;

namespace OBRIVIK.MOB.APP.WALLET.Models.Responses
{
    /// <summary>
    /// The notifications of the user.
    /// </summary>
    public class NotificationMessageGetListResponse : BaseResponse
    {
        #region Properties

        public IList<NotificationDto> Notifications { get; set; }

        #endregion
    }
}
