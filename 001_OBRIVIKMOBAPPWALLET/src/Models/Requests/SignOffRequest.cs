namespace OBRIVIK.MOB.APP.WALLET.Models.Requests
{
    /// <summary>
    /// Closes the session of the user on the server.
    /// </summary>
    public class SignOffRequest : BaseRequest
    {
        #region Constructors

        public SignOffRequest(UserDto user) : base(user, null)
        {
        }

        #endregion
    }
}
