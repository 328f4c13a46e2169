// Test helper: the steps the device tests share (open Login from the Launcher, sign in, answer the fingerprint
// question, read a view's text) and the start and clean-up around a test that runs the app against the wallet server.
using System;
using System.Reflection;
using Android.OS;
using Android.Widget;
using OBRIVIK.MOB.APP.WALLET.DROID.Activities;
using OBRIVIK.MOB.APP.WALLET.Services;
using Xunit;
using static OBRIVIK.MOB.APP.WALLET.Tests.Server.WalletServerFixture;

namespace OBRIVIK.MOB.APP.WALLET.Tests.Device
{
    using DeviceHost;

    public static class DeviceSession
    {
        #region Constants

        public const string GOOGLE_PLAY = "com.android.vending";

        public static readonly TimeSpan ShownWithin = TimeSpan.FromSeconds(10);

        #endregion

        #region Properties

        static IStringsService Strings => ServiceLocator.Get<IStringsService>();

        #endregion

        #region Methods

        /// <summary>
        /// The app as installed from the store, with its data cleared.
        /// </summary>
        public static void Begin()
        {
            Device.SetInstallingStore(GOOGLE_PLAY);
            Device.ClearAppData();
        }

        /// <summary>
        /// Stops the inactivity countdown the app left running (clearing the data does not end it, as killing the
        /// process would), then hands the service locator back to the other server tests.
        /// </summary>
        public static void End()
        {
            SetSessionExpiry(null);
            Device.SetInstallingStore(null);
            Device.ClearAppData();
            TestPlatform.Init();
        }

        public static void OpenLogin()
        {
            Device.Launch();
            Assert.True(Device.Wait("loginButton", ShownWithin));
            Device.Tap("loginButton");
            Assert.IsType<LoginActivity>(Device.CurrentActivity);
        }

        public static void SignIn(string email, string password)
        {
            Device.Type("usernameEntry", email);
            Device.Type("passwordEntry", password);
            Device.Tap("loginButton");
        }

        public static void SignInToHome(string email = ANA_EMAIL, string password = ANA_PASSWORD)
        {
            OpenLogin();
            SignIn(email, password);
            AnswerFingerprintQuestion(false);
            Assert.IsType<HomeActivity>(Device.CurrentActivity);
        }

        /// <summary>
        /// The question a new user's first sign-in asks: use the fingerprint from now on?
        /// </summary>
        public static void AnswerFingerprintQuestion(bool useFingerprint)
        {
            Assert.Equal(Strings.BiometricsAskForAndroid, TextOf("messageLabel"));
            Device.Tap(useFingerprint ? "acceptButton" : "cancelButton");
        }

        /// <summary>
        /// The text a view shows: a text view's, or the Text of the app's own button or entry.
        /// </summary>
        public static string TextOf(string id) => Looper.MainLooper.Invoke(() =>
        {
            var view = Device.Find(id);
            return view?.GetType().GetProperty(nameof(TextView.Text), typeof(string))?.GetValue(view) as string;
        });

        /// <summary>
        /// Moves the deadline the session's countdown loop reads each second (null ends the loop without a lock).
        /// </summary>
        public static void SetSessionExpiry(DateTime? expiry)
        {
            var session = ServiceLocator.Get<ISessionService>();
            session.GetType().GetField("expTime", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(session, expiry);
        }

        #endregion
    }
}
