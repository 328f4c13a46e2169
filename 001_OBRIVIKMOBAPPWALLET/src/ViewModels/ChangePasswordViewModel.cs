/*
 * Changes the password of a signed-in user who enters the old password, a new one and its
 * confirmation. On continue, the session identity and old password are sent to request a
 * two-factor code. On success, an alert leads to the secure-code screen, whose callback submits
 * the change with ChangePassword. A finished change ends the session, logs out of Intercom and
 * resets navigation to the launcher. The user field is shared along the way: OnFieldsChanged and
 * ConfirmAsync write it, and the code screen receives it.
 */
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models.Dtos;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.Views;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using OBRIVIK.MOB.APP.WALLET.Models;

namespace OBRIVIK.MOB.APP.WALLET.ViewModels
{
    public class ChangePasswordViewModel : BaseViewModel
    {
        #region public Properties
        public IChangePasswordView View { get; set; }
        #endregion

        #region private Properties
        private UserDto user;
        #endregion

        #region public Commands
        /// <summary>
        /// Expression-bodied, so each read builds a new Command; both change commands funnel into
        /// OnFieldsChanged.
        /// </summary>
        public ICommand ContinueCommand => new Command(async () => await ConfirmAsync());

        public ICommand StatusEntryChangedCommand => new Command(OnFieldsChanged);

        public ICommand TextEntryChangedCommand => new Command(OnFieldsChanged);
        #endregion

        #region public Methods
        public override void OnViewLoaded()
        {
            base.OnViewLoaded();
            user = new UserDto();

            // The old password is only checked for format here; whether it is correct is decided
            // by the server in ConfirmAsync.
            View.OldPasswordValidation = (password) => new ControlValidation(Extensions.IsValidPassword(password), Strings.ChangePasswordViewIncorrectPassword);
            // The message is chosen by which part failed: a well-formed new password that still
            // fails must equal the old one, so it gets the different-password message, while a
            // badly formed one gets the format error.
            View.PasswordValidation = (password) => new ControlValidation(Extensions.IsValidPasswordOnlyLettersNumbers(password) && View.Password != View.OldPassword, 
                Extensions.IsValidPasswordOnlyLettersNumbers(password)? Strings.ChangePasswordViewDifferentPassword : Strings.ChangePasswordViewErrorPassword);
            // Compares the view's two fields directly rather than the validator's argument.
            View.PasswordConfirmationValidation = (password) => new ControlValidation(View.Password == View.PasswordConfirmation, Strings.ChangePasswordViewMatchError);
        }

        public override void Navigated(NavigationParameters navParams)
        {
            // Guarantees user is non-null before OnFieldsChanged writes to it, regardless of
            // lifecycle order.
            this.user = this.user ?? new UserDto();
            base.Navigated(navParams);
            OnFieldsChanged();
        }
        #endregion

