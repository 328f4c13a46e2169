using OBRIVIK.MOB.APP.WALLET.Enums;

namespace OBRIVIK.MOB.APP.WALLET.Models.Requests
{
    /// <summary>
    /// Changes the main e-mail of the user once the code sent to it is confirmed.
    /// </summary>
    public class UpdateMainEmailRequest : BaseRequest
    {
        #region Properties

        public TwoFactorAuthCodeType CodeType { get; set; }

        public string Email { get; set; }

        public string OldEmail { get; set; }

        #endregion

        #region Constructors

        public UpdateMainEmailRequest(UserDto user) : base(user, null)
        {
        }

        #endregion
    }
}
