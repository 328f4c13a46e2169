/*
 * Second registration step. It reuses the base class's password rule checks and adds a check that
 * the confirmation matches. It then moves the same user object forward to the personal details
 * step, or back to the email step. View is redeclared with new, so OnViewLoaded must copy it into
 * the base View before any base handler runs.
 */
using OBRIVIK.MOB.APP.WALLET.Controls;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.ViewModels
{
    public class RegisterPasswordSectionViewModel : PasswordValidatorViewModel
    {
        public new IRegisterPasswordSectionView View { get; set; }

        public RegisterPasswordSectionViewModel()
        {
            // Back returns the user, including the passwords mirrored into it, so both steps can
            // restore their entries.
            OnBackCommand = new Command(async () => await NavigationService.PopAsync(RegisterEmailSectionViewModel.PARAM_USER, user));
        }

        public override void OnViewLoaded()
        {
            base.OnViewLoaded();
            // Base handlers read base.View; without this assignment, OnFieldsChanged would find no
            // view.
            base.View = View;
            View.PasswordValidation = (password) => new ControlValidation(password.IsValidPassword(), string.Empty);
            // Compares against the current password, so the confirmation passes only on an exact
            // match.
            View.PasswordConfirmationValidation = (password) => new ControlValidation(View.Password == password, Strings.RegisterPasswordMatchError);
            View.Title = Strings.RegisterPasswordSectionView;
        }

        public override void Navigated(NavigationParameters navParams)
        {
            base.Navigated(navParams);

            if (navParams != null)
            {
                // A missing user starts an unawaited pop and returns before the view is touched.
                user = navParams.GetValue<UserDto>(RegisterEmailSectionViewModel.PARAM_USER);

                if (user == null)
                {
                    NavigationService.PopAsync().GetAwaiter();
                    return;
                }

                // Restores entries kept in the user from an earlier visit; null becomes empty.
                View.Password = user.Password ?? string.Empty;
                View.PasswordConfirmation = user.PasswordConfirmation ?? string.Empty;
                OnFieldsChanged();
            }
        }

        protected async override System.Threading.Tasks.Task ContinueAsync()
        {
            // The same PARAM_USER key carries the user on to the next step.
            await NavigationService.PushAsync(ViewNames.RegisterPersonalSectionViewModel, RegisterEmailSectionViewModel.PARAM_USER, user);
        }
    }
}
