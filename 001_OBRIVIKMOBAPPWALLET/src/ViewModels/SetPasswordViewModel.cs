/*
 * Drives the set-password screen on top of the shared password validation base class. Navigated
 * takes the user from the navigation parameters, or from the session, and fills the email and both
 * password fields. ContinueAsync sends that user to the password API. On success it pushes an
 * alert whose continue action ends the session and returns to the launcher, and on failure it
 * hands the response to the shared error handler.
 */
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.Views;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace OBRIVIK.MOB.APP.WALLET.ViewModels
{
    /// <summary>
    /// Set password view model.
    /// </summary>
    public class SetPasswordViewModel : PasswordValidatorViewModel
    {
        /// <summary>
        /// The user parameter.
        /// </summary>
        public static readonly ushort PARAM_USER = 0;

      

        /// <summary>
        /// Gets or set the view.
        /// </summary>
        /// <remarks>
        /// The view.
        /// </remarks>
        public new ISetPasswordView View { get; set; }

        /// <summary>
        /// Ons the view loaded.
        /// </summary>
        public override void OnViewLoaded()
        {            
            base.OnViewLoaded();
            // The typed View hides the base property with new, so this copy into base.View lets
            // the base class reach the same view instance.
            base.View = View;
            // Gives user a non-null value until Navigated replaces it.
            user = new UserDto();
            View.PasswordValidation = password => new ControlValidation(password.IsValidPassword(), string.Empty);
            // The lambda ignores its argument and compares the two view fields directly, so a
            // change to either field is checked against the current other one.
            View.PasswordConfirmationValidation = password => new ControlValidation(View.Password == View.PasswordConfirmation, Strings.RegisterPasswordMatchError);
        }

        /// <summary>
        /// Navigateds the specified nav parameters.
        /// </summary>
        /// <param name="navParams">The nav parameters.</param>
        public override void Navigated(NavigationParameters navParams)
        {
            base.Navigated(navParams);

            if (navParams != null)
            {
                user = navParams.GetValue<UserDto>(PARAM_USER);
                // If no user was passed, the logged-in session user is edited instead.
                user = user ?? SessionService.User;

                View.Email = user.Email;
                View.Password = user.Password ?? string.Empty;
                View.PasswordConfirmation = user.PasswordConfirmation ?? string.Empty;
                // Inherited from the base chain; runs once so the view's state matches the fields
                // just filled in.
                OnFieldsChanged();
            }
        }

        /// <summary>
        /// Executes the command continue.
        /// </summary>
        /// <returns>The after leaving task.</returns>
        protected override async Task ContinueAsync()
        {            
            await HudService.ShowProgressAsync();
            ApiResponse response = await UserApiService.SetPasswordAsync(user, cancellationTokenSource);
            await HudService.HideProgressAsync();

            if (response.IsSuccess())
            {
                // A local function captures user, so the email is read only when the alert's
                // continue button runs it.
                Task onContinueAction()
                {
                    SessionService.CloseSession();
                    return NavigationService.SetRootAsync(nameof(LauncherViewModel), LoginViewModel.PARAM_EMAIL, user.Email);
                };

                // The continue action is cast to Func<Task> because the dictionary holds object
                // values and the alert expects that delegate type.
                await NavigationService.PushAsync(
                    nameof(AlertViewModel),
                        new Dictionary<ushort, object>
                        {
                            { AlertViewModel.PARAM_TITLE, Strings.SetPasswordSuccessTitle },
                            { AlertViewModel.PARAM_MESSAGE, Strings.NewPasswordAlertDescription },
                            { AlertViewModel.PARAM_IMAGE_NAME, "alert_success" },
                            { AlertViewModel.PARAM_CONTINUE_TEXT, Strings.NewPasswordAlertTitleButton },
                            { AlertViewModel.PARAM_CONTINUE_FUNC, (System.Func<Task>)onContinueAction }
                        }
                );
            }
            else
            {
                // The retry callback reruns the whole ContinueAsync, including progress display
                // and the API call.
                await HandleErrorAsync(response, async () => await ContinueAsync());
            }

            await HudService.HideProgressAsync();
        }
    }
}
