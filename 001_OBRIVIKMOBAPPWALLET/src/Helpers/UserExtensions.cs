/*
 * Runs account verification after registration: on a successful response a welcome alert becomes
 * the root screen. Its continue action sends an analytics event and replaces the root with the
 * secure-code confirmation screen. That screen gets a callback that takes a UserDto carrying the
 * entered code and sends the registration with it. On success the launcher becomes the root with
 * the email as a parameter, and on failure the shared error handling is given a retry of the same
 * call. The service properties resolve through ServiceLocator on each access.
 */
using System.Threading;
using System.Threading.Tasks;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Helpers.Session;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.ViewModels;

namespace OBRIVIK.MOB.APP.WALLET.Helpers
{
    public static class UserExtensions
    {
        private static IStringsService Strings => ServiceLocator.Get<IStringsService>();

        private static IHudService HudService => ServiceLocator.Get<IHudService>();

        private static INavigationService NavigationService => ServiceLocator.Get<INavigationService>();

        private static IUserApiService UserApiService => ServiceLocator.Get<IUserApiService>();

        public static void ConfirmUserAccountSecureCode(this ApiResponse response, UserDto user, CancellationTokenSource cancellationTokenSource)
        {
            // Only a successful response starts the flow.
            if (response.IsSuccess())
            {
                user.ConfirmUserAccountSecureCode(cancellationTokenSource);
            }
        }

        public static void ConfirmUserAccountSecureCode(this UserDto user, CancellationTokenSource cancellationTokenSource)
        {
            // A null user ends here without doing anything. The task from ValidationSecureCode is
            // not awaited, so this returns once the flow reaches its first pending await.
            if (user is null) return;
            ValidationSecureCode(
                async userDto =>
                {
                    // The code is read from the UserDto the confirmation screen passes back, while
                    // the registration details come from the original user.
                    await ActivationMfaAsync(user, userDto?.CodePassword, cancellationTokenSource);
                },
                user,
                TwoFactorAuthCodeType.Register,
                Strings.VerifyAccountTitle);
        }

        private static async Task ValidationSecureCode(
            System.Func<UserDto, Task> successFunction,
            UserDto user,
            TwoFactorAuthCodeType twoFactorAuthCodeType,
            string title)
        {
            // This is the delegate handed to the confirmation screen under VALIDATE_CODE_FN.
            var successRetry = new System.Func<UserDto, Task>(async userDto =>
            {
                await successFunction(userDto);
            });

            var continueFunc = new System.Func<Task>(async () =>
            {
                // Runs only when the welcome alert invokes its continue action. It records the
                // code request for this code type before the confirmation screen replaces the
                // root.
                ServiceLocator.Get<IAnalyticsService>()
                              .SendGetCodeMFARequestEvent(twoFactorAuthCodeType);

                await NavigationService.SetRootAsync("ConfirmSecureCodeViewModel",
                                                     new System.Collections.Generic.Dictionary<ushort, object>
                                                     {
                                                         {
                                                             ConfirmSecureCodeViewModel.VALIDATE_CODE_FN, successRetry
                                                         },
                                                         {
                                                             ConfirmSecureCodeViewModel.CODE_TYPE_PARAM,
                                                             twoFactorAuthCodeType
                                                         },
                                                         {
                                                             ConfirmSecureCodeViewModel.USER_PARAM, user
                                                         },
                                                         {
                                                             ConfirmSecureCodeViewModel.TITLE_PARAM, title
                                                         }
                                                     });
            });

            // The welcome alert comes first: its title is WelcomeTitle formatted with the user's
            // name, and continueFunc moves the user on to entering the code.
            await NavigationService.SetRootAsync("AlertViewModel",
                                                 new System.Collections.Generic.Dictionary<ushort, object>
                                                 {
                                                     {
                                                         AlertViewModel.PARAM_TITLE,
                                                         string.Format(Strings.WelcomeTitle, user.Name)
                                                     },
                                                     {
                                                         AlertViewModel.PARAM_MESSAGE,
                                                         Strings.RegisterPersonalSendEmailAlertText
                                                     },
                                                     {
                                                         AlertViewModel.PARAM_IMAGE_NAME, "alert_welcome"
                                                     },
                                                     {
                                                         AlertViewModel.PARAM_CONTINUE_TEXT,
                                                         Strings.WelcomeContinueButton
                                                     },
                                                     {
                                                         AlertViewModel.PARAM_CONTINUE_FUNC,
                                                         continueFunc
                                                     }
                                                 });
        }

        private static async Task ActivationMfaAsync(UserDto user, string codeMfa, CancellationTokenSource cancellationTokenSource)
        {
            // Progress stays on screen during the request, and the code is also stored on
            // user.CodePassword.
            await HudService.ShowProgressAsync();

            user.CodePassword = codeMfa;

            // The registration request goes out only here, with the code included alongside the
            // email, password, name and SurNameFather.
            var apiResponse = await UserApiService.RegisterAsync(user.Email,
                                                                 user.Password,
                                                                 user.Name,
                                                                 user.SurNameFather,
                                                                 codeMfa,
                                                                 cancellationTokenSource);

            if (apiResponse.IsSuccess())
            {
                await HudService.HideProgressAsync();

                await HudService.ShowSuccessAsync(Strings.RegisterViewSuccess);

                // The email is passed to the launcher under the LoginViewModel.PARAM_EMAIL key.
                await NavigationService.SetRootAsync("LauncherViewModel",
                                                     new System.Collections.Generic.Dictionary<ushort, object>
                                                     {
                                                         {
                                                             LoginViewModel.PARAM_EMAIL, user.Email
                                                         },
                                                     });
            }
            else
            {
                // The retry is an async lambda converted to System.Action, so when the handler
                // calls it a new ActivationMfaAsync starts with the same code without being
                // awaited. The false argument is the inSession flag.
                await HandleErrorAsync(apiResponse,
                                       async () => await ActivationMfaAsync(user, codeMfa, cancellationTokenSource), false);
            }

            // Runs on both paths, so after a success the progress is hidden a second time.
            await HudService.HideProgressAsync();
        }

        private static async Task HandleErrorAsync(ApiResponse apiResponse, System.Action retryAction, bool inSession)
        {
            // Hands the retry action and session flag to the response's own error handling,
            // together with the shared ErrorHandledDictionary.
            await apiResponse?.HandleErrorAsync(retryAction, inSession, HandleErrorSessionFactory.ErrorHandledDictionary);
        }
    }
}
