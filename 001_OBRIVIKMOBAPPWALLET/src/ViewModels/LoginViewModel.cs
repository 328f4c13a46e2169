/*
 * Drives the login screen: it takes credentials from the view or the session, calls the user login
 * API, and on success stores the user and token in the session service. It then either sets the
 * home page as root or pops back when the screen is acting as a lock. A fresh login first checks
 * the product-group endpoint. Arriving without an email or MFA parameter offers biometric login
 * when the session allows it. Arriving with an MFA user resumes login using that user's stored
 * credentials and code. Failed responses go to a handler picked by error code, with a retry action
 * that re-enters the same login path. The username, password, appleIdentifier and
 * facebookIdentifier fields are shared between these paths, so error handling and MFA resume see
 * whatever values were last written to them.
 */
using OBRIVIK.MOB.APP.WALLET.Enums;
using static OBRIVIK.MOB.APP.WALLET.Services.ServiceLocator;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Helpers.Session;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.ViewModels;
using OBRIVIK.MOB.APP.WALLET.Views;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using static OBRIVIK.MOB.APP.WALLET.Helpers.Extensions;
using static OBRIVIK.MOB.APP.WALLET.Helpers.ServicesExtensions;
using static OBRIVIK.MOB.APP.WALLET.Services.AnalyticsServiceExtensions;
using static OBRIVIK.MOB.APP.WALLET.Services.NavigationServiceExtensions;
using static OBRIVIK.MOB.APP.WALLET.ViewModels.PasswordRecoveryViewModel;

namespace OBRIVIK.MOB.APP.WALLET.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {
        /// <summary>
        /// Keys that Navigated looks up in NavigationParameters; PARAM_IS_LOCK is also sent back
        /// with PopAsync after a successful lock-screen login.
        /// </summary>
        public static readonly ushort PARAM_EMAIL = 0;
        public static readonly ushort PARAM_IS_LOCK = 1;
        public static readonly ushort PARAM_MFA = 2;

        /// <summary>
        /// GetProductListAsync lets a product-group response carrying this code continue as if it
        /// had succeeded.
        /// </summary>
        private const string CODE_APP_UPDATE_REQUIRED = "666";

        /// <summary>
        /// Set by CheckUserStatusAsync, LoginWithAppleAsync, Navigated and
        /// HandleNavigationWithMfaAsync, and read later by LoginAfterMfaValidationAsync and
        /// HandleErrorCodeAsync, so they must hold the current attempt's values before an error is
        /// handled.
        /// </summary>
        private string username;
        private string password;
        private string appleIdentifier;
        private string facebookIdentifier;

        public ILoginView View { get; set; }
        public ICommand GoToFacebookCommand { get; private set; }
        public ICommand GoToAppleCommand { get; private set; }
        public ICommand GoToRecoverPasswordCommand { get; private set; }
        public ICommand GoToChatIntercom { get; private set; }
        public ICommand LoginCommand { get; private set; }
        public ICommand UsernamePasswordChangedCommand { get; private set; }
        public ICommand ShowLoginOptionsCommand { get; private set; }

        /// <summary>
        /// Each async handler is wrapped in an async lambda, so executing a command starts the task
        /// without the caller waiting for it to finish.
        /// </summary>
        public LoginViewModel()
        {
            GoToFacebookCommand = new Command(async () => await LoginWithFacebookAsync());
            GoToAppleCommand = new Command(async () => await LoginWithAppleAsync());
            GoToRecoverPasswordCommand = new Command(async () => await OnGoToRecoverPasswordCommandExecuted());
            GoToChatIntercom = new Command(LoadChatIntercom);
            LoginCommand = new Command(async () => await CheckUserStatusAsync());
            UsernamePasswordChangedCommand = new Command(OnUsernamePasswordChangedCommandExecuted);
            ShowLoginOptionsCommand = new Command(async () => await ShowLoginOptionsAsync());
        }

        public override void OnViewLoaded()
        {
            base.OnViewLoaded();
            // While View.IsLock is set, back does nothing, so a lock screen is left only through a
            // successful login.
            OnBackCommand = new Command(async () =>
            {
                if (!View.IsLock)
                {
                    await NavigationService.PopAsync();
                }
            });
        }