        #region private Methods
        private async Task ConfirmAsync()
        {
            await HudService.ShowProgressAsync();
            // Session identity and the current password are copied into the shared user object
            // just before the request; the new password is put back after it, and the
            // confirmation is kept in it by OnFieldsChanged.
            this.user.Identifier = SessionService.User.Identifier;
            this.user.Email = SessionService.User.Email;
            this.user.Password = View.OldPassword;
            // The code type sent here must match the one later passed to the secure-code screen
            // and to PasswordChangeWithCodeAsync.
            ApiResponse<RetrieveCodePasswordDto> resp = await UserApiService.RetrieveSecureCodeAsync(this.user, TwoFactorAuthCodeType.CodeChangePasswordInSession, cancellationTokenSource);
            this.user.Password = View.Password;
            await HudService.HideProgressAsync();

            if (resp.IsSuccess())
            {
                // Forwards whatever UserDto the secure-code screen supplies to ChangePassword.
                Func<UserDto, Task> successValidation = (user) => ChangePassword(user);
                Func<Task> navigationFunction = () => NavigationService.PushAsync(nameof(ConfirmSecureCodeViewModel), new System.Collections.Generic.Dictionary<ushort, object>
                    {
                        { ConfirmSecureCodeViewModel.VALIDATE_CODE_FN, successValidation },
                        { ConfirmSecureCodeViewModel.CODE_TYPE_PARAM, TwoFactorAuthCodeType.CodeChangePasswordInSession },
                        { ConfirmSecureCodeViewModel.USER_PARAM, this.user }
                    });
                // The secure-code screen opens only from this alert's continue function.
                await NavigationService.PushAsync(nameof(AlertViewModel), new System.Collections.Generic.Dictionary<ushort, object>
                {
                    { AlertViewModel.PARAM_TITLE, Strings.AlertSuccessRecoveryPasswordTitle },
                    { AlertViewModel.PARAM_MESSAGE, Strings.AlertSuccessRecoveryPassword },
                    { AlertViewModel.PARAM_IMAGE_NAME, "alert_welcome" },
                    { AlertViewModel.PARAM_CONTINUE_TEXT, Strings.AlertDefaultContinueButtonText },
                    { AlertViewModel.PARAM_CONTINUE_FUNC, navigationFunction }
                });
            }
            else
            {
                // A null or non-numeric Code leaves code at 0 before the comparisons below.
                int.TryParse(resp?.Code, out int code);
                if (code == (int) ApiErrorCode.CodeOutOfAttempts)
                {
                    // The out-of-attempts code is shown on the old-password field as an
                    // incorrect-password error.
                    View.SetErrorPassword(Strings.ChangePasswordViewIncorrectPassword);
                }
                else if(code == (int)ApiErrorCode.IpBlocked30Minutes)
                {
                    await HudService.HideProgressAsync();
                    Func<Task> navigationFunction = () => NavigationService.PopAsync();
                    // The message is built by formatting the response's TimeLocked value into the
                    // lockout text; continuing just pops the alert.
                    await NavigationService.PushAsync(nameof(AlertViewModel), new System.Collections.Generic.Dictionary<ushort, object>
                    {
                        { AlertViewModel.PARAM_TITLE, Strings.BlockingByExcessCode },
                        { AlertViewModel.PARAM_MESSAGE, string.Format(Strings.TryTo24Hours, resp?.Result.TimeLocked) },
                        { AlertViewModel.PARAM_IMAGE_NAME, "alert_clock" },
                        { AlertViewModel.PARAM_CONTINUE_TEXT, Strings.OpenExternalSiteBackButton },
                        { AlertViewModel.PARAM_CONTINUE_FUNC, navigationFunction }
                    });
                }
                else if (code == (int)ApiErrorCode.ErrorBlockChange)
                {
                    // This error shows its own timed alert, built from the response, instead of
                    // the generic handler.
                    await resp?.ShowAlertWithTimmerAsync();
                }
                else
                {
                    // Any other code goes to the shared handler, whose retry repeats the whole
                    // request, including the old password copy.
                    await HandleErrorAsync(resp, async () => await ConfirmAsync());
                }
            }
        }
        
        private void OnFieldsChanged()
        {
            // Continue depends only on the three validator results; the new-versus-old and match
            // rules live in the validators set in OnViewLoaded.
            View.CanContinue = View.IsPasswordOk && View.IsPasswordConfirmationOk && View.OldPasswordOk;
            // Keeps the shared user in step with the fields, so what the code screen submits
            // reflects the latest entry.
            user.Password = View.Password;
            user.PasswordConfirmation = View.PasswordConfirmation;
        }

        private async Task ChangePassword(UserDto user)
        {

            await HudService.ShowProgressAsync();
            // Called from the secure-code screen with the user it passes back; the same code type
            // as the request is required.
            ApiResponse response = await UserApiService.PasswordChangeWithCodeAsync(user, TwoFactorAuthCodeType.CodeChangePasswordInSession, cancellationTokenSource);

            await HudService.HideProgressAsync();

            if (response.IsSuccess())
            {
                // Deferred until the success alert's continue is tapped; it logs analytics, clears
                // the session and the Intercom login, then returns to the launcher.
                Func<Task> navigationFunction = () =>
                {
                    AnalyticsService.ChangePasswordResultSuccessfulEvent();
                    SessionService.CloseSession();
                    IntercomService.Logout();
                    // The email comes from the user argument, which ConfirmAsync filled from the
                    // session.
                    return NavigationService.SetRootAsync(nameof(LauncherViewModel), LoginViewModel.PARAM_EMAIL, user.Email);
                };
                await NavigationService.PushAsync(nameof(AlertViewModel), new System.Collections.Generic.Dictionary<ushort, object>
                    {
                        { AlertViewModel.PARAM_TITLE, Strings.ChangePasswordSuccessTitle },
                        { AlertViewModel.PARAM_MESSAGE, Strings.ChangePasswordSuccessMessage },
                        { AlertViewModel.PARAM_IMAGE_NAME, "alert_success" },
                        { AlertViewModel.PARAM_CONTINUE_TEXT, Strings.NewPasswordAlertTitleButton },
                        { AlertViewModel.PARAM_CONTINUE_FUNC, navigationFunction }
                    });
            }
            else
            {
                // A retry resubmits the same user object.
                await HandleErrorAsync(response, async () => await ChangePassword(user));

            }
        }
        #endregion
    }
}
