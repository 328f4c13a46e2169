/*
 * Launcher screen view model that sends the user to login or sign-up and, when it is pushed with
 * parameters, forwards straight on to the login screen. The constructor binds the three commands.
 * Navigated runs the base handling first and then, only for a push, hands the parameters to
 * OnPushedAsync, which picks one forwarding case. The command handlers log an analytics event
 * before pushing their target screen.
 */
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Services;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace OBRIVIK.MOB.APP.WALLET.ViewModels
{
    public class LauncherViewModel : BaseViewModel
    {
        #region Constructors

        public LauncherViewModel()
        {
            GoToLoginCommand = new Command(OnGoToLoginCommandExecuted);
            GoToSignUpCommand = new Command(OnGoToSignUpCommandExecuted);
            ChangeEnvironmentCommand = new Command(async () => await ChangeEnvironmentAsync());
        }

        #endregion

        #region Properties

        public ICommand GoToLoginCommand { get; private set; }
        public ICommand GoToSignUpCommand { get; private set; }
        public ICommand ChangeEnvironmentCommand { get; private set; }

        #endregion

        #region Overrides

        public override void Navigated(NavigationParameters navParams)
        {
            base.Navigated(navParams);

            if (navParams.IsPushed())
            {
                // OnPushedAsync is started without being awaited, so Navigated returns before any
                // forwarding push has run.
                OnPushedAsync(navParams).GetAwaiter();
            }
        }

        #endregion

        #region Private Methods

        private static async Task OnPushedAsync(NavigationParameters navParams)
        {
            // Cases are tried in order: an email parameter wins even if an MFA user is also
            // present, and the method returns after that push.
            var email = navParams.GetValue<string>(LoginViewModel.PARAM_EMAIL);
            if (email != null)
            {
                await NavigationService.PushAsync(nameof(LoginViewModel), LoginViewModel.PARAM_EMAIL, email);
                return;
            }

            var userValues = navParams.GetValue<UserDto>(LoginViewModel.PARAM_MFA);
            if (userValues != null)
            {
                await NavigationService.PushAsync(nameof(LoginViewModel), LoginViewModel.PARAM_MFA, userValues);
            }
            else if (SessionService.IsOpen())
            {
                // With no email or MFA user but an open session, login is pushed under the
                // PARAM_FORCE_PUSH key with an empty string as its value; with no open session,
                // nothing is pushed.
                await NavigationService.PushAsync(nameof(LoginViewModel), PARAM_FORCE_PUSH, string.Empty);
            }
        }

        #endregion

        #region Public Methods

        public static async Task ChangeEnvironmentAsync()
        {
            await Task.FromResult(false);
        }

        public static void OnGoToLoginCommandExecuted()
        {
            AnalyticsService.GoToLoginFromLauncherEvent();
            NavigationService.Push(nameof(LoginViewModel));
        }

        public static void OnGoToSignUpCommandExecuted()
        {
            AnalyticsService.GoToRegisterFromLauncherEvent();
            NavigationService.Push(nameof(RegisterEmailSectionViewModel));
        }

        #endregion

        #region Public Attributes

        public static readonly ushort PARAM_FORCE_PUSH = 123;

        #endregion
    }
}
