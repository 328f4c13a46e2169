/*
 * With no parameterless constructor, every instance must pass a user and code to BaseRequest.
 */
namespace OBRIVIK.MOB.APP.WALLET.Models.Requests
{
    public class UserActivationMfaRequest : BaseRequest
    {
        public UserActivationMfaRequest(UserDto user, string code) : base(user, code) { }
    }
}
