/*
 * Turns each view model class name into a compile-time constant through nameof. A renamed class
 * changes its key with it, and a removed one stops the build. Each value equals the bare class
 * name.
 */
namespace OBRIVIK.MOB.APP.WALLET.ViewModels
{
    /// <summary>
    /// Names of the view models that navigation finds screens by.
    /// </summary>
    public static class ViewNames
    {
        public const string AlertViewModel = nameof(ViewModels.AlertViewModel);
        public const string AlertWithTimerViewModel = nameof(ViewModels.AlertWithTimerViewModel);
        public const string ChangeUserPasswordViewModel = nameof(ViewModels.ChangeUserPasswordViewModel);
        public const string ConfirmSecureCodeViewModel = nameof(ViewModels.ConfirmSecureCodeViewModel);
        public const string RegisterPasswordSectionViewModel = nameof(ViewModels.RegisterPasswordSectionViewModel);
        public const string RegisterPersonalSectionViewModel = nameof(ViewModels.RegisterPersonalSectionViewModel);
    }
}