        public override void Navigated(NavigationParameters navParams)
        {
            base.Navigated(navParams);

            // Validators are reassigned on every navigation; the view uses them to compute
            // IsUsernameOk and IsPasswordOk.
            View.UsernameValidation = (username) => new ControlValidation(username.IsValidEmail(), Strings.ErrorInvalidEmail);
            View.PasswordValidation = (password) => new ControlValidation(password.IsValidPassword(), Strings.ErrorInvalidPassword);

            // Only a pushed navigation applies parameters. An email pre-fills the form and stops
            // there, an MFA user is checked only when there is no email, and the biometric session
            // check runs only when neither is present. GetAwaiter() does not block, so those tasks
            // keep running after Navigated returns.
            if (navParams != null && navParams.IsPushed())
            {
                if (navParams.ContainsKey(PARAM_IS_LOCK))
                {
                    View.IsLock = true;
                }

                var email = navParams.GetValue<string>(PARAM_EMAIL);
                if (email != null)
                {
                    View.Username = email;
                    username = email;
                } else
                {
                    var mfa = navParams.GetValue<UserDto>(PARAM_MFA);
                    if (mfa != null )
                    {
                        HandleNavigationWithMfaAsync(mfa).GetAwaiter();
                    } else
                    {
                        CheckSessionAsync().GetAwaiter();
                    }
                }
            }

            // Recomputed here because setting Username above may change IsUsernameOk.
            View.CanLogin = View.IsUsernameOk && View.IsPasswordOk;
        }

        /// <summary>
        /// Copies the MFA user's credentials into the fields so that LoginAsync and any later
        /// HandleErrorCodeAsync use them. The biometric flag sends the code through LoginBiometrics
        /// instead of a credential login.
        /// </summary>
        private async Task HandleNavigationWithMfaAsync(UserDto user)
        {
            if (user == null)
            {
                return;
            }

            this.username = user.Email;
            this.password = user.Password;
            this.appleIdentifier = user.AppleIdentifier;
            this.facebookIdentifier = user.FacebookIdentifier;
            string codeMfa = user.CodePassword;


            if (user.IsLoginWithBiometrics)
            {
                await NavigateAfterBiometricsLogin(codeMfa);
                return;
            }

            await LoginAfterMfaValidationAsync(codeMfa);
            return;
        }

        public async Task LoginAfterMfaValidationAsync(string codeMfa)
        {
            await HudService.ShowProgressAsync();
            // Waits one second with progress shown, then logs in with the stored fields plus the
            // MFA code.
            await Task.Delay(1000);
            await LoginAsync(this.username, this.password, this.facebookIdentifier, this.appleIdentifier, codeMfa);
        }

        public async Task ShowLoginOptionsAsync()
        {
            await View.ShowLoginOptions();
        }

        /// <summary>
        /// Pre-fills the email from the session user, or an empty string when there is none.
        /// Navigation continues only when biometrics are enabled and authentication, including any
        /// retries the user accepts, ends in Success. Otherwise the user stays on the form.
        /// </summary>
        public async Task CheckSessionAsync()
        {
            View.Username = SessionService?.User?.Email ?? string.Empty;

            bool canUseBiometrics = Get<ISessionService>().UseBiometrics;
            if (canUseBiometrics)
            {
                // validamos la acción de biometrs ya sea Canceled o Locked, pues ya inicio sesion el usuario. 
                canUseBiometrics = await LoginWithBiometricsAsync() == BiometricResult.Success;
            }

            if (canUseBiometrics)
            {
                await HudService.ShowProgressAsync();
                await NavigateAfterBiometricsLogin(null);
            }
        }

        /// <summary>
        /// Re-reads the view on every run, so the retry action below uses whatever the user has
        /// typed by then.
        /// </summary>
        public async Task CheckUserStatusAsync()
        {
            username = View.Username;
            password = View.Password;
            await HudService.ShowProgressAsync();


            // A lock screen skips the product-group check and logs in directly.
            if (View.IsLock)
            {
                await LoginAsync(username, password, null, null);
                return;
            }

            // On false, GetProductListAsync has already shown the error and hidden progress.
            if (!await GetProductListAsync(async () => await CheckUserStatusAsync()))
            {
                return;
            }

            await LoginAsync(username, password, null, null);
        }

