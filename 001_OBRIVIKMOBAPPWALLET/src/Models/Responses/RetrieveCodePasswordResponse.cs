using OBRIVIK.MOB.APP.WALLET.Models.Dtos;

namespace OBRIVIK.MOB.APP.WALLET.Models.Responses
{
    /// <summary>
    /// The reply to a one-time code request or confirmation.
    /// </summary>
    public class RetrieveCodePasswordResponse : BaseResponse
    {
        #region Properties

        public UserDto User { get; set; }

        public RetrieveCodePasswordDto RetrieveCodePassword { get; set; }

        #endregion
    }
}
