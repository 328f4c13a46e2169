namespace OBRIVIK.MOB.APP.WALLET.Models.Requests
{
    /// <summary>
    /// Fields every wallet API request carries. The request class name, without "Request", is
    /// the method called on the server.
    /// </summary>
    public class BaseRequest
    {
        #region Properties

        public UserDto User { get; set; }

        /// <summary>
        /// The one-time code, or the PIN, that confirms the operation.
        /// </summary>
        public string CodeMfa { get; set; }

        public string Language { get; set; }

        #endregion

        #region Constructors

        public BaseRequest()
        {
        }

        public BaseRequest(UserDto user, string code)
        {
            User = user;
            CodeMfa = code;
        }

        #endregion
    }
}
