using System;
using System.Threading.Tasks;

using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;

using Newtonsoft.Json;

using OBRIVIK.MOB.APP.WALLET.DROID.Controls;
using OBRIVIK.MOB.APP.WALLET.DROID.Fragments;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.ViewModels;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Activities
{
    /// <summary>
    /// Sign-in with e-mail and password. As a lock screen (IsLock) the e-mail is fixed and the
    /// screen cannot be left with back.
    /// </summary>
    [Activity(Theme = "@style/Obrivik.Mob.App.Wallet.Base", ScreenOrientation = ScreenOrientation.Portrait)]
    public class LoginActivity : BaseActivity<LoginViewModel>, ILoginView
    {
        #region Fields

        private ObrivikEntry usernameEntry;
        private ObrivikEntry passwordEntry;
        private ObrivikButton loginButton;
        private bool isLock;

        /// <summary>
        /// Completed when this screen is shown again after the Apple sign-in screen has closed.
        /// </summary>
        private TaskCompletionSource<bool> appleLoginClosed;
        #endregion

        #region Properties

        /// <summary>
        /// Pending while the Apple sign-in screen is open: that screen completes it with the token
        /// it received; this screen reads it once it is shown again, and no token means none.
        /// </summary>
        public static TaskCompletionSource<string> AppleLoginResult { get; private set; }

        public string Username
        {
            get => usernameEntry.Text;
            set => usernameEntry.Text = value;
        }

        public Func<string, ControlValidation> UsernameValidation
        {
            get => usernameEntry.Validation;
            set => usernameEntry.Validation = value;
        }

        /// <summary>
        /// Read from the text as it is typed, not from the entry's state, which stays Focused
        /// while the field has focus: Login is enabled as soon as both fields are valid.
        /// </summary>
        public bool IsUsernameOk => IsValid(usernameEntry);

        public string Password
        {
            get => passwordEntry.Text;
            set => passwordEntry.Text = value;
        }

        public Func<string, ControlValidation> PasswordValidation
        {
            get => passwordEntry.Validation;
            set => passwordEntry.Validation = value;
        }

        public bool IsPasswordOk => IsValid(passwordEntry);

        public bool CanLogin
        {
            get => loginButton.Enabled;
            set => loginButton.Enabled = value;
        }

        public Func<IHudService, Task<ApiResponse<UserDto>>> LoginWithFacebook => hudService => WalletApplication.FacebookHelper.LoginWithFacebookAsync(hudService, this);

        public Func<IHudService, Task<ApiResponse<UserDto>>> LoginWithApple => LoginWithAppleAsync;

        public bool IsLock
        {
            get => isLock;
            set
            {
                isLock = value;
                usernameEntry.Enabled = !isLock;
                closeButton.Visibility = isLock ? ViewStates.Gone : ViewStates.Visible;
            }
        }
        #endregion

        #region Methods

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The view is attached before the entries are wired, because their handlers run the
            // view model's commands.
            ViewModel.View = this;
            SetContentView(Resource.Layout.activity_login, StringsService.LoginViewTitle, Resource.Drawable.ic_back);

            usernameEntry = FindViewById<ObrivikEntry>(Resource.Id.usernameEntry);
            usernameEntry.SetupForEmail();
            usernameEntry.StateChanged += (s, e) => ViewModel.UsernamePasswordChangedCommand.Execute(null);
            usernameEntry.TextChanged += (s, e) => ViewModel.UsernamePasswordChangedCommand.Execute(null);
            usernameEntry.EditorAction += (s, e) => passwordEntry.RequestFocus();

            passwordEntry = FindViewById<ObrivikEntry>(Resource.Id.passwordEntry);
            passwordEntry.IsPassword = true;
            passwordEntry.StateChanged += (s, e) => ViewModel.UsernamePasswordChangedCommand.Execute(null);
            passwordEntry.TextChanged += (s, e) => ViewModel.UsernamePasswordChangedCommand.Execute(null);
            passwordEntry.EditorAction += (s, e) =>
            {
                HideKeyboard();
                // Signs in from the keyboard only when the button is enabled, matching a tap.
                if (CanLogin)
                {
                    ViewModel.LoginCommand.Execute(null);
                }
            };

            loginButton = FindViewById<ObrivikButton>(Resource.Id.loginButton);
            loginButton.OnClickCommand = ViewModel.LoginCommand;

            FindViewById<ObrivikButton>(Resource.Id.recoverPasswordButton).OnClickCommand = ViewModel.GoToRecoverPasswordCommand;
            FindViewById<ObrivikButton>(Resource.Id.loginOptionsButton).OnClickCommand = ViewModel.ShowLoginOptionsCommand;
            InitializeRightTextButton(StringsService.LoginViewHelpButtonText, ViewModel.GoToChatIntercom);
        }

        /// <summary>
        /// Coming back from the Facebook or Apple sign-in releases what waits for it.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            WalletApplication.FacebookHelper?.OnResumeAction?.TrySetResult(true);
            appleLoginClosed?.TrySetResult(true);
        }

        private static bool IsValid(ObrivikEntry entry)
        {
            return entry.IsTextValid;
        }

        public Task ShowErrorAttemps(string error)
        {
            passwordEntry.ShowError(error);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Shows the Facebook / Apple sheet and runs the command of the option chosen.
        /// </summary>
        public async Task ShowLoginOptions()
        {
            var tcs = new TaskCompletionSource<UserExecuteOperation>();
            new LoginOptionsBottomFragment { Tcs = tcs }.Show(SupportFragmentManager, nameof(LoginOptionsBottomFragment));

            var result = await tcs.Task.ConfigureAwait(true);
            if (result == UserExecuteOperation.ConnectWithFacebook)
            {
                ViewModel.GoToFacebookCommand.Execute(null);
            }
            else if (result == UserExecuteOperation.ConnectWithApple)
            {
                ViewModel.GoToAppleCommand.Execute(null);
            }
        }

        /// <summary>
        /// Opens the Apple sign-in screen and waits for its token: the user as JSON (Apple id and
        /// e-mail) or the Apple id alone; no token means the user went back.
        /// </summary>
        private async Task<ApiResponse<UserDto>> LoginWithAppleAsync(IHudService hudService)
        {
            await hudService.HideProgressAsync().ConfigureAwait(true);

            AppleLoginResult = new TaskCompletionSource<string>();
            appleLoginClosed = new TaskCompletionSource<bool>();
            await ServiceLocator.Get<INavigationService>().PushAsync(nameof(LoginAppleViewModel)).ConfigureAwait(true);
            // The sign-in goes on only once the Apple screen is closed and this one is current
            // again, so the progress and alerts that follow are shown over this screen.
            await appleLoginClosed.Task.ConfigureAwait(true);
            var token = AppleLoginResult.Task.IsCompleted ? AppleLoginResult.Task.Result : null;
            AppleLoginResult = null;
            appleLoginClosed = null;

            if (string.IsNullOrEmpty(token))
            {
                // As the Facebook sign-in does, a sign-in left without a result reports the
                // default error text, so the alert that follows is not empty.
                return new ApiResponse<UserDto>(ApiResponseType.Canceled, StringsService.AlertErrorDefault);
            }

            UserDto user;
            try
            {
                user = token.TrimStart().StartsWith("{", StringComparison.Ordinal)
                    ? JsonConvert.DeserializeObject<UserDto>(token)
                    : new UserDto { AppleIdentifier = token };
            }
            catch (JsonException)
            {
                user = null;
            }

            return !string.IsNullOrEmpty(user?.AppleIdentifier)
                ? new ApiResponse<UserDto>(user)
                : new ApiResponse<UserDto>(ApiResponseType.Error, StringsService.AlertErrorDefault);
        }
        #endregion
    }
}
