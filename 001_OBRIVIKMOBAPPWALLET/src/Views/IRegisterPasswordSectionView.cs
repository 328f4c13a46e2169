namespace OBRIVIK.MOB.APP.WALLET.Views
{
    /// <summary>
    /// The password step of the registration.
    /// </summary>
    public interface IRegisterPasswordSectionView : IPasswordValidatorView
    {
    }
}