        public static async Task LoginWithFacebookAsync()
        {
            await HudService.ShowAlertAsync(Strings.FacebookUnavailableAlert);
        }

        /// <summary>
        /// Apple login passes a null password and Facebook identifier. The final HideProgressAsync
        /// runs on every path except the early return after a failed product check, which has
        /// already hidden progress.
        /// </summary>
        public async Task LoginWithAppleAsync()
        {
            await HudService.ShowProgressAsync();

            var response = await View.LoginWithApple(HudService);

            if (response.IsSuccess() && response.Result != null)
            {
                AnalyticsService.LoginWithAppleTapped();
                if (!await GetProductListAsync(async () => await LoginWithAppleAsync()))
                {
                    return;
                }

                appleIdentifier = response.Result.AppleIdentifier;
                username = response.Result.Email;

                await LoginAsync(username, null, null, appleIdentifier);
            }
            else
            {
                await HandleErrorCodeAsync(response, async () => await LoginWithAppleAsync());
            }

            await HudService.HideProgressAsync();
        }

        /// <summary>
        /// Returns true on success or when the code equals CODE_APP_UPDATE_REQUIRED. For example, a
        /// failed response with code "666" still returns true. Any other failure shows the error
        /// with retryAction, hides progress and returns false.
        /// </summary>
        public async Task<bool> GetProductListAsync(Action retryAction)
        {
            var productGroupsResponse = await ProductApiService.GetProductGroupListAsync(cancellationTokenSource);

            if (!productGroupsResponse.IsSuccess() && productGroupsResponse.Code != CODE_APP_UPDATE_REQUIRED)
            {
                await HandleErrorAsync(productGroupsResponse, retryAction, false);

                await HudService.HideProgressAsync();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same as the five-argument overload with no MFA code.
        /// </summary>
        public async Task LoginAsync(string username, string password, string facebookIdentifier, string appleIdentifier)
        {
            await LoginAsync(username, password, facebookIdentifier, appleIdentifier, null);
        }

        /// <summary>
        /// OnLoginSuccessAsync runs before navigation, so the session already holds the user and
        /// token when the next page loads. Intercom registration comes last and reads that session
        /// user.
        /// </summary>
        public async Task LoginAsync(string username, string password, string facebookIdentifier, string appleIdentifier, string pinMfa)
        {
            await HudService.ShowProgressAsync();
            var response = await UserApiService.LoginAsync(username, password, facebookIdentifier, appleIdentifier, pinMfa, cancellationTokenSource);
            if (response.IsSuccess() && response.Result != null)
            {
                // Analytics fire only for a password login with no Facebook or Apple identifier.
                if (IsClassicLogin(password, facebookIdentifier, appleIdentifier))
                {
                    AnalyticsService.ClassicLoginSuccessfulEvent();
                }

                await HudService.HideProgressAsync();

                await OnLoginSuccessAsync(response);

                if (View.IsLock)
                {
                    // The lock case returns PARAM_IS_LOCK to the previous page and restarts the
                    // session countdown instead of replacing the root.
                    await NavigationService.PopAsync(PARAM_IS_LOCK, string.Empty);
                    SessionService.StartCountdown();
                }
                else
                {
                    await NavigationService.SetRootAsync("HomeViewModel");
                }

                LoginIntercomIdentifiedUser();
            }
            else
            {
                // In the mock environment, the test user receiving the MFA-required code is
                // treated as logged in. The check reads the username field, not the parameter.
                if (Environment.Environment == EnvironmentType.Mock && this.username == MockUserApiService.TEST_USER && response.Code == HandleErrorSessionFactory.CODE_REQUIRE_MFA){
                    await OnLoginSuccessAsync(response);

                   await NavigationService.SetRootAsync("HomeViewModel");
                    return;
                }

                // The retry calls the four-argument overload, so a retried attempt is sent without
                // pinMfa.
                await HandleErrorCodeAsync(response, async () => await LoginAsync(username, password, facebookIdentifier, appleIdentifier));
            }
        }

        /// <summary>
        /// For example, password "x" with both identifiers null gives true, an Apple login with a
        /// null password gives false, and an empty password gives false even without identifiers.
        /// </summary>
        private static bool IsClassicLogin(string password, string facebookIdentifier, string appleIdentifier)
        {
            if (string.IsNullOrEmpty(password))
            {
                return false;
            }
            return facebookIdentifier == null && appleIdentifier == null;
        }

        /// <summary>
        /// When the returned identifier differs from the session user's, the old session is closed
        /// and the new token stored before the rating check. The biometric offer comes next, and
        /// the user is assigned only after that. When the identifiers match, including both being
        /// null, only the user and token are refreshed and the expired flag cleared, with no
        /// biometric prompt.
        /// </summary>
        private async Task OnLoginSuccessAsync(ApiResponse<UserDto> response)
        {
            if (response != null)
            {
                var loginResult = response.Result;
                if (loginResult?.Identifier != SessionService?.User?.Identifier)
                {
                    SessionService.CloseSession();
                    SessionService.TokenSession = response.TokenSession;

                    bool currentVersionIsRated = await CheckRatingAsync(loginResult?.Identifier);

                    await HudService.HideProgressAsync();

                    bool askBiometrics = Get<IBiometricsService>().HasBiometrics();
                    if (askBiometrics)
                    {
                        // The question appears only on devices where HasBiometrics is true;
                        // declining leaves UseBiometrics unchanged.
                        askBiometrics = await HudService.ShowQuestionAsync(Strings.AppName, Get<IBiometricsService>().GetAsk());
                    }

                    if (askBiometrics)
                    {
                        await FirstLoginWithBiometricsAsync();
                    }

                    SessionService.User = loginResult;
                    SessionService.CurrentVersionIsRated = currentVersionIsRated;

                    // VersionRated is written only when the rating check succeeded and reported
                    // true; otherwise the previous value stays.
                    if (SessionService.CurrentVersionIsRated)
                    {
                        SessionService.VersionRated = GeneralService.AppVersion;
                    }
                }
                else
                {
                    SessionService.User = loginResult;
                    SessionService.TokenSession = response.TokenSession;
                    SessionService.ExpiredSession = false;
                }
            }
        }

        /// <summary>
        /// A failed response counts as not rated.
        /// </summary>
        public async Task<bool> CheckRatingAsync(string userIdentifier)
        {
            var currentVersionIsRatedResponse = await Get<IRateAppApiService>().CurrentVersionIsRatedAsync(cancellationTokenSource, userIdentifier);
            return currentVersionIsRatedResponse.IsSuccess() && currentVersionIsRatedResponse.Result;
        }

        /// <summary>
        /// Uses the first-time canceled and locked texts rather than the automatic-login ones.
        /// UseBiometrics is turned on only on Success, and the analytics event is sent only for
        /// Face ID.
        /// </summary>
        public async Task<BiometricResult> FirstLoginWithBiometricsAsync()
        {
            var biometricsService = Get<IBiometricsService>();

            var result = await LoginWithBiometricsAsync(biometricsService.GetCanceledAsk(), biometricsService.GetLockedAsk());

            if (biometricsService.Type == BiometricType.FaceId)
            {
                AnalyticsService.LoginWithFaceIdPopUpFirstTimeEvent(result == BiometricResult.Success);
            }

            if (result == BiometricResult.Success)
            {
                SessionService.UseBiometrics = true;
            }

            return result;
        }

        public async Task<BiometricResult> LoginWithBiometricsAsync()
        {
            var biometricsService = Get<IBiometricsService>();
            return await LoginWithBiometricsAsync(biometricsService.GetAutomaticLoginCanceledQuestion(), biometricsService.GetAutomaticLoginLockedQuestion());
        }

        /// <summary>
        /// Recurses until authentication succeeds or the user declines a retry, and returns the
        /// last attempt's result. Canceled picks canceledQuestion; any other non-success result
        /// picks lockedQuestion.
        /// </summary>
        private async Task<BiometricResult> LoginWithBiometricsAsync(string canceledQuestion, string lockedQuestion)
        {
            var biometricsService = Get<IBiometricsService>();

            var result = await biometricsService.AuthenticateAsync(
                Strings.LoginViewTitle,
                biometricsService.GetLoginDescription(),
                Strings.AlertDefaultCancelButtonText
            );

            var question = result == BiometricResult.Canceled ? canceledQuestion : lockedQuestion;

            bool retry = result != BiometricResult.Success;
            if (retry)
            {
                retry = await HudService.ShowQuestionAsync(
                    Strings.AppName,
                    question,
                    Strings.AlertDefaultRetryButtonText,
                    Strings.AlertDefaultCancelButtonText
                    );
            }

            if (retry)
            {
                result = await LoginWithBiometricsAsync(canceledQuestion, lockedQuestion);
            }

            return result;
        }

        /// <summary>
        /// A null Name or SurNameFather leaves an empty part around the space. Registration is
        /// skipped without an email. Exceptions are only tracked, so a login that has already
        /// navigated is unaffected.
        /// </summary>
        private static void LoginIntercomIdentifiedUser()
        {
            try
            {
                UserDto user = ServiceLocator.Get<ISessionService>().User;
                string deviceIdentifier = ServiceLocator.Get<IGeneralService>().DeviceIdentifier;
                string fullName = user?.Name + " " + user?.SurNameFather;
                string email = user?.Email;

                if (!string.IsNullOrEmpty(email))
                {
                    IntercomService.RegisterIdentifiedUser(deviceIdentifier, fullName, email);
                }
            }
            catch (Exception ex)
            {
                ex.Track();
            }
        }

        /// <summary>
        /// Exceptions from analytics or the messenger are tracked, not rethrown from the command.
        /// </summary>
        private static void LoadChatIntercom()
        {
            try
            {
                AnalyticsService.IntercomLoginTapped();
                IntercomService.DisplayMessenger();
            }
            catch (Exception ex)
            {
                ex.Track();
            }
        }

        /// <summary>
        /// Authenticates with the user already held in the session plus the optional MFA code. On
        /// success it restarts the countdown. Unlike LoginAsync, a lock screen pops here without
        /// PARAM_IS_LOCK.
        /// </summary>
        private async Task NavigateAfterBiometricsLogin(string pinMfa) {
            await HudService.ShowProgressAsync();
            var response = await UserApiService.LoginBiometrics(SessionService.User, pinMfa, cancellationTokenSource);
            if (response.IsSuccess())
            {
                await HudService.HideProgressAsync();
                SessionService.User = response.Result;
                SessionService.TokenSession = response.TokenSession;
                SessionService.ExpiredSession = false;
                SessionService.StartCountdown();

                if (View.IsLock)
                {
                    await NavigationService.PopAsync();
                }
                else
                {
                    await NavigationService.SetRootAsync("HomeViewModel");
                }

                LoginIntercomIdentifiedUser();
            }
            else
            {
                if (response?.Result != null)
                {
                    // HandleNavigationWithMfaAsync checks this flag to choose the biometric path
                    // over LoginAfterMfaValidationAsync.
                    response.Result.IsLoginWithBiometrics = true;
                }

                await HandleErrorCodeAsync(response, async () => await NavigateAfterBiometricsLogin(pinMfa));
            }
        }


        /// <summary>
        /// Hides progress before any alert. The code-specific handler is used only when the
        /// response exists, has a non-empty code and the factory returns a handler. It first fills
        /// the response with user data taken from the fields, not from the failed call's arguments.
        /// Every other case falls back to the generic HandleErrorAsync.
        /// </summary>
        public async Task HandleErrorCodeAsync(ApiResponse<UserDto> response, Action retryAction)
        {
            await HudService.HideProgressAsync();

            var handleErrorSession = HandleErrorSessionFactory.Create(response?.Code);
            if (response != null && !string.IsNullOrEmpty(response?.Code) && (handleErrorSession != null))
            {
                response.LoadUserDataIfNecessary(username, facebookIdentifier, appleIdentifier, password);
                await handleErrorSession.Handle(response, retryAction, View);
            }
            else
            {
                await HandleErrorAsync(response, retryAction, false);
            }
        }

        /// <summary>
        /// Keeps the login button state in step with the view's validation results as either field
        /// changes.
        /// </summary>
        public void OnUsernamePasswordChangedCommandExecuted()
        {
            View.CanLogin = View.IsUsernameOk && View.IsPasswordOk;
        }

        /// <summary>
        /// Passes the current username so the recovery screen can start with the same email.
        /// </summary>
        public async Task OnGoToRecoverPasswordCommandExecuted()
        {
            await NavigationService.PushAsync(nameof(PasswordRecoveryViewModel), PasswordRecoveryViewModel.PARAM_EMAIL, View.Username);
        }
    }
}
