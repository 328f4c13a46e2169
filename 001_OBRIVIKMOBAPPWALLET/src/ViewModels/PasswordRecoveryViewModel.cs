/*
 * Drives the start of a password reset outside a session. On push, the screen is prefilled with an
 * email from the navigation parameters and gets an email validator. The submit button is enabled
 * only while that validator passes. Submitting requests a secure code of type
 * CodeChangePasswordOutSession and shows a success alert. The alert's continue button opens the
 * code confirmation screen, and a confirmed code replaces the navigation root with the
 * change-password screen for the same user. Navigated must run on push before the commands are
 * used, because it installs the validator the view's IsUsernameOk state depends on.
 */
using System;
using System.Windows.Input;
using OBRIVIK.MOB.APP.WALLET.Controls;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.ViewModels
{
    public class PasswordRecoveryViewModel : BaseViewModel
    {
        /// <summary>
        /// Navigation parameter key under which the caller passes the email to prefill.
        /// </summary>
        public static readonly ushort PARAM_EMAIL = 0;

        public IRecoveryPasswordView View { get; set; }

        public ICommand RecoveryPasswordCommand
        {
            // A new Command is built on each read of the property, each wrapping the same async
            // submission.
            get { return new Command(async () => await RecoveryPasswordAsync()); }
        }

        public ICommand UsernameChangedCommand
        {
            get
            {
                return new Command(() =>
                {
                    // Re-reads the view's validation result on every text change so the button
                    // tracks the field.
                    View.CanRecoveryPassword = View.IsUsernameOk;
                });
            }
        }

        public override void Navigated(NavigationParameters navParams)
        {
            base.Navigated(navParams);

            // Setup runs only on push, so returning to this page from a pushed screen leaves the
            // field as the user left it.
            if (navParams != null && navParams.IsPushed())
            {
                View.UsernameValidation = new Func<string, ControlValidation>((username) => new ControlValidation(username.IsValidEmail(), Strings.ErrorInvalidEmail));

                // A missing parameter yields an empty string, which fails IsValidEmail, so the
                // button starts disabled.
                View.Username = navParams.GetValue<string>(PARAM_EMAIL, string.Empty);
                // Syncs the button with the prefilled value, since no text-change event has fired
                // yet.
                View.CanRecoveryPassword = View.IsUsernameOk;
            }
        }

        public async System.Threading.Tasks.Task RecoveryPasswordAsync()
        {
            // The callback receives the user for whom the code was requested, and that same user
            // is forwarded to every later screen.
            await RetrieveSecureCodeAsync(View.Username, TwoFactorAuthCodeType.CodeChangePasswordOutSession, async (user) =>
            {
                // Runs once the code is confirmed. It ignores its own argument and passes the
                // outer user, replacing the root rather than pushing.
                Func<UserDto, System.Threading.Tasks.Task> success_validation = async (userDto) =>
                {
                    await NavigationService.SetRootAsync(ViewNames.ChangeUserPasswordViewModel, ChangeUserPasswordViewModel.PARAM_USER, user);
                };

                // Deferred: the confirmation screen is opened only when the alert's continue
                // button is pressed.
                Func<System.Threading.Tasks.Task> continue_func = () => NavigationService.PushAsync(ViewNames.ConfirmSecureCodeViewModel,
                    new System.Collections.Generic.Dictionary<ushort, object>
                            {
                                { ConfirmSecureCodeViewModel.VALIDATE_CODE_FN, success_validation },
                                { ConfirmSecureCodeViewModel.CODE_TYPE_PARAM, TwoFactorAuthCodeType.CodeChangePasswordOutSession },
                                { ConfirmSecureCodeViewModel.USER_PARAM, user }
                            });

                // The success alert is shown first, and its continue button triggers
                // continue_func.
                await NavigationService.PushAsync(ViewNames.AlertViewModel,
                    new System.Collections.Generic.Dictionary<ushort, object>
                            {
                                { AlertViewModel.PARAM_TITLE, Strings.AlertSuccessRecoveryPasswordTitle },
                                { AlertViewModel.PARAM_MESSAGE, Strings.AlertSuccessRecoveryPassword },
                                { AlertViewModel.PARAM_IMAGE_NAME, "alert_welcome" },
                                { AlertViewModel.PARAM_CONTINUE_TEXT, Strings.AlertDefaultContinueButtonText },
                                { AlertViewModel.PARAM_CONTINUE_FUNC, continue_func }
                            });
            });
        }

    }
}
