/*
 * End-to-end UI tests that drive the Android app on the device host against the wallet server
 * fixture. The constructor restarts the server, begins a device session, signs in and opens More;
 * Dispose ends the session. The shared xUnit collection keeps these tests from running in parallel
 * with others on the same server. Views are tapped by id or by localized text from IStringsService
 * and awaited with ShownWithin as the limit. View state is read through Looper.MainLooper.Invoke,
 * so Android views are touched on the main thread. Changes confirmed by e-mail read the code the
 * fixture recorded for the address.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Binding.Intercom.Android;
using OBRIVIK.MOB.APP.WALLET.DROID.Activities;
using OBRIVIK.MOB.APP.WALLET.DROID.Controls;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.Tests.Server;
using Xunit;
using static OBRIVIK.MOB.APP.WALLET.Tests.Device.DeviceSession;
using static OBRIVIK.MOB.APP.WALLET.Tests.Server.WalletServerFixture;

namespace OBRIVIK.MOB.APP.WALLET.Tests.Device
{
    using DeviceHost;
    using Resource = OBRIVIK.MOB.APP.WALLET.DROID.Resource;

    /// <summary>
    /// The account jobs reached from Home → More on the device host, against the wallet server: the menus, the
    /// profile, the password and e-mail changes and the account cancellation (each confirmed with the e-mailed
    /// code), rating, help, legal pages, social networks and log out. Each test signs ana.torres in first.
    /// </summary>
    [Collection(WalletServerCollection.NAME)]
    public sealed class AccountJobTests : IDisposable
    {
        #region Fields

        /// <summary>
        /// The collection's shared server, kept so tests can read the codes it sent.
        /// </summary>
        readonly WalletServerFixture server;

        #endregion

        #region Properties

        /// <summary>
        /// Resolved on every use through ServiceLocator rather than stored.
        /// </summary>
        static IStringsService Strings => ServiceLocator.Get<IStringsService>();

        #endregion

        #region Constructors

        /// <summary>
        /// The server restarts before the session begins, and sign-in must reach Home before its
        /// More item can be tapped. Every test therefore starts on MoreActivity, as the last assert
        /// checks.
        /// </summary>
        public AccountJobTests(WalletServerFixture server)
        {
            this.server = server;
            server.Restart();
            Begin();
            SignInToHome();
            Device.Tap(Strings.HomeViewItemMore);
            Assert.IsType<MoreActivity>(Device.CurrentActivity);
        }

        /// <summary>
        /// Ends the device session after every test, whichever screen it stopped on.
        /// </summary>
        public void Dispose() => End();

        #endregion

        #region More and its menus, log out, profile, set a password

        [Fact]
        public void MoreListsTheSectionsAndMyAccountMenuThenLogsOutAfterAsking()
        {
            // Rate is the fourth row here; the rating test shows that it disappears once the
            // current version is rated.
            Assert.Equal(new[] { Strings.MoreViewMyAccountSection, Strings.MoreViewLegalSection, Strings.MoreViewHelpSection, Strings.MoreViewItemRate }, Rows("optionsListView"));
            Assert.StartsWith("Version ", TextOf("versionLabel"));
            // The label ends with the current year, so this check follows the device clock.
            Assert.Equal(Strings.Copyright + DateTime.Now.Year, TextOf("copyRightLabel"));
            // The child count is read on the main thread; three social network buttons are
            // expected.
            Assert.Equal(3, Looper.MainLooper.Invoke(() => ((LinearLayout)Device.Find("socialNetworksLy")).ChildCount));

            Device.Tap(Strings.MoreViewMyAccountSection);

            Assert.IsType<MenuActivity>(Device.CurrentActivity);
            Assert.Equal(Strings.MoreViewMyAccountSection, TextOf("toolbarTitleLabel"));
            Assert.Equal(new[] { Strings.MoreViewItemMyProfile, Strings.MyAccountChangeEmailMenuItem, Strings.MyAccountChangePassword, Strings.MyAccountCancelAccountMenuItem }, Rows("menuListView"));
            Device.Back();
            Assert.IsType<MoreActivity>(Device.CurrentActivity);

            // Cancel on the log-out question must leave More and the session in place; LogOut then
            // repeats the tap and accepts.
            Device.Tap("closeSessionButton");
            Assert.Equal(Strings.LogOutQuestion, TextOf("messageLabel"));
            Device.Tap("cancelButton");
            Assert.IsType<MoreActivity>(Device.CurrentActivity);
            LogOut();
            // Logging out both closes the session and clears the Intercom client's user.
            Assert.False(ServiceLocator.Get<ISessionService>().IsOpen());
            Assert.Null(Intercom.Client().User);
        }

        [Fact]
        public void ProfileSavesTheNewNameAndTheNextSignInShowsIt()
        {
            OpenAccountItem(Strings.MoreViewItemMyProfile);
            Assert.IsType<ProfileActivity>(Device.CurrentActivity);
            Assert.Equal(ANA_EMAIL, TextOf("emailEntry"));
            Assert.Equal("Ana", TextOf("firstNameEntry"));
            Assert.False(Device.Find("continueButton").Enabled);

            // Device.Type appends to what the field holds, so "bel" extends the existing first
            // name. An empty string leaves the last name unchanged. Continue is only checked as
            // enabled after the keyboard action.
            Device.Type("firstNameEntry", "bel");
            Device.Type("lastNameEntry", string.Empty);
            Device.PressKeyboardAction();
            Assert.True(Device.Find("continueButton").Enabled);
            Device.Tap("continueButton");

            // The success toast must appear and then go away before the session's saved name is
            // checked; afterwards continue is disabled again.
            Assert.True(Device.Wait(Strings.ProfileUpdateSuccess, ShownWithin));
            WaitGone(Strings.ProfileUpdateSuccess);
            Assert.Equal("Anabel", ServiceLocator.Get<ISessionService>().User.Name);
            Assert.False(Device.Find("continueButton").Enabled);
            // Two backs leave the profile and My account, returning to More, where LogOut finds
            // the close-session button.
            Device.Back();
            Device.Back();
            LogOut();
            SignIn(ANA_EMAIL, ANA_PASSWORD);
            AnswerFingerprintQuestion(false);
            Assert.IsType<HomeActivity>(Device.CurrentActivity);
            // The greeting after a fresh sign-in shows the changed first name, so the change
            // reached the server and was not only held in the session.
            Assert.Equal("Connected as Anabel Torres", TextOf("userConnectionTextView"));
        }

        /// <summary>
        /// leo.park signs in with Apple: no password and a plastic-less card, so My account offers only the profile
        /// and creating a password, which then signs him in with it.
        /// </summary>
        [Fact]
        public void AnAppleAccountCreatesAPasswordFromMyAccount()
        {
            // Signs out of the default account so the Apple-linked account can sign in.
            LogOut();
            Device.Tap("loginOptionsButton");
            Device.Tap("appleButton");
            var environment = ServiceLocator.Get<IEnvironmentService>();
            // Builds the redirect's data parameter: LEO_APPLE_IDENTIFIER is encrypted with AES-CBC
            // under the environment's marketplace key and IV, Base64-encoded and URL-escaped. The
            // link is then followed as the sign-in page's redirect would be.
            using var aes = Aes.Create();
            aes.Key = Convert.FromBase64String(environment.MarketPlaceKey);
            string data = Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(LEO_APPLE_IDENTIFIER), Convert.FromBase64String(environment.MarketPlaceIv)));
            Device.FollowLink(new Uri(environment.LoginAppleRedirectUrl, "/Account/AppleSuccessRedirect?data=" + Uri.EscapeDataString(data)).ToString());
            // The biometrics question appearing shows that the Apple sign-in reached the end of
            // its flow.
            Assert.True(Device.Wait(Strings.BiometricsAskForAndroid, ShownWithin));
            AnswerFingerprintQuestion(false);
            Device.Tap(Strings.HomeViewItemMore);
            Device.Tap(Strings.MoreViewMyAccountSection);
            // An account without a password gets a shorter My account menu: the profile and
            // setting a password only.
            Assert.Equal(new[] { Strings.MoreViewItemMyProfile, Strings.MyAccountSetPassword }, Rows("menuListView"));

            Device.Tap(Strings.MyAccountSetPassword);
            // "Leopark2025" has 11 characters, upper and lower case letters and digits, so it
            // passes every password rule.
            Device.Type("passwordEntry", "Leopark2025");
            Device.Type("passwordConfirmationEntry", "Leopark2025");
            Device.PressKeyboardAction();
            Device.Tap("acceptButton");
            // After the password is set, Login opens with the account's e-mail already filled in,
            // and the new password signs in.
            Assert.Equal("leo.park@mail.example", TextOf("usernameEntry"));
            Device.Type("passwordEntry", "Leopark2025");
            Device.Tap("loginButton");
            AnswerFingerprintQuestion(false);
            Assert.IsType<HomeActivity>(Device.CurrentActivity);
        }

        #endregion

        #region Changes confirmed with the e-mailed code

        [Fact]
        public void ChangePasswordWithTheEmailedCodeThenSignInWithTheNewOne()
        {
            OpenAccountItem(Strings.MyAccountChangePassword);
            Assert.IsType<ChangePasswordActivity>(Device.CurrentActivity);
            Device.Type("oldPasswordEntry", ANA_PASSWORD);
            Device.Type("passwordEntry", "Wallet2025");
            Device.Type("passwordConfirmationEntry", "Wallet2025");
            // Continue sends the change; the code that confirms it goes to the account's current
            // address.
            Device.Tap("continueButton");

            ConfirmEmailedCode(ANA_EMAIL);
            Assert.Equal(Strings.ChangePasswordSuccessMessage, TextOf("messageLabel"));
            Device.Tap("acceptButton");

            // A successful change ends on Login with the e-mail kept, and only the new password is
            // used from here on.
            Assert.IsType<LoginActivity>(Device.CurrentActivity);
            Assert.Equal(ANA_EMAIL, TextOf("usernameEntry"));
            Device.Type("passwordEntry", "Wallet2025");
            Device.Tap("loginButton");
            AnswerFingerprintQuestion(false);
            Assert.IsType<HomeActivity>(Device.CurrentActivity);
        }

        [Fact]
        public void ChangePasswordRefusesTheSamePasswordAndAWrongCurrentOne()
        {
            OpenAccountItem(Strings.MyAccountChangePassword);
            Device.Type("oldPasswordEntry", ANA_PASSWORD);
            // Reusing the current password as the new one keeps continue disabled and shows the
            // different-password message.
            Device.Type("passwordEntry", ANA_PASSWORD);
            Device.Type("passwordConfirmationEntry", ANA_PASSWORD);
            Assert.False(Device.Find("continueButton").Enabled);
            Assert.NotNull(Device.Find(Strings.ChangePasswordViewDifferentPassword));

            // Type appends, so the current-password field now holds ANA_PASSWORD followed by "9".
            // The refusal keeps the screen open and shows the incorrect-password message.
            Device.Type("oldPasswordEntry", "9");
            Device.Tap("continueButton");

            Assert.IsType<ChangePasswordActivity>(Device.CurrentActivity);
            Assert.NotNull(Device.Find(Strings.ChangePasswordViewIncorrectPassword));
        }

        [Fact]
        public void ChangeMainEmailWithTheCodeSentToTheNewAddressThenSignInWithIt()
        {
            const string NEW_EMAIL = "ana.new@mail.example";
            OpenAccountItem(Strings.MyAccountChangeEmailMenuItem);
            Assert.IsType<ChangeMainEmailActivity>(Device.CurrentActivity);
            Device.Type("emailEntry", NEW_EMAIL);
            Device.Type("emailConfirmationEntry", NEW_EMAIL);
            Device.Tap("continueButton");

            // The code is read for the new address, not for the old one.
            ConfirmEmailedCode(NEW_EMAIL);
            // The closing alert repeats the new address.
            Assert.Equal(NEW_EMAIL, TextOf("inputTextLabel"));
            Device.Tap("acceptButton");

            Assert.IsType<LoginActivity>(Device.CurrentActivity);
            Assert.Equal(NEW_EMAIL, TextOf("usernameEntry"));
            Device.Type("passwordEntry", ANA_PASSWORD);
            Device.Tap("loginButton");
            AnswerFingerprintQuestion(false);
            Assert.IsType<HomeActivity>(Device.CurrentActivity);
        }

        [Fact]
        public void ChangeMainEmailRefusesAnAddressOfAnotherAccount()
        {
            OpenAccountItem(Strings.MyAccountChangeEmailMenuItem);
            // This address already belongs to another seeded account, so it is refused and the
            // screen stays open with the field error.
            Device.Type("emailEntry", "leo.park@mail.example");
            Device.Type("emailConfirmationEntry", "leo.park@mail.example");
            Device.Tap("continueButton");

            Assert.IsType<ChangeMainEmailActivity>(Device.CurrentActivity);
            Assert.NotNull(Device.Find(Strings.ChangeMainEmailFieldError));
        }

        /// <summary>
        /// The alert's "keep my account" keeps the account and back on the reasons leaves both screens; then the account is
        /// cancelled with one reason ticked and the code.
        /// </summary>
        [Fact]
        public void CancelAccountWithAReasonAndTheCodeClosesIt()
        {
            // In this alert the OK button keeps the account and returns to the menu; the cancel
            // button is the one that proceeds to the reasons screen.
            OpenAccountItem(Strings.MyAccountCancelAccountMenuItem);
            Assert.Equal(Strings.CancelAccountAlertSubtitle, TextOf("messageLabel"));
            Device.Tap(Strings.CancelAccountAlertOkButton);
            Assert.IsType<MenuActivity>(Device.CurrentActivity);
            Device.Tap(Strings.MyAccountCancelAccountMenuItem);
            Device.Tap(Strings.CancelAccountAlertCancelButton);
            Assert.IsType<CancelAccountActivity>(Device.CurrentActivity);
            // Back from the reasons screen returns straight to the menu without showing the alert
            // again.
            Device.Back();
            Assert.IsType<MenuActivity>(Device.CurrentActivity);

            Device.Tap(Strings.MyAccountCancelAccountMenuItem);
            Device.Tap(Strings.CancelAccountAlertCancelButton);
            Device.Tap("I changed jobs");
            // The reason row is found by its text, and its check box is the single ObrivikCheckBox
            // under the same parent, so the row layout must keep them siblings.
            Assert.True(Looper.MainLooper.Invoke(() => ((ViewGroup)Device.Find("I changed jobs").Parent).Children.OfType<ObrivikCheckBox>().Single().Checked));
            Device.Tap("continueButton");

            ConfirmEmailedCode(ANA_EMAIL);
            Assert.Equal(Strings.CancelAccountDialogText, TextOf("messageLabel"));
            Assert.Equal(ANA_EMAIL, TextOf("inputTextLabel"));
            Device.Tap("acceptButton");

            // A cancelled account ends on the Launcher, and signing in again stays on Login with
            // the cancelled-account message.
            Assert.IsType<LauncherActivity>(Device.CurrentActivity);
            Device.Tap("loginButton");
            SignIn(ANA_EMAIL, ANA_PASSWORD);
            Assert.IsType<LoginActivity>(Device.CurrentActivity);
            Assert.Equal(Strings.ErrorCanceledAccount, TextOf("messageLabel"));
        }

        #endregion

        #region Rating, chat, legal pages, tutorial and social networks

        [Fact]
        public void FiveStarsAreSentThenTheStoreIsOfferedAndRatingLeavesTheMenu()
        {
            // Send starts disabled until a star is picked. Two stars show the low-rating message
            // and five stars the high one.
            Device.Tap(Strings.MoreViewItemRate);
            Assert.IsType<RateAppActivity>(Device.CurrentActivity);
            Assert.False(Device.Find("sendButton").Enabled);
            Device.Tap("star2ImageView");
            Assert.Equal(Strings.RateAppLowRatingMessage, TextOf("rateMessageLabel"));
            Device.Tap("star5ImageView");
            Assert.Equal(Strings.RateAppHighRatingMessage, TextOf("rateMessageLabel"));
            Device.Type("commentEntry", "Works well");
            Device.Tap("sendButton");

            // After sending, the app is back on More and offers the store. Continuing through the
            // external-site prompt opens the store outside the app, and ReturnToApp brings the app
            // to the front again.
            Assert.True(Device.Wait(Strings.RateAppStoreQuestion, ShownWithin));
            Assert.IsType<MoreActivity>(Device.CurrentActivity);
            Device.Tap(Strings.RateAppGoToStore);
            Device.Tap(Strings.OpenExternalSiteContinueButton);
            Assert.Contains("veltalix.mx.mobile.services", ActivityThread.OutsideAppInFront?.Data);
            ActivityThread.ReturnToApp();

            // The current version is now marked as rated, so More drops the rate row.
            Assert.True(ServiceLocator.Get<ISessionService>().CurrentVersionIsRated);
            Assert.DoesNotContain(Strings.MoreViewItemRate, Rows("optionsListView"));
        }

        [Fact]
        public void HelpLegalPagesAndSocialNetworks()
        {
            Device.Tap(Strings.MoreViewHelpSection);
            Device.Tap(Strings.MoreViewItemTutorial);
            Assert.IsType<TutorialActivity>(Device.CurrentActivity);
            Device.Back();
            Device.Tap(Strings.MoreViewItemHelpCenter);
            // The help center opens the Intercom messenger rather than a screen of the app.
            Assert.True(Intercom.Client().MessengerShown);
            Device.Back();
            Device.Back();

            Device.Tap(Strings.MoreViewLegalSection);
            Device.Tap(Strings.MoreViewItemNoticeOfPrivacy);
            // The privacy notice is the only WebView among all views of the top window; Single
            // fails if there is none or more than one.
            var browser = Looper.MainLooper.Invoke(() => Descendants(ActivityThread.TopWindow.DecorView).OfType<WebView>().Single());
            Assert.Equal(ServiceLocator.Get<IEnvironmentService>().NoticeOfPrivacy, Looper.MainLooper.Invoke(() => browser.Url));
            Device.Back();
            Device.Back();

            // Social network buttons are tapped by their id and go through the external-site
            // prompt before opening outside the app.
            Device.Tap("ic_social_video");
            Assert.True(Device.Wait(Strings.OpenExternalSiteContinueButton, ShownWithin));
            Device.Tap(Strings.OpenExternalSiteContinueButton);
            Assert.Equal("http://127.0.0.1:5080/social/video", ActivityThread.OutsideAppInFront?.Data);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// More → My account → the item.
        /// </summary>
        static void OpenAccountItem(string item)
        {
            Device.Tap(Strings.MoreViewMyAccountSection);
            Device.Tap(item);
        }

        /// <summary>
        /// The "code sent" alert, then the code screen with the code the server e-mailed to the address.
        /// </summary>
        void ConfirmEmailedCode(string email)
        {
            // The code-sent alert reuses the recovery-password string.
            Assert.True(Device.Wait(Strings.AlertSuccessRecoveryPassword, ShownWithin));
            Device.Tap("acceptButton");
            Assert.IsType<ConfirmSecureCodeActivity>(Device.CurrentActivity);
            // The fixture returns the last code it sent to that address, so this must run after
            // the server has sent it.
            Device.Type("codeEntry", server.LastCodeSentTo(email));
            Device.Tap("confirmButton");
            // Waits for the next alert's accept button; the callers read that alert and then tap
            // accept.
            Assert.True(Device.Wait("acceptButton", ShownWithin));
        }

        /// <summary>
        /// Log out from More and open Login from the Launcher.
        /// </summary>
        static void LogOut()
        {
            // Must be called from More; it leaves the app on Login, ready for SignIn.
            Device.Tap("closeSessionButton");
            Device.Tap("acceptButton");
            Assert.IsType<LauncherActivity>(Device.CurrentActivity);
            Device.Tap("loginButton");
        }

        /// <summary>
        /// Walks depth first, each view before its children, and includes hidden views; a view that
        /// is not a ViewGroup contributes only itself.
        /// </summary>
        static IEnumerable<View> Descendants(View view) =>
            new[] { view }.Concat((view as ViewGroup)?.Children.SelectMany(Descendants) ?? Enumerable.Empty<View>());

        /// <summary>
        /// Waits until the text (a toast's) is no longer shown.
        /// </summary>
        static void WaitGone(string text)
        {
            // Polls every 100 ms until ShownWithin has passed. The final assert fails the test if
            // the text is still shown.
            var deadline = DateTime.UtcNow + ShownWithin;
            while (Device.Find(text) != null && DateTime.UtcNow < deadline)
            {
                Thread.Sleep(100);
            }
            Assert.Null(Device.Find(text));
        }

        /// <summary>
        /// The title of each row of a menu list, in order.
        /// </summary>
        static string[] Rows(string listId) => Looper.MainLooper.Invoke(() =>
            ((ListView)Device.Find(listId)).Children
                .Select(row => row.FindViewById<TextView>(Resource.Id.titleLabel).Text)
                .ToArray());

        #endregion
    }
}
