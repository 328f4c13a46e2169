/*
 * Combines IChangeUserPasswordView and IPasswordValidatorView and adds an email field.
 */
namespace OBRIVIK.MOB.APP.WALLET.Views
{
    public interface ISetPasswordView : IChangeUserPasswordView, IPasswordValidatorView
    {
        string Email { get; set; }
    }
}
