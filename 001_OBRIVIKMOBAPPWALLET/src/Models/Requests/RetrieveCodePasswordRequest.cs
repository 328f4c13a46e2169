/*
 * Builds the one-time code request: both constructors end in the four-argument one, which passes
 * the user and code to BaseRequest and then sets the operation and code type.
 */
using OBRIVIK.MOB.APP.WALLET.Enums;

namespace OBRIVIK.MOB.APP.WALLET.Models.Requests
{
    /// <summary>
    /// Asks for a one-time code of a given purpose, or confirms one (sent as CodeMfa).
    /// </summary>
    public class RetrieveCodePasswordRequest : BaseRequest
    {
        #region Properties

        public UserExecuteOperation Operation { get; set; }

        public TwoFactorAuthCodeType CodeType { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Passes a null code, so CodeMfa stays empty when only asking for a code to be sent.
        /// </summary>
        public RetrieveCodePasswordRequest(UserExecuteOperation operation, UserDto user, TwoFactorAuthCodeType codeType) : this(operation, user, codeType, null)
        {
        }

        public RetrieveCodePasswordRequest(UserExecuteOperation operation, UserDto user, TwoFactorAuthCodeType codeType, string codePassword) : base(user, codePassword)
        {
            Operation = operation;
            CodeType = codeType;
        }

        #endregion
    }
}
