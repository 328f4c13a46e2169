/*
 * Final step of the signed-out password reset: the user coming from the code step is received, the
 * fields are prefilled and the new password is submitted. It extends PasswordValidatorViewModel,
 * sharing its view and its inherited user field, and supplies the ContinueAsync override for that
 * base. A successful change shows an alert whose continue resets navigation to the launcher with
 * the user's email.
 */
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Models.Dtos;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.Views;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace OBRIVIK.MOB.APP.WALLET.ViewModels
{
    public class ChangeUserPasswordViewModel : PasswordValidatorViewModel
    {
        #region public Properties
        public IChangeUserPasswordView View { get; set; }
        public static readonly ushort PARAM_USER = 0;
        #endregion

        #region Public Methods
        public override void OnViewLoaded()
        {
            base.OnViewLoaded();
            // Gives the base class the same view so its shared validation logic works on these
            // fields.
            base.View = View;

            user = new UserDto();
            // The back command is replaced with a no-op on this screen.
            OnBackCommand = new Command(() =>
            {
            });

            // A failed format check here carries an empty message.
            View.PasswordValidation = (password) => new ControlValidation(Extensions.IsValidPassword(password), string.Empty);
            View.PasswordConfirmationValidation = (password) => new ControlValidation(View.Password == View.PasswordConfirmation, Strings.RegisterPasswordMatchError);
        }

        public override void Navigated(NavigationParameters navParams)
        {
            base.Navigated(navParams);
            if(navParams != null)
            {
                // Without a user in the parameters the screen pops itself and stops before
                // touching the view.
                this.user = navParams.GetValue<UserDto>(PARAM_USER);
                if (this.user == null)
                {
                    NavigationService.Pop();
                    return;
                }

                // Prefills from the received user, with null values shown as empty fields.
                View.Password = this.user.Password ?? string.Empty;
                View.PasswordConfirmation = this.user.PasswordConfirmation ?? string.Empty;

                OnFieldsChanged();
            }
        }
        #endregion

        #region Private Methods

        protected override async Task ContinueAsync()
        {
            await HudService.ShowProgressAsync();

            this.user.Password = View.Password;

            // Uses the out-of-session code type, unlike the in-session change screen.
            var response = await UserApiService.PasswordChangeWithCodeAsync(this.user, TwoFactorAuthCodeType.CodeChangePasswordOutSession, cancellationTokenSource);

            if (response.IsSuccess())
            {
                await HudService.HideProgressAsync();

                await NavigationService.PushAsync(nameof(AlertViewModel), new Dictionary<ushort, object>
                {
                    { AlertViewModel.PARAM_TITLE, Strings.ChangePasswordSuccessTitle },
                    { AlertViewModel.PARAM_MESSAGE, Strings.ChangePasswordSuccessMessage },
                    { AlertViewModel.PARAM_IMAGE_NAME, "alert_success" },
                    { AlertViewModel.PARAM_CONTINUE_TEXT, Strings.NewPasswordAlertTitleButton },
                    { AlertViewModel.PARAM_CONTINUE_FUNC, new Func<Task>(() =>
                        {
                            AnalyticsService.PasswordRecoverySuccessEvent();
                            // Only the email travels to the launcher, as
                            // LoginViewModel.PARAM_EMAIL.
                            return NavigationService.SetRootAsync(nameof(LauncherViewModel), new Dictionary<ushort, object>
                            {
                                { LoginViewModel.PARAM_EMAIL, user.Email }
                            });
                        })}
                });
            }
            else
            {
                // A retry reruns ContinueAsync with whatever password is in the view at that time.
                await HandleErrorAsync(response, async () => await ContinueAsync(), false);
            }

            await HudService.HideProgressAsync();
        }
        #endregion
    }
}
