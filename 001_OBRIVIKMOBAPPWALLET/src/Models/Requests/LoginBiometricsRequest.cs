/*
 * Biometric login request that adds nothing to BaseRequest; both constructors forward their
 * arguments to it unchanged.
 */
namespace OBRIVIK.MOB.APP.WALLET.Models.Requests
{
    public class LoginBiometricsRequest : BaseRequest
    {
        public LoginBiometricsRequest() : base() { }
        public LoginBiometricsRequest(UserDto user, string pinMfa) : base(user, pinMfa) { }
    }
}
