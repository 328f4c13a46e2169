namespace OBRIVIK.MOB.APP.WALLET.Views
{
    /// <summary>
    /// The screen where a user sets a new password.
    /// </summary>
    public interface IChangeUserPasswordView : IPasswordValidatorView
    {
    }
}
