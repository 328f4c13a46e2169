/*
 * Lets a signed-in user set a new main email by typing it twice. The view's validators and change
 * commands keep CanContinue up to date. Continue checks the address with the status lookup and
 * requests a two-factor code for it. After an intermediate alert, the secure-code screen opens;
 * its success callback ends the session and resets navigation to the launcher with the new email.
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
using System.Windows.Input;

namespace OBRIVIK.MOB.APP.WALLET.ViewModels
{
    public class ChangeMainEmailViewModel : BaseViewModel
    {
        #region public Properties

        public IChangeMainEmailView View { get; set; }
        public static readonly ushort SUCCESS_FUNC_PARAM = 0;
        public static readonly ushort CODE_TYPE_PARAM = 2;
        #endregion

        #region private properties
        private UserDto user;
        /// <summary>
        /// A failed status lookup whose Code equals this value is the only outcome that lets
        /// CheckEmailAvailabilityAsync go on to ConfirmAsync; any other failure goes to the generic
        /// error handler.
        /// </summary>
        private const string NOT_REGISTERED = "1";
        #endregion

        #region public Commands
        /// <summary>
        /// Expression-bodied, so each read of the property builds a new Command around the same
        /// method.
        /// </summary>
        public ICommand ContinueCommand => new Command(async () => await CheckEmailAvailabilityAsync());

        public ICommand StatusEntryChangedCommand => new Command(OnFieldsChanged);

        public ICommand TextEntryChangedCommand => new Command(OnFieldsChanged);
        #endregion

        #region Public Methods
        public override void OnViewLoaded()
        {
            base.OnViewLoaded();
            user = new UserDto();

            // Errors come back as ControlValidation pairs of a pass/fail flag and the message to
            // show.
            View.EmailValidation = (email) => new ControlValidation(Extensions.IsValidEmail(email), Strings.ErrorInvalidEmail);
            // Compares against View.Email at the moment of validation, so the check follows
            // whatever is currently in the first field.
            View.EmailConfirmationValidation = (emailConfirmation) => new ControlValidation(View.Email == emailConfirmation, Strings.ErrorEmailsDontMatch);
        }

        public override void Navigated(NavigationParameters navParams)
        {
            // Makes sure user exists before OnFieldsChanged writes to it, whichever of
            // OnViewLoaded or Navigated runs first.
            this.user = this.user ?? new UserDto();
            base.Navigated(navParams);
            OnFieldsChanged();
        }
        #endregion

        #region Private Methods
        private void OnFieldsChanged()
        {
            View.CanContinue = View.IsEmailOk && View.IsEmailConfirmationOk && View.EmailConfirmation == View.Email;
            user.Email = View.Email;
        }

        private async Task CheckEmailAvailabilityAsync()
        {
            await HudService.ShowProgressAsync();

            // The status lookup is used as an availability probe for the typed address.
            ApiResponse<UserDto> response = await UserApiService.GetStatusAsync(View.Email, cancellationTokenSource);

            // A successful lookup means the address already belongs to an account, so the field is
            // marked with an error and the flow stops.
            if (response.IsSuccess())
            {
                View.SetErrorEmail(Strings.ChangeMainEmailFieldError);
                await HudService.HideProgressAsync();
            }
            else
            {
                if (response?.Code == NOT_REGISTERED)
                {
                    await HudService.HideProgressAsync();
                    await ConfirmAsync();
                }
                else
                {
                    await HudService.HideProgressAsync();
                    // The retry callback re-runs the whole availability check, including its own
                    // progress display.
                    await HandleErrorAsync(response, async () => await CheckEmailAvailabilityAsync());
                }
            }
        }

        private async Task ConfirmAsync()
        {
            await HudService.ShowProgressAsync();
            // The code request pairs the session user's identifier with the new address, not the
            // current one.
            var newUser = new UserDto() { Identifier = SessionService.User.Identifier, Email = View.Email };
            ApiResponse<RetrieveCodePasswordDto> resp = await UserApiService.RetrieveSecureCodeAsync(newUser, TwoFactorAuthCodeType.ChangeMainMailStepTwo, cancellationTokenSource);
            await HudService.HideProgressAsync();
            if (resp.IsSuccess())
            {
                // The callback reads View.Email when the code screen invokes it, not from its
                // UserDto argument.
                Func<UserDto, Task> successValidation = (user) => ChangeEmail(View.Email);
                // Runs only when the user taps continue on the alert below; the current session
                // email is passed as VALIDATE_OLD_EMAIL alongside the new user.
                Func<Task> navigationFunction = () => NavigationService.PushAsync(nameof(ConfirmSecureCodeViewModel), new Dictionary<ushort, object>
                    {
                        { ConfirmSecureCodeViewModel.VALIDATE_CODE_FN, successValidation },
                        { ConfirmSecureCodeViewModel.CODE_TYPE_PARAM, TwoFactorAuthCodeType.ChangeMainMailStepTwo },
                        { ConfirmSecureCodeViewModel.USER_PARAM, newUser },
                        { ConfirmSecureCodeViewModel.VALIDATE_OLD_EMAIL, SessionService.User.Email },
                        { ConfirmSecureCodeViewModel.TITLE_PARAM, Strings.MyAccountChangeMainEmailMenuItem }
                    });
                // The user sees an alert first, and the secure-code screen opens only from its
                // continue function.
                await NavigationService.PushAsync(nameof(AlertViewModel), new Dictionary<ushort, object>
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
                await HandleErrorAsync(resp, async () => await ConfirmAsync());
            }
        }

        /// <summary>
        /// Static, so it relies only on the static services and its argument; it shows the success
        /// alert carrying the new address as PARAM_INPUT_TEXT.
        /// </summary>
        private static async Task ChangeEmail(string newEmail)
        {
            await NavigationService.PushAsync(nameof(AlertViewModel), new Dictionary<ushort, object>
                    {
                        { AlertViewModel.PARAM_TITLE, Strings.ChangeMainEmailSuccessTitle },
                        { AlertViewModel.PARAM_MESSAGE, Strings.ChangeMainEmailSuccessSubtitle },
                        { AlertViewModel.PARAM_IMAGE_NAME, "alert_success" },
                        { AlertViewModel.PARAM_CONTINUE_TEXT,  Strings.ChangeMainEmailSuccessButton },
                        { AlertViewModel.PARAM_INPUT_TEXT, newEmail },
                        { AlertViewModel.PARAM_CONTINUE_FUNC, new Func<Task>(() =>
                        {
                            AnalyticsService.ChangeEmailResultSuccessfulEvent();
                            // The session is closed before the root is replaced, so the launcher
                            // is reached with no active session and with the new email passed
                            // under LoginViewModel.PARAM_EMAIL.
                            SessionService.CloseSession();
                            return NavigationService.SetRootAsync(nameof(LauncherViewModel), LoginViewModel.PARAM_EMAIL, newEmail);

                        })}
                    });

        }
        #endregion
    }
}
