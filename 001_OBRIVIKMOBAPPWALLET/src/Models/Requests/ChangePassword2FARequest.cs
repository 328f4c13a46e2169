using OBRIVIK.MOB.APP.WALLET.Enums;

namespace OBRIVIK.MOB.APP.WALLET.Models.Requests
{
    /// <summary>
    /// Sets a new password confirmed by a one-time code.
    /// </summary>
    public class ChangePassword2FARequest : BaseRequest
    {
        #region Properties

        public TwoFactorAuthCodeType CodeType { get; set; }

        #endregion

        #region Constructors

        public ChangePassword2FARequest(TwoFactorAuthCodeType codeType, UserDto user) : base(user, null)
        {
            CodeType = codeType;
        }

        #endregion
    }
}
