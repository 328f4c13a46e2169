/*
 * Drives the app on the device host through sign-in and session flows against the shared wallet
 * server, and checks the activity on top, any dialog and label texts. The constructor restarts the
 * server and then calls Begin, and Dispose calls End, so each test starts with a fresh server and
 * a fresh app session. Most tests follow the same path: OpenLogin, then SignIn, then
 * AnswerFingerprintQuestion, all from the static DeviceSession and WalletServerFixture imports,
 * and finally a check of Home. The helpers read Home's card list on the main looper and compare
 * the last four digits of each card with the seed the server loads.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Android.App;
using Android.OS;
using Android.Webkit;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using OBRIVIK.MOB.APP.WALLET.DROID.Activities;
using OBRIVIK.MOB.APP.WALLET.Server;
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
    /// The sign-in and session jobs on the device host, against the wallet server: e-mail and password, the
    /// returning user's fingerprint, the inactivity lock and the expired token, Apple and Facebook. Each test
    /// starts the app from the store with its data cleared and goes Launcher → Login as a user would.
    /// </summary>
    [Collection(WalletServerCollection.NAME)]
    public sealed class SignInTests : IDisposable
    {
        #region Constants

        /// <summary>
        /// Sign-in with this address reaches the offer to register rather than a password error;
        /// the server answers 404 for it in AccountTests.
        /// </summary>
        const string UNKNOWN_EMAIL = "nobody@mail.example";

        #endregion

        #region Fields

        /// <summary>
        /// One server is shared by the whole collection; tests stop and restart it to cut the
        /// network or to make the server forget the session.
        /// </summary>
        readonly WalletServerFixture server;

        #endregion

        #region Properties

        /// <summary>
        /// Resolved on every read, so expected texts are the app's own strings and stay in step
        /// with them.
        /// </summary>
        static IStringsService Strings => ServiceLocator.Get<IStringsService>();

        #endregion

        #region Constructors

        public SignInTests(WalletServerFixture server)
        {
            this.server = server;
            // Restart comes before Begin, so the app's first calls reach a server holding only its
            // seed and no state left by earlier tests.
            server.Restart();
            Begin();
        }

        /// <summary>
        /// Runs after every test, whether it passed or failed, and closes what Begin opened.
        /// </summary>
        public void Dispose() => End();

        #endregion

        #region E-mail and password

        [Fact]
        public void SeededUserSignsInAndSeesTheirCards()
        {
            OpenLogin();

            // The address is typed in two parts. The partial one must raise the invalid-email
            // error and keep the login button disabled; the second Type call completes it.
            Device.Type("usernameEntry", "ana.torres@");
            Device.Type("passwordEntry", ANA_PASSWORD);
            Assert.NotNull(Device.Find(Strings.ErrorInvalidEmail));
            Assert.False(Device.Find("loginButton").Enabled);

            Device.Type("usernameEntry", "mail.example");
            // The error is checked again only after focus moves to the password entry.
            Device.Tap("passwordEntry");
            Assert.Null(Device.Find(Strings.ErrorInvalidEmail));
            Device.Tap("loginButton");
            // Passing false declines the fingerprint offer, so the sign-in goes straight to Home.
            AnswerFingerprintQuestion(false);

            Assert.IsType<HomeActivity>(Device.CurrentActivity);
            // The range [^4..] keeps the last four digits of each number on screen. The shown
            // cards must match the seed's cards in the same order.
            Assert.Equal(SeededCardEndings(ANA_EMAIL), CardNumbersShown().Select(number => number[^4..]));
        }

        [Fact]
        public void WrongPasswordShowsTheAttemptsLeftAndTheThirdLocksWithATimer()
        {
            OpenLogin();
            // Each failure shows an alert with the attempts left. acceptButton returns to the
            // login form with the fields still filled, which is why loginButton is tapped again
            // without retyping.
            SignIn(ANA_EMAIL, "Wrong2024");

            Assert.Equal("Wrong e-mail or password. You have 2 attempts left.", TextOf("messageLabel"));
            Device.Tap("acceptButton");
            Device.Tap("loginButton");
            Assert.Equal("Wrong e-mail or password. You have 1 attempts left.", TextOf("messageLabel"));
            Device.Tap("acceptButton");
            Device.Tap("loginButton");

            // The third failure replaces the count alert with a timer screen.
            Assert.IsType<AlertWithTimerActivity>(Device.CurrentActivity);
            Assert.NotNull(Device.Find(Strings.IncorrectLoginBlockTitle));
            string first = TextOf("messageLabel");
            // The lock lasts about fifteen minutes, so the first reading is 00:15:xx or, if a
            // second has already passed, 00:14:59 or lower.
            Assert.Matches(@"00:1[45]:\d\d", first);
            // Sleeping just over a second lets the countdown tick at least once, so a changed
            // label shows that the timer is running.
            Thread.Sleep(1100);
            Assert.NotEqual(first, TextOf("messageLabel"));

            // Accepting the timer screen returns to Login, not Home.
            Device.Tap("acceptButton");
            Assert.IsType<LoginActivity>(Device.CurrentActivity);
        }

        [Fact]
        public void UnknownEmailOffersToRegister()
        {
            OpenLogin();
            SignIn(UNKNOWN_EMAIL, ANA_PASSWORD);

            // An unknown e-mail raises a dialog over Login rather than a new screen. The dialog's
            // accept button carries the Launcher's register text.
            Assert.NotNull(Device.CurrentDialog);
            Assert.NotNull(Device.Find(Strings.LoginViewLoginOptionsTitleQuestion));
            Assert.Equal(Strings.LauncherViewRegisterButtonText, TextOf("acceptButton"));

            // Cancel only closes the dialog and leaves the user on Login.
            Device.Tap("cancelButton");
            Assert.IsType<LoginActivity>(Device.CurrentActivity);
            Assert.Null(Device.CurrentDialog);
        }

        [Fact]
        public void SignInWithTheServerStoppedShowsTheNoNetworkScreenAndRetrySignsIn()
        {
            OpenLogin();
            // The server is stopped after Login is open, so the start-up succeeds and only the
            // sign-in call fails.
            server.Stop();
            SignIn(ANA_EMAIL, ANA_PASSWORD);

            Assert.IsType<ErrorActivity>(Device.CurrentActivity);
            Assert.Equal(Strings.ErrorViewNoNetworkError, TextOf("errorMessageLabel"));

            // Retry repeats the sign-in with the same details. Only the number of cards is
            // compared here, not their digits.
            server.Restart();
            Device.Tap("retryButton");
            AnswerFingerprintQuestion(false);

            Assert.IsType<HomeActivity>(Device.CurrentActivity);
            Assert.Equal(SeededCardEndings(ANA_EMAIL).Length, CardNumbersShown().Length);
        }

        #endregion

        #region The returning user's fingerprint

        [Fact]
        public void ReturningUserSignsInWithTheFingerprint()
        {
            // Back from Home closes the app, and Launch starts it again with the fingerprint
            // already chosen.
            SignInWithFingerprintChosen();
            Device.Back();
            Assert.False(Device.IsAppOpen);

            Device.Launch();

            Assert.IsType<LoginActivity>(Device.CurrentActivity);
            // Launcher is still on the activity stack beneath Login.
            Assert.Contains(ActivityThread.Activities, activity => activity is LauncherActivity);
            Assert.NotNull(Device.Find(Strings.BiometricsLoginDescriptionForAndroid));
            // Touch acts as a successful read on the fingerprint sensor.
            Device.Touch();
            Assert.IsType<HomeActivity>(Device.CurrentActivity);
            Assert.Equal(SeededCardEndings(ANA_EMAIL).Length, CardNumbersShown().Length);
        }

        [Fact]
        public void CancellingTheFingerprintPromptOffersToRetry()
        {
            SignInWithFingerprintChosen();
            Device.Back();
            Device.Launch();

            // Cancelling the fingerprint prompt shows an alert whose accept button reads Retry.
            // Tapping it brings the prompt back.
            Device.Tap(Strings.AlertDefaultCancelButtonText);
            Assert.Equal(Strings.AutomaticLoginWithBiometricsCanceledForAndroid, TextOf("messageLabel"));
            Assert.Equal(Strings.AlertDefaultRetryButtonText, TextOf("acceptButton"));

            Device.Tap("acceptButton");
            Assert.NotNull(Device.Find(Strings.BiometricsLoginDescriptionForAndroid));
            Device.Touch();
            Assert.IsType<HomeActivity>(Device.CurrentActivity);
        }

        #endregion

        #region Inactivity lock and expired token

        /// <summary>
        /// The countdown is not waited out: its deadline is moved to now, and the app's own countdown loop signs the
        /// user off and pushes the lock screen.
        /// </summary>
        [Fact]
        public void InactivityLocksTheSessionAndSigningInReturnsToTheSameScreen()
        {
            SignInToHome();
            var home = Device.CurrentActivity;

            // With the deadline set to now, the app's countdown loop expires the session on its
            // next pass. The test then waits up to ShownWithin for the lock screen.
            SetSessionExpiry(DateTime.Now);

            Assert.True(Device.Wait("passwordEntry", ShownWithin));
            Assert.IsType<LoginActivity>(Device.CurrentActivity);
            // Home stays second from the top, under the lock screen, which is why signing in again
            // shows that same instance.
            Assert.Same(home, ActivityThread.Activities[^2]);
            Assert.Equal(ANA_EMAIL, TextOf("usernameEntry"));
            // The e-mail is filled in and disabled, so only the same user can sign back in.
            Assert.False(Device.Find("usernameEntry").Enabled);
            // Back has no effect on the lock screen; Login is still on top.
            Device.Back();
            Assert.IsType<LoginActivity>(Device.CurrentActivity);

            Device.Type("passwordEntry", ANA_PASSWORD);
            Device.Tap("loginButton");

            // Assert.Same compares the activity object itself, not only its type, so it shows that
            // the lock screen closed back onto the old Home.
            Assert.Same(home, Device.CurrentActivity);
        }

        /// <summary>
        /// The server restarts and so forgets the open session: the next call made in session gets 551.
        /// </summary>
        [Fact]
        public void ExpiredTokenShowsTheAlertAndLogin()
        {
            SignInToHome();
            // After the restart the app still holds its token, but the server no longer knows it.
            server.Restart();

            // The view is touched on the main looper. The refresh is the next call made in
            // session.
            Looper.MainLooper.Invoke(() => ((SwipeRefreshLayout)Device.Find("pullToRefresh")).Pull());

            Assert.True(Device.Wait("Your session has ended. Sign in again.", ShownWithin));
            Device.Tap("acceptButton");
            Assert.IsType<LoginActivity>(Device.CurrentActivity);
            // Login opens with the e-mail kept, so only the password is typed.
            Assert.Equal(ANA_EMAIL, TextOf("usernameEntry"));

            Device.Type("passwordEntry", ANA_PASSWORD);
            Device.Tap("loginButton");
            Assert.IsType<HomeActivity>(Device.CurrentActivity);
        }

        #endregion

        #region Apple and Facebook

        /// <summary>
        /// The in-app browser is sent to Apple's page; that page ends by redirecting to the success address with the
        /// Apple id encrypted with the marketplace key, as Apple's page does here.
        /// </summary>
        [Fact]
        public void AppleSignInWithTheLinkedAppleIdOpensHome()
        {
            // The expected Apple address is built from the environment values, so the test follows
            // the build's configuration.
            var environment = ServiceLocator.Get<IEnvironmentService>();
            OpenLogin();
            Device.Tap("loginOptionsButton");
            Device.Tap("appleButton");

            Assert.IsType<LoginAppleActivity>(Device.CurrentActivity);
            var browser = (WebView)Device.Find("webView");
            // The arguments fill LoginAppleFormatBase in order: client id, redirect address,
            // response type, scope, response mode and an empty last value. The spaces are already
            // escaped as %20.
            string appleSignIn = string.Format(environment.LoginAppleFormatBase, environment.LoginAppleClientId,
                environment.LoginAppleRedirectUrl, "code%20id_token", "name%20email", "form_post", string.Empty);
            // The browser's address is read on the main looper, and it only has to begin with the
            // expected address.
            Assert.StartsWith(appleSignIn, Looper.MainLooper.Invoke(() => browser.Url));

            // The linked Apple identifier is encrypted and Base64-encoded, then escaped for the
            // query string, because Base64 can contain '+', '/' and '='.
            string data = Encrypt(LEO_APPLE_IDENTIFIER, environment.MarketPlaceKey, environment.MarketPlaceIv);
            // A relative address that starts with a slash replaces the redirect URL's whole path,
            // so only its scheme and host are kept.
            Device.FollowLink(new Uri(environment.LoginAppleRedirectUrl, "/Account/AppleSuccessRedirect?data=" + Uri.EscapeDataString(data)).ToString());
            // The fingerprint question appears only once the redirect has been handled, so the
            // test waits for it instead of looking for it at once.
            Assert.True(Device.Wait(Strings.BiometricsAskForAndroid, ShownWithin));
            AnswerFingerprintQuestion(false);

            Assert.IsType<HomeActivity>(Device.CurrentActivity);
            Assert.Equal("Connected as Leo Park", TextOf("userConnectionTextView"));
            Assert.Equal(SeededCardEndings("leo.park@mail.example").Length, CardNumbersShown().Length);
        }

        [Fact]
        public void FacebookShowsItsUnavailableAlert()
        {
            OpenLogin();
            Device.Tap("loginOptionsButton");
            Device.Tap("facebookButton");

            // Tapping Facebook only raises the unavailable alert; no browser opens.
            Assert.Equal(Strings.FacebookUnavailableAlert, TextOf("messageLabel"));
            Device.Tap("acceptButton");
            Assert.IsType<LoginActivity>(Device.CurrentActivity);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// The first sign-in offers the fingerprint; the user accepts and touches the sensor.
        /// </summary>
        static void SignInWithFingerprintChosen()
        {
            OpenLogin();
            SignIn(ANA_EMAIL, ANA_PASSWORD);
            AnswerFingerprintQuestion(true);
            Assert.NotNull(Device.Find(Strings.BiometricsLoginDescriptionForAndroid));
            Device.Touch();
            // Leaves the app on Home with the fingerprint chosen, ready for the next launch to
            // offer it.
            Assert.IsType<HomeActivity>(Device.CurrentActivity);
        }

        /// <summary>
        /// The card number of each item in Home's card list, in order.
        /// </summary>
        static string[] CardNumbersShown() => Looper.MainLooper.Invoke(() =>
            ((RecyclerView)Device.Find("cardListView")).Children
                .Select(item => item.FindViewById<TextView>(Resource.Id.cardNumberLabel).Text)
                .ToArray());

        /// <summary>
        /// Loads the seed the server uses and returns the last four digits of each of that user's
        /// cards, in seed order. Single throws if the e-mail is missing or appears twice.
        /// </summary>
        static string[] SeededCardEndings(string email) =>
            Seed.Load().Users.Single(user => user.Email == email).Cards.Select(number => number[^4..]).ToArray();

        /// <summary>
        /// AES-CBC with PKCS7, Base64: what Apple's redirect carries for the app's MarketPlaceKey/Iv.
        /// </summary>
        static string Encrypt(string text, string key, string iv)
        {
            // Setting Key also sets the key size to the decoded length. EncryptCbc takes the IV
            // for each call and uses PKCS7 padding by default, so IV, Mode and Padding are not set
            // on the object.
            using var aes = Aes.Create();
            aes.Key = Convert.FromBase64String(key);
            return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(text), Convert.FromBase64String(iv)));
        }

        #endregion
    }
}
