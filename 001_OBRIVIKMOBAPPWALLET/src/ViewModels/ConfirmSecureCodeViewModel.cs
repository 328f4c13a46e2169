/*
 * Drives the secure-code confirmation screen. When pushed, Navigated reads the user, the code
 * type, the confirmation callback and an optional old email from the navigation parameters, sets
 * up the view, and pops if a required value is missing. Typing updates whether Confirm is enabled.
 * Confirm sends the code to the user API, and on success stores the code, password and identifier
 * on the user and hands it to the callback. Failures go through ShowError, which shows a lockout
 * alert with a timer, an inline invalid-code message, or the shared error handling. In register
 * mode a resend countdown gates the resend button, and the email stays masked except during a
 * short timed reveal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Models.Dtos;
using OBRIVIK.MOB.APP.WALLET.Models.Responses;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.ViewModels
{
    public class ConfirmSecureCodeViewModel : BaseViewModel
    {
        /// <summary>
        /// Navigation parameter key for the Func&lt;UserDto, Task&gt; that Navigated stores in
        /// confirmFunc; it runs after a successful confirmation.
        /// </summary>
        public static readonly ushort VALIDATE_CODE_FN = 0;
        public static readonly ushort RESEND_CODE_FN = 1;
        /// <summary>
        /// Key for the UserDto being confirmed, which is later passed to confirmFunc.
        /// </summary>
        public static readonly ushort USER_PARAM = 2;

        /// <summary>
        /// OnFieldsChanged enables Confirm only when the entered code has exactly this many
        /// characters.
        /// </summary>
        const ushort CODE_LENGTH = 6;
        /// <summary>
        /// How long ShowEmailAsync shows the unmasked email before masking it again.
        /// </summary>
        const ushort SECONDS_TO_SHOW_EMAIL = 3;

        /// <summary>
        /// Key for the TwoFactorAuthCodeType; a missing value falls back to Default, which makes
        /// Navigated pop the page.
        /// </summary>
        public static readonly ushort CODE_TYPE_PARAM = 5;
        /// <summary>
        /// Keys for the optional title and body text; when absent, the current title and the
        /// default body string are kept.
        /// </summary>
        public static readonly ushort TITLE_PARAM = 6;
        public static readonly ushort BODY_TEXT_PARAM = 7;

        /// <summary>
        /// Key for the previous email, which is sent with the code in the change-mail step and
        /// copied back into User.Email on success.
        /// </summary>
        public static readonly ushort VALIDATE_OLD_EMAIL = 8;

        Func<UserDto, Task> confirmFunc;
        string oldEmail;

        /// <summary>
        /// Cancels the resend countdown. It is replaced on each countdown start and cancelled on a
        /// successful confirmation or an invalid-code error, so the loop stops without re-enabling
        /// the button itself.
        /// </summary>
        CancellationTokenSource tokenSource;
        /// <summary>
        /// Source for the email-reveal timer; it is replaced on each tap of the reveal button.
        /// </summary>
        CancellationTokenSource showEmailCts;

        public IConfirmSecureCodeView View { get; set; }

        /// <summary>
        /// These command properties build a new Command on every read.
        /// </summary>
        public ICommand FieldsChangedCommand => new Command(OnFieldsChanged);

        public ICommand ResendCodeCommand => new Command(async () => await ResendCodeAsync());

        public ICommand ConfirmCommand => new Command(async () => await ConfirmCodeAsync());

        public ICommand ShowEmailCommand => new Command(async () => await ShowEmailAsync());

        public UserDto User { get; set; }

        public TwoFactorAuthCodeType CodeType { get; set; }

        /// <summary>
        /// Replaces the back command with one that does nothing, then runs OnFieldsChanged once so
        /// Confirm's enabled state matches the current code.
        /// </summary>
        public override void OnViewLoaded()
        {
            base.OnViewLoaded();

            OnBackCommand = new Command(() => { });
            OnFieldsChanged();
        }

        public override void Navigated(NavigationParameters navParams)
        {
            base.Navigated(navParams);

            // Parameters are read only on a push; returning to this page from a pushed alert
            // leaves the stored state untouched.
            if (navParams != null && navParams.IsPushed())
            {
                confirmFunc = navParams.GetValue<Func<UserDto, Task>>(VALIDATE_CODE_FN);
                User = navParams.GetValue<UserDto>(USER_PARAM);
                CodeType = (TwoFactorAuthCodeType)navParams.GetValue<Enum>(CODE_TYPE_PARAM, TwoFactorAuthCodeType.Default);
                oldEmail = navParams.GetValue<string>(VALIDATE_OLD_EMAIL);


                View.Title = navParams.GetValue<string>(TITLE_PARAM) ?? View.Title;
                View.BodyText = navParams.GetValue<string>(BODY_TEXT_PARAM) ?? Strings.ConfirmSecureCodeBody;

                View.EmailLabel = string.Empty;

                // Only the Register code type shows the masked email, the reveal button and the
                // resend countdown.
                View.IsRegister = CodeType == TwoFactorAuthCodeType.Register;
                View.IsShowEmailButtonVisible = View.IsRegister;

                if (View.IsRegister)
                {
                    View.EmailLabel = mask(User.Email);
                    View.SendNewCodeButton = Strings.SendNewCode;
                    // isFirstTime limits the automatic countdown to the first push. The countdown
                    // is started without awaiting, so Navigated returns while the loop keeps
                    // updating the view.
                    if (isFirstTime)
                    {
                        isFirstTime = false;
                        StartTimeCountdownAsync().GetAwaiter();
                    }
                }

                View.SendNewCodeLabel = string.Empty;
                // Without a callback, a non-default code type and a user the page cannot confirm
                // anything, so it is popped.
                if (confirmFunc == null || CodeType == TwoFactorAuthCodeType.Default || User == null)
                {
                    NavigationService.Pop();
                }
            }
        }

        /// <summary>
        /// Disables resend and counts down SEND_ANOTHER_CODE_DELAY_SECONDS plus one second,
        /// refreshing the button text every 100 ms. The loop exits once about two seconds remain or
        /// on cancellation. Only an uncancelled run re-enables the resend button.
        /// </summary>
        async Task StartTimeCountdownAsync()
        {
            View.CanRequestNewCode = false;
            View.SendNewCodeLabel = string.Empty;
            View.SendNewCodeButton = Strings.SendNewCode;

            tokenSource?.Cancel();
            tokenSource = new CancellationTokenSource();

            var exp = DateTime.Now.AddSeconds(AppConstants.SEND_ANOTHER_CODE_DELAY_SECONDS + 1);
            var time = exp.Subtract(DateTime.Now);

            View.SendNewCodeLabel = Strings.SendNewCodeCountdownDescription;
            View.SendNewCodeButton = GenerateCountdownButtonText(time);

            await Task.Delay(100);

            // Example: with 2.5 s left the loop continues; at 1.9 s it ends and the button returns
            // to the plain resend text.
            while (!tokenSource.Token.IsCancellationRequested && time.TotalSeconds > 2.0)
            {
                time = exp.Subtract(DateTime.Now);

                View.SendNewCodeLabel = Strings.SendNewCodeCountdownDescription;
                View.SendNewCodeButton = GenerateCountdownButtonText(time);

                await Task.Delay(100);
            }

            if (!tokenSource.Token.IsCancellationRequested)
            {
                View.SendNewCodeLabel = string.Empty;
                View.SendNewCodeButton = Strings.SendNewCode;
                View.CanRequestNewCode = true;
            }
        }

        /// <summary>
        /// Runs on every field change. It clears any message and success banner and enables Confirm
        /// only for a code of exactly CODE_LENGTH characters, so "12345" keeps it disabled and a
        /// null code counts as empty.
        /// </summary>
        void OnFieldsChanged()
        {
            View.ShowMessage(string.Empty);

            var code = View.CodeNumber ?? "";
            View.CanConfirm = code.Length == CODE_LENGTH;
            View.HideSendNewCodeSuccess();
        }

        /// <summary>
        /// Clears the success banner, logs the resend request and asks for a new code through
        /// RetrieveSecureCodeAsync. In register mode, the callback passed to that method clears the
        /// typed code and message, shows a success banner and restarts the countdown. Otherwise it
        /// pushes a success alert whose continue action pops that alert.
        /// </summary>
        public async Task ResendCodeAsync()
        {
            View.HideSendNewCodeSuccess();

            AnalyticsService.SendReSendCodeMFARequestEvent(CodeType);

            await RetrieveSecureCodeAsync(User, CodeType, async (dto) =>
            {
                if (View.IsRegister)
                {
                    View.CodeNumber = string.Empty;
                    View.ShowMessage(string.Empty);
                    View.ShowSendNewCodeSuccess(Strings.SendNewCodeMfaSuccessful);
                    StartTimeCountdownAsync().GetAwaiter();
                }
                else
                {
                    Func<Task> action = () => NavigationService.PopAsync();

                    await NavigationService.PushAsync(nameof(AlertViewModel), new Dictionary<ushort, object>
                    {
                        { AlertViewModel.PARAM_TITLE, Strings.AlertSuccessRecoveryPasswordTitle },
                        { AlertViewModel.PARAM_MESSAGE, Strings.AlertSuccessRecoveryPassword },
                        { AlertViewModel.PARAM_IMAGE_NAME, "alert_welcome" },
                        { AlertViewModel.PARAM_CONTINUE_TEXT, Strings.AlertDefaultContinueButtonText },
                        { AlertViewModel.PARAM_CONTINUE_FUNC, action }
                    });
                }
            });
        }

        /// <summary>
        /// Shows progress, then sends the typed code. The ChangeMainMailStepTwo type goes to
        /// ConfirmCodeChangeMailAsync, which hides the progress itself; every other type uses
        /// ConfirmSecureCodeAsync here.
        /// </summary>
        async Task ConfirmCodeAsync()
        {
            await HudService.ShowProgressAsync();

            if (CodeType == TwoFactorAuthCodeType.ChangeMainMailStepTwo)
            {
                await ConfirmCodeChangeMailAsync();
            }
            else
            {
                var code = View.CodeNumber ?? "";
                var resp = await UserApiService.ConfirmSecureCodeAsync(User, code, CodeType, cancellationTokenSource);

                AnalyticsService.ConfirmCodeMFAResultEvent(resp, CodeType);

                await HudService.HideProgressAsync();

                if (resp.IsSuccess())
                {
                    // On success, the code and the confirmed password are stored on User, and the
                    // password keeps its old value when no confirmation was set. The countdown is
                    // cancelled before the caller's callback runs.
                    User.CodePassword = code;
                    User.Password = User.PasswordConfirmation ?? User.Password;
                    User.Identifier = resp.Result?.User?.Identifier; ;

                    tokenSource?.Cancel();
                    await confirmFunc(User);
                }
                else
                {
                    await ShowError(resp);
                }
            }
        }

        /// <summary>
        /// Confirms the change-mail code together with oldEmail. Unlike the other path, Password
        /// takes PasswordConfirmation even when it is null, and User.Email is set to oldEmail
        /// before the callback receives the user.
        /// </summary>
        async Task ConfirmCodeChangeMailAsync()
        {
            var code = View.CodeNumber ?? "";
            var resp = await UserApiService.ConfirmEmailSecureCodeAsync(User, code, oldEmail, CodeType, cancellationTokenSource);

            AnalyticsService.ConfirmCodeMFAResultEvent(resp, CodeType);

            await HudService.HideProgressAsync();

            if (resp.IsSuccess())
            {
                User.CodePassword = code;
                User.Password = User.PasswordConfirmation;

                User.Identifier = resp.Result?.User?.Identifier; ;
                User.Email = oldEmail;

                tokenSource?.Cancel();
                await confirmFunc(User);
            }
            else
            {
                await ShowError(resp);
            }
        }

        /// <summary>
        /// Chooses how to report a failed confirmation from the numeric value of resp.Code. A code
        /// that does not parse leaves 0 and falls through to the shared handler, and a null
        /// response does nothing.
        /// </summary>
        async Task ShowError(ApiResponse<RetrieveCodePasswordResponse> resp)
        {
            if (resp == null)
            {
                return;
            }

            var _ = int.TryParse(resp.Code, out int code);
            var no = resp.Result?.RetrieveCodePassword;

            // The lockout alert needs the lock details, so a locked-time code without them is
            // handled like any other error.
            var hasAttemptError = code == (int)ErrorCodePassword.ErrorCodeLockedTime && no != null;

            if (hasAttemptError)
            {
                // The remaining lock is TimeLocked minutes minus the time elapsed since
                // FechaCodigoError. For example, TimeLocked 15 with 5 minutes passed gives the
                // TimeSpan string "00:10:00" for the alert.
                var passed = no.CurrentDate - no.FechaCodigoError;
                var timerToLift = TimeSpan.FromMinutes(no.TimeLocked) - passed;

                Func<Task> action = () => NavigationService.PopAsync();

                await NavigationService.PushAsync(nameof(AlertWithTimerViewModel), new Dictionary<ushort, object>
                {
                    { AlertWithTimerViewModel.PARAM_TITLE, Strings.BlockingDueExcessiveAttempt },
                    { AlertWithTimerViewModel.PARAM_MESSAGE, Strings.TryToAtTime },
                    { AlertWithTimerViewModel.PARAM_IMAGE_NAME, "alert_clock" },
                    { AlertWithTimerViewModel.PARAM_CONTINUE_TEXT, Strings.OpenExternalSiteBackButton },
                    { AlertWithTimerViewModel.PARAM_CONTINUE_FUNC, action },
                    { AlertWithTimerViewModel.PARAM_TIME , timerToLift.ToString()}
                });

                return;
            }
            
            // For an expired or invalid code, the message is shown inline, Confirm is blocked
            // until the code changes, the countdown stops, and the user can request a new code at
            // once.
            var hasInvalidCode = code == (int)ErrorCodePassword.ErrorCodeExpired || code == (int)ErrorCodePassword.ErrorCodeInvalid;
            if(hasInvalidCode)
            {
                //Show message invalid code
                View.ShowMessage(Strings.ErrorCodeChangePassword, isError: true);
                View.CanConfirm = false;

                tokenSource?.Cancel();
                View.SendNewCodeLabel = string.Empty;
                View.SendNewCodeButton = Strings.SendNewCode;
                View.CanRequestNewCode = true;

                return;
            }

            // Any other failure goes to the base handler with ConfirmCodeAsync as the retry, and
            // inSession is true while the session has not expired.
            await HandleErrorAsync(resp, async () => await ConfirmCodeAsync(), inSession: !SessionService.ExpiredSession);
        }

        /// <summary>
        /// Shows the full email for SECONDS_TO_SHOW_EMAIL seconds and hides the reveal button,
        /// polling every 100 ms. The loop ends once the remaining time goes negative; unless
        /// cancelled, the masked email and the button then come back.
        /// </summary>
        async Task ShowEmailAsync()
        {
            showEmailCts?.Cancel();
            showEmailCts = new CancellationTokenSource();

            var exp = DateTime.Now.AddSeconds(SECONDS_TO_SHOW_EMAIL);
            var time = exp.Subtract(DateTime.Now);

            View.EmailLabel = User.Email;
            View.IsShowEmailButtonVisible = false;

            await Task.Delay(100);

            while (!showEmailCts.Token.IsCancellationRequested && time.TotalSeconds >= 0)
            {
                time = exp.Subtract(DateTime.Now);

                await Task.Delay(100);
            }

            if (!showEmailCts.Token.IsCancellationRequested)
            {
                View.EmailLabel = mask(User.Email);
                View.IsShowEmailButtonVisible = true;
            }
        }

        static string mask(string email)
        {
            var mail = email.Split('@').First();
            var domain = email.Split('@')[1];

            return $"{mail.First()}*****@{domain.First()}*****";
        }

        /// <summary>
        /// Formats whole minutes and the seconds component as mm:ss inside the SendNewCodeCountdown
        /// text; 61.4 s gives "01:01" and 59.9 s gives "00:59".
        /// </summary>
        static string GenerateCountdownButtonText(TimeSpan timespan)
        {
            return string.Format(Strings.SendNewCodeCountdown,
                                 string.Format("{0:00}:{1:00}",
                                               (int)timespan.TotalMinutes,
                                               timespan.Seconds));
        }

        /// <summary>
        /// Set to false once the first register-mode push starts the countdown.
        /// </summary>
        bool isFirstTime = true;
    }
}
