/*
 * Handles a login response that demands account verification: if the result holds a user it
 * requests a secure code, otherwise it shows the error message. After a successful request, an
 * alert explains the step, and its continue action opens the code screen, which on success resets
 * the root to the launcher with the verified user. Failed requests split by code into lock alerts
 * or the shared error handler.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.ViewModels;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.Helpers.Session
{
    public class HandleRequireMfa : IHandleErrorSession
    {
        protected static INavigationService NavigationService => ServiceLocator.Get<INavigationService>();
        protected static IHudService HudService => ServiceLocator.Get<IHudService>();
        protected static IStringsService Strings => ServiceLocator.Get<IStringsService>();

        public async Task Handle(ApiResponse<UserDto> response, Action retryAction, ILoginView view)
        {
            // A null response or null Result skips the code request, and response?.ErrorMessage
            // then passes a null message rather than throwing.
            if (response != null && response.Result != null)
            {
                await RequestSecureCodeAsync(response.Result, retryAction);
            }
            else
            {
                await HudService.ShowAlertAsync(Strings.IncorrectLoginBlockTitle, response?.ErrorMessage);
            }
        }

        public async Task RequestSecureCodeAsync(UserDto user, Action retryAction)
        {
            await HudService.ShowProgressAsync();

            var apiService = ServiceLocator.Get<IUserApiService>();
            // A user without an Apple identifier gets VerificationAccount (6), one with it gets
            // VerificationAccountAppleId (7); the same value goes to the confirmation screen.
            var twoFactorAuthCodeType = user.AppleIdentifier == null
                    ? TwoFactorAuthCodeType.VerificationAccount
                    : TwoFactorAuthCodeType.VerificationAccountAppleId;

            var response = await apiService.RetrieveSecureCodeAsync(user, twoFactorAuthCodeType, new System.Threading.CancellationTokenSource());
            if (response.IsSuccess())
            {
                // Progress is hidden on both branches before any alert is pushed, so neither alert
                // opens under the spinner.
                await HudService.HideProgressAsync();

                Func<UserDto, Task> success_validation = async userDto =>
                {
                    await HudService.ShowSuccessAsync(Strings.RegisterViewSuccess);
                    await NavigationService.SetRootAsync(nameof(LauncherViewModel), LoginViewModel.PARAM_MFA, userDto);
                };

                // Pushing the confirmation screen is wrapped in a delegate, so it happens only
                // when the alert's continue action calls it.
                Func<Task> function = () => NavigationService.PushAsync(nameof(ConfirmSecureCodeViewModel), new Dictionary<ushort, object>
                {
                    {ConfirmSecureCodeViewModel.VALIDATE_CODE_FN, success_validation},
                    {ConfirmSecureCodeViewModel.CODE_TYPE_PARAM, twoFactorAuthCodeType},
                    {ConfirmSecureCodeViewModel.USER_PARAM, user},
                    {ConfirmSecureCodeViewModel.TITLE_PARAM, Strings.VerifyAccountTitle}
                });

                await NavigationService.PushAsync(nameof(AlertViewModel), new Dictionary<ushort, object>
                {
                    { AlertViewModel.PARAM_TITLE, Strings.VerifyAccountAlertTitle },
                    { AlertViewModel.PARAM_MESSAGE, Strings.VerifyAccountAlertDescription },
                    { AlertViewModel.PARAM_IMAGE_NAME, "alert_lock" },
                    { AlertViewModel.PARAM_CONTINUE_TEXT, Strings.AlertDefaultContinueButtonText },
                    { AlertViewModel.PARAM_CONTINUE_FUNC, function }
                });
            }
            else
            {
                await HudService.HideProgressAsync();

                // A null response or non-numeric Code gives 0, which matches neither lock code and
                // falls to the general handler.
                _ = int.TryParse(response?.Code, out var responseCode);
                if (responseCode == (int)ErrorCodePassword.ErrorCodeTiedGenerateDay)
                {
                    await response.ShowAlert24hLockedAsync();
                }
                else if (responseCode == (int)ErrorCodePassword.ErrorCodeLockedTime)
                {
                    await response.ShowAlertWithTimmerAsync();
                }
                else
                {
                    // The retry delegate calls this method again with the same user, so each retry
                    // requests a fresh code.
                    await response.HandleErrorAsync(async () => await RequestSecureCodeAsync(user, retryAction), false, HandleErrorSessionFactory.ErrorHandledDictionary);
                }
            }
        }
    }
}
