/*
 * Drives the wallet app on the device host against the test wallet server to check sign-up,
 * confirming an unconfirmed account, resetting a password and confirming the session e-mail. Each
 * test restarts the server and begins a device session. It taps and types into views by id or
 * visible text and checks the current activity, its title and view texts. One-time codes come from
 * the fixture's record of the last code e-mailed to an address, so a test can type the real code
 * or pick one that is sure to be wrong. Device.Type appends to a field's text, which several steps
 * use to complete or change a value.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.OS;
using OBRIVIK.MOB.APP.WALLET.DROID.Activities;
using OBRIVIK.MOB.APP.WALLET.DROID.Controls;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.Tests.Server;
using OBRIVIK.MOB.APP.WALLET.ViewModels;
using Xunit;
using static OBRIVIK.MOB.APP.WALLET.Tests.Device.DeviceSession;
using static OBRIVIK.MOB.APP.WALLET.Tests.Server.WalletServerFixture;

namespace OBRIVIK.MOB.APP.WALLET.Tests.Device
{
    using DeviceHost;

    /// <summary>
    /// Registration, confirming an unconfirmed account and recovering a forgotten password on the device host,
    /// against the wallet server. The one-time codes are read from the e-mails the server sends.
    /// </summary>
    [Collection(WalletServerCollection.NAME)]
    public sealed class RegistrationTests : IDisposable
    {
        #region Constants

        /// <summary>
        /// The new account's e-mail, which the server must not know before the sign-up test, and
        /// its password.
        /// </summary>
        const string NEW_EMAIL = "nora.quinn@mail.example", NEW_PASSWORD = "Fresh2024";
        /// <summary>
        /// Password of the fixture's account that is registered but not yet confirmed.
        /// </summary>
        const string MIA_PASSWORD = "Pending2024";

        #endregion

        #region Fields

        /// <summary>
        /// Kept for reading the codes the server e-mails during a test.
        /// </summary>
        readonly WalletServerFixture server;

        #endregion

        #region Properties

        static IStringsService Strings => ServiceLocator.Get<IStringsService>();

        #endregion

        #region Constructors

        public RegistrationTests(WalletServerFixture server)
        {
            this.server = server;
            // The server is restarted before the session begins, so each test starts from the
            // seeded accounts and no earlier codes.
            server.Restart();
            Begin();
        }

        public void Dispose() => End();

        #endregion

        #region Register a new account

        [Fact]
        public void NewUserRegistersConfirmsTheCodeAndSignsIn()
        {
            Device.Launch();
            Assert.True(Device.Wait("registerButton", ShownWithin));
            Device.Tap("registerButton");

            Assert.IsType<RegisterEmailSectionActivity>(Device.CurrentActivity);
            Device.Type("emailEntry", "nora.quinn@");
            // An e-mail without a domain keeps continue disabled; typing the rest appends to it.
            Assert.False(Device.Find("continueButton").Enabled);
            Device.Type("emailEntry", "mail.example");
            Device.Tap("continueButton");

            Assert.IsType<RegisterPasswordSectionActivity>(Device.CurrentActivity);
            Device.Type("passwordEntry", NEW_PASSWORD);
            // The confirmation lacks the last digit, so the keyboard action keeps the user on this
            // step with the match error. Appending "4" then makes it equal to the password.
            Device.Type("passwordConfirmationEntry", "Fresh202");
            Device.PressKeyboardAction();
            Assert.IsType<RegisterPasswordSectionActivity>(Device.CurrentActivity);
            Assert.NotNull(Device.Find(Strings.RegisterPasswordMatchError));
            Device.Type("passwordConfirmationEntry", "4");
            Device.PressKeyboardAction();

            Assert.IsType<RegisterPersonalSectionActivity>(Device.CurrentActivity);
            Device.Type("firstNameEntry", "Nora");
            Device.Type("lastNameEntry", "Quinn");
            Device.Tap("noticeOfPrivacyCheckBox");
            Device.Tap("continueButton");

            Assert.IsType<AlertActivity>(Device.CurrentActivity);
            // The welcome alert's title carries the first name just entered.
            Assert.Equal(string.Format(Strings.WelcomeTitle, "Nora"), Device.CurrentActivity.Title);
            Device.Tap("acceptButton");

            Assert.IsType<ConfirmSecureCodeActivity>(Device.CurrentActivity);
            // The e-mail shows as a masked value, with only the first letter of the name and
            // domain visible.
            Assert.Equal("n*****@m*****", TextOf("emailLabel"));
            Assert.False(Device.Find("sendNewCodeButton").Enabled);
            // While the resend timer runs the button is disabled and shows the time left, between
            // 01:20 and 01:39.
            Assert.Matches(@"01:[23]\d", TextOf("sendNewCodeButton"));
            string code = server.LastCodeSentTo(NEW_EMAIL);

            // A wrong code is refused inline and a new one may be asked for at once.
            Device.Type("codeEntry", code == "000000" ? "111111" : "000000");
            Device.Tap("confirmButton");
            // A wrong code shows the error inline on the code screen.
            Assert.Equal(Strings.ErrorCodeChangePassword, TextOf("messageLabel"));
            // After a wrong code, resending is enabled at once even though the timer was running.
            Assert.True(Device.Find("sendNewCodeButton").Enabled);
            Device.Tap("sendNewCodeButton");
            Assert.Equal(Strings.SendNewCodeMfaSuccessful, TextOf("sendNewCodeSuccessLabel"));
            // Sending a new code clears the entry and e-mails a different code.
            Assert.Equal(string.Empty, TextOf("codeEntry"));
            Assert.NotEqual(code, server.LastCodeSentTo(NEW_EMAIL));

            Device.Type("codeEntry", server.LastCodeSentTo(NEW_EMAIL));
            Device.Tap("confirmButton");

            Assert.True(Device.Wait("passwordEntry", ShownWithin));
            Assert.IsType<LoginActivity>(Device.CurrentActivity);
            // After confirming, sign-in opens with the new e-mail filled in, so only the password
            // is typed.
            Assert.Equal(NEW_EMAIL, TextOf("usernameEntry"));
            Device.Type("passwordEntry", NEW_PASSWORD);
            Device.Tap("loginButton");
            // The fingerprint question after the first sign-in is declined so the flow reaches
            // home.
            AnswerFingerprintQuestion(false);
            Assert.IsType<HomeActivity>(Device.CurrentActivity);
        }

        [Fact]
        public void TakenEmailIsShownOnTheFieldAndBackFromThePasswordStepKeepsTheEmail()
        {
            Device.Launch();
            Assert.True(Device.Wait("registerButton", ShownWithin));
            Device.Tap("registerButton");

            Device.Type("emailEntry", ANA_EMAIL);
            Device.Tap("continueButton");
            Assert.IsType<RegisterEmailSectionActivity>(Device.CurrentActivity);
            // A taken e-mail keeps the user on the e-mail step with its error text shown.
            Assert.NotNull(Device.Find("This e-mail is already registered. Sign in or use another one."));

            // The appended "x" makes an address the server does not know, so the step proceeds.
            Device.Type("emailEntry", "x");
            Device.Tap("continueButton");
            Assert.IsType<RegisterPasswordSectionActivity>(Device.CurrentActivity);
            Device.Back();

            Assert.IsType<RegisterEmailSectionActivity>(Device.CurrentActivity);
            // Back from the password step keeps the edited e-mail.
            Assert.Equal(ANA_EMAIL + "x", TextOf("emailEntry"));
        }

        [Fact]
        public void UnknownEmailOnLoginLeadsToRegistration()
        {
            OpenLogin();
            SignIn("nobody@mail.example", NEW_PASSWORD);

            // Accepting the unknown-account alert opens registration with an empty e-mail field,
            // so continue stays disabled.
            Device.Tap("acceptButton");
            Assert.IsType<RegisterEmailSectionActivity>(Device.CurrentActivity);
            Assert.False(Device.Find("continueButton").Enabled);
        }

        #endregion

        #region Confirm an unconfirmed account

        [Fact]
        public void UnconfirmedAccountResendsTheCodeConfirmsAndSignsIn()
        {
            OpenLogin();
            SignIn(MIA_UNCONFIRMED_EMAIL, MIA_PASSWORD);

            // Signing in to an unconfirmed account shows the inactive-account error. Accepting it
            // leads to the welcome alert and the code screen.
            Assert.Equal(Strings.ErrorInactiveAccount, TextOf("messageLabel"));
            Device.Tap("acceptButton");

            Assert.IsType<AlertActivity>(Device.CurrentActivity);
            Assert.Equal(string.Format(Strings.WelcomeTitle, "Mia"), Device.CurrentActivity.Title);
            Device.Tap("acceptButton");
            Assert.IsType<ConfirmSecureCodeActivity>(Device.CurrentActivity);
            // Back does not leave the code screen.
            Device.Back();
            Assert.IsType<ConfirmSecureCodeActivity>(Device.CurrentActivity);

            // The code read here is the last one the server e-mailed to this account during the
            // flow.
            Device.Type("codeEntry", server.LastCodeSentTo(MIA_UNCONFIRMED_EMAIL));
            Device.Tap("confirmButton");

            Assert.True(Device.Wait("passwordEntry", ShownWithin));
            Assert.Equal(MIA_UNCONFIRMED_EMAIL, TextOf("usernameEntry"));
            Device.Type("passwordEntry", MIA_PASSWORD);
            Device.Tap("loginButton");
            AnswerFingerprintQuestion(false);
            Assert.IsType<HomeActivity>(Device.CurrentActivity);
        }

        #endregion

        #region Recover a forgotten password

        [Fact]
        public void ForgottenPasswordIsResetWithTheEmailedCode()
        {
            OpenLogin();
            // The e-mail typed on sign-in is carried into the recovery screen.
            Device.Type("usernameEntry", ANA_EMAIL);
            Device.Tap("recoverPasswordButton");

            Assert.IsType<PasswordRecoveryActivity>(Device.CurrentActivity);
            Assert.Equal(ANA_EMAIL, TextOf("usernameEntry"));
            Device.Tap("recoveryButton");
            Assert.IsType<AlertActivity>(Device.CurrentActivity);
            Device.Tap("acceptButton");

            // Outside registration a new code may be asked for at once; the alert leads back to the code.
            Assert.IsType<ConfirmSecureCodeActivity>(Device.CurrentActivity);
            // Outside registration the code screen shows no masked e-mail.
            Assert.Null(Device.Find("emailLabel"));
            string first = server.LastCodeSentTo(ANA_EMAIL);
            Device.Tap("sendNewCodeButton");
            Assert.IsType<AlertActivity>(Device.CurrentActivity);
            Device.Tap("acceptButton");
            Assert.IsType<ConfirmSecureCodeActivity>(Device.CurrentActivity);
            // The alert after resending leads back to the code screen, and a new code has been
            // sent.
            Assert.NotEqual(first, server.LastCodeSentTo(ANA_EMAIL));

            Device.Type("codeEntry", server.LastCodeSentTo(ANA_EMAIL));
            Device.Tap("confirmButton");

            Assert.IsType<ChangeUserPasswordActivity>(Device.CurrentActivity);
            // Back does not leave the new-password screen before the password is changed.
            Device.Back();
            Assert.IsType<ChangeUserPasswordActivity>(Device.CurrentActivity);
            Device.Type("passwordEntry", "Renewed2025");
            Device.Type("passwordConfirmationEntry", "Renewed2025");
            // The keyboard action submits the new password and shows the success alert.
            Device.PressKeyboardAction();
            Assert.Equal(Strings.ChangePasswordSuccessTitle, Device.CurrentActivity.Title);
            Device.Tap("acceptButton");

            Assert.True(Device.Wait("passwordEntry", ShownWithin));
            Assert.Equal(ANA_EMAIL, TextOf("usernameEntry"));
            Device.Type("passwordEntry", "Renewed2025");
            Device.Tap("loginButton");
            AnswerFingerprintQuestion(false);
            Assert.IsType<HomeActivity>(Device.CurrentActivity);
        }

        /// <summary>
        /// Two wrong codes are refused inline; the third locks the code with a timer, and asking for a new one while
        /// locked shows the timer again.
        /// </summary>
        [Fact]
        public void ThreeWrongCodesLockTheCodeWithATimer()
        {
            OpenLogin();
            Device.Type("usernameEntry", ANA_EMAIL);
            Device.Tap("recoverPasswordButton");
            Device.Tap("recoveryButton");
            Device.Tap("acceptButton");
            // The wrong code is whichever of "000000" and "111111" differs from the code actually
            // sent.
            string wrong = server.LastCodeSentTo(ANA_EMAIL) == "000000" ? "111111" : "000000";

            for (int attempt = 1; attempt <= 3; attempt++)
            {
                // The entry is cleared on the main thread before each attempt, because typing
                // appends and would otherwise build a twelve-digit value on the second try.
                Looper.MainLooper.Invoke(() => ((ObrivikEntry)Device.Find("codeEntry")).Text = string.Empty);
                Device.Type("codeEntry", wrong);
                Device.Tap("confirmButton");
                // Only the first two wrong codes show the inline error; the third shows the timer
                // alert.
                if (attempt < 3)
                {
                    Assert.Equal(Strings.ErrorCodeChangePassword, TextOf("messageLabel"));
                }
            }

            Assert.IsType<AlertWithTimerActivity>(Device.CurrentActivity);
            Assert.Equal(Strings.BlockingDueExcessiveAttempt, Device.CurrentActivity.Title);
            Device.Tap("acceptButton");
            Assert.IsType<ConfirmSecureCodeActivity>(Device.CurrentActivity);

            // While the code is locked, asking for a new one shows the timer alert again.
            Device.Tap("sendNewCodeButton");
            Assert.IsType<AlertWithTimerActivity>(Device.CurrentActivity);
        }

        #endregion

        #region A screen no path reaches yet

        /// <summary>
        /// Nothing in the app pushes ConfirmAccountEmail yet, so the test pushes it as a caller would: the session
        /// e-mail must be retyped, then the code of the caller's type is sent and confirmed, and the caller's
        /// function gets the user with the code.
        /// </summary>
        [Fact]
        public void ConfirmAccountEmailAsksForTheSessionEmailThenTheCode()
        {
            SignInToHome();
            // Set only when the screen calls the success function, so it stays null if
            // confirmation never completes.
            UserDto confirmed = null;
            // The screen is pushed on the main thread with a success function, a code type and a
            // title keyed by the view model's parameter keys. The function stores the user it
            // receives in confirmed.
            Looper.MainLooper.Invoke(() => ServiceLocator.Get<INavigationService>().PushAsync(nameof(ConfirmAccountEmailViewModel), new Dictionary<ushort, object>
            {
                { ConfirmAccountEmailViewModel.SUCCESS_FUNC_PARAM, new Func<UserDto, Task>(user => Task.FromResult(confirmed = user)) },
                { ConfirmAccountEmailViewModel.CODE_TYPE_PARAM, TwoFactorAuthCodeType.CodeCancelAccount },
                { ConfirmAccountEmailViewModel.TITLE_PARAM, Strings.CancelAccountConfirmTitle }
            }));
            Assert.True(Device.Wait("usernameEntry", ShownWithin));

            // The session e-mail minus its last letter keeps continue disabled; appending "e"
            // makes it match.
            Device.Type("usernameEntry", "ana.torres@mail.exampl");
            Assert.False(Device.Find("continueButton").Enabled);
            Device.Type("usernameEntry", "e");
            Device.Tap("continueButton");
            Device.Tap("acceptButton");

            Assert.IsType<ConfirmSecureCodeActivity>(Device.CurrentActivity);
            // The code screen takes its title from the parameter passed in.
            Assert.Equal(Strings.CancelAccountConfirmTitle, Device.CurrentActivity.Title);
            string code = server.LastCodeSentTo(ANA_EMAIL);
            Device.Type("codeEntry", code);
            Device.Tap("confirmButton");
            // The user given to the success function carries the confirmed code. The
            // null-conditional turns a missing call into a failed assert rather than an exception.
            Assert.Equal(code, confirmed?.CodePassword);
        }

        #endregion
    }
}
