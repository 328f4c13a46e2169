using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Webkit;
using OBRIVIK.MOB.APP.WALLET.DROID.Activities;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.Tests.Server;
using Xunit;
using static OBRIVIK.MOB.APP.WALLET.Tests.Device.DeviceSession;
using static OBRIVIK.MOB.APP.WALLET.Tests.Server.WalletServerFixture;

namespace OBRIVIK.MOB.APP.WALLET.Tests.Device
{
    using DeviceHost;

    /// <summary>
    /// The dynamic CVV jobs on the device host, against the wallet server: turning the CVV on for a card (card
    /// data, the e-mailed code, the finished screen), seeing the CVV with its countdown, the enrolled stores, the
    /// CVV's expiry, and the errors on the way (bad or wrong card data, the lock, the server down). Ana's
    /// groceries card ending 0011 is not enrolled; her card ending 0029 is.
    /// </summary>
    [Collection(WalletServerCollection.NAME)]
    public sealed class CvvTests : IDisposable
    {
        #region Constants

        const string NOT_ENROLLED_CARD = "6001010000000011", ENROLLED_CARD = "6001020000000029";
        const string MONTH = "08", YEAR = "29", CVV = "123";

        /// <summary>A CVV lives 60 seconds on the server.</summary>
        static readonly TimeSpan CvvLifetime = TimeSpan.FromSeconds(70);

        #endregion

        #region Fields

        readonly WalletServerFixture server;

        #endregion

        #region Properties

        static IStringsService Strings => ServiceLocator.Get<IStringsService>();

        #endregion

        #region Constructors

        public CvvTests(WalletServerFixture server)
        {
            this.server = server;
            server.Restart();
            Begin();
        }

        public void Dispose() => End();

        #endregion

        #region Turning the dynamic CVV on

        [Fact]
        public void EnrollingWithTheEmailedCodeFinishesAndOpensTheCvv()
        {
            OpenCvvOption(NOT_ENROLLED_CARD);
            Assert.IsType<ActivateCvvActivity>(Device.CurrentActivity);
            Assert.Contains("a********s@mail.example", Looper.MainLooper.Invoke(() => ((WebView)Device.Find("webView")).Data));

            EnterCardData(NOT_ENROLLED_CARD, MONTH, YEAR, CVV);
            ConfirmEmailedCode();

            Assert.IsType<FinishedCvvActivity>(Device.CurrentActivity);
            Assert.Equal(Strings.AlertCvvEnrolledTitle, TextOf("subtitleLabel"));
            Assert.Equal(Strings.AlertCvvEnrolledDescription, TextOf("messageLabel"));

            // This card has a landing page, which takes the place of the store list.
            Device.Tap("enrolledStoresButton");
            Assert.StartsWith("http://127.0.0.1:5080/cards/groceries", BrowserUrl());
            Device.Back();

            Device.Tap("cvvButton");
            Assert.IsType<CvvActivity>(Device.CurrentActivity);
            Assert.Matches(@"^\d{3}$", TextOf("cvvLabel"));
            Device.Tap("doneButton");
            Assert.IsType<CardDetailActivity>(Device.CurrentActivity);
        }

        [Theory]
        [InlineData("6001010000000094", MONTH, YEAR)]
        [InlineData(NOT_ENROLLED_CARD, "01", "20")]
        [InlineData(NOT_ENROLLED_CARD, "13", YEAR)]
        public void CardDataThatCannotBeRightIsRefusedOnThePhone(string number, string month, string year)
        {
            OpenCvvOption(NOT_ENROLLED_CARD);

            EnterCardData(number, month, year, CVV);

            Assert.Equal(Strings.ActivateCvvIncorrectData, TextOf("messageLabel"));
            Device.Tap("acceptButton");
            Assert.IsType<ActivateCvvActivity>(Device.CurrentActivity);
            Assert.False(Device.Find("requestButton").Enabled);
        }

        /// <summary>
        /// Each try asks for a new e-mailed code (2209); a wrong expiry or CVV is refused (2212) and the third try
        /// locks the card's CVV (2211).
        /// </summary>
        [Theory]
        [InlineData("09", CVV)]
        [InlineData(MONTH, "999")]
        public void WrongCardDataIsRefusedAndTheThirdTryLocksTheCvv(string month, string cvv)
        {
            OpenCvvOption(NOT_ENROLLED_CARD);
            EnterCardData(NOT_ENROLLED_CARD, month, YEAR, cvv);
            ConfirmEmailedCode();
            Assert.Equal("The card details are not correct. You have 2 attempts left.", TextOf("messageLabel"));
            Device.Tap("acceptButton");

            Device.Tap("requestButton");
            ConfirmEmailedCode();
            Assert.Equal("The card details are not correct. You have 1 attempts left.", TextOf("messageLabel"));
            Device.Tap("acceptButton");

            Device.Tap("requestButton");
            ConfirmEmailedCode();
            Assert.IsType<AlertActivity>(Device.CurrentActivity);
            Assert.Equal("The dynamic CVV of this card is locked after too many attempts.", TextOf("messageLabel"));
            Device.Tap("acceptButton");
            Assert.IsType<ActivateCvvActivity>(Device.CurrentActivity);

            // The locked CVV is refused before any code is asked for.
            Device.Tap("requestButton");
            Assert.IsType<AlertActivity>(Device.CurrentActivity);
            Assert.Equal(Strings.AlertCvvLockTitle, Device.CurrentActivity.Title);
        }

        #endregion

        #region The CVV, its countdown and the enrolled stores

        [Fact]
        public void EnrolledCardShowsTheCvvWithItsCountdownAndTheStores()
        {
            OpenCvvOption(ENROLLED_CARD);

            Assert.IsType<CvvActivity>(Device.CurrentActivity);
            string cvv = TextOf("cvvLabel");
            Assert.Matches(@"^\d{3}$", cvv);
            Assert.Equal(string.Format(Strings.CvvCaducityFormat, 1), TextOf("cvvCaducityLabel"));
            Assert.Matches(@"^(01:00|00:5\d)$", TextOf("timeCountdownLabel"));
            Assert.Equal("830", TextOf("amountIntegerLabel"));

            Device.Tap("cvvLabel");
            Assert.Equal(cvv, Looper.MainLooper.Invoke(() => ((ClipboardManager)Device.CurrentActivity.GetSystemService(Context.ClipboardService)).PrimaryClip.GetItemAt(0).Text));
            Assert.Equal(Strings.CvvViewCopiedCvv, ActivityThread.Toasts.Last().Text);

            Device.Tap("storesButton");
            Assert.IsType<EnrolledStoresActivity>(Device.CurrentActivity);
            Assert.Equal(Strings.EnrolledStoresViewDescription, TextOf("descriptionLabel"));
            Assert.NotNull(Device.Find("Home Goods Express"));
            Device.Tap("Online Market");

            Assert.IsType<CvvActivity>(Device.CurrentActivity);
            Assert.Equal("http://127.0.0.1:5080/stores/online-market", BrowserUrl());
            Device.Back();
            Assert.Equal(cvv, TextOf("cvvLabel"));

            // Leaving a shown CVV asks for a review: the store shows its sheet over the card.
            Device.Back();
            Assert.IsType<CardDetailActivity>(Device.CurrentActivity);
            Assert.Contains("[ReviewSheet over the activity]", Device.Screen());
        }

        /// <summary>
        /// Waits out the CVV's minute: the screen then offers a new CVV, which Done asks for.
        /// </summary>
        [Fact]
        public void ExpiredCvvIsReplacedByANewOne()
        {
            OpenCvvOption(ENROLLED_CARD);
            Assert.Equal(Strings.CvvViewDoneButton, TextOf("doneButton"));

            Assert.True(Device.Wait(Strings.CvvViewExpiredCvvError, CvvLifetime));
            Assert.Null(Device.Find("cvvLabel"));
            Assert.Equal("00:00", TextOf("timeCountdownLabel"));
            Assert.Equal(Strings.CvvViewGenerateCvvButton, TextOf("doneButton"));

            Device.Tap("doneButton");
            Assert.IsType<CvvActivity>(Device.CurrentActivity);
            Assert.Matches(@"^\d{3}$", TextOf("cvvLabel"));
            Assert.Matches(@"^(01:00|00:5\d)$", TextOf("timeCountdownLabel"));
            Assert.Equal(Strings.CvvViewDoneButton, TextOf("doneButton"));
        }

        [Fact]
        public void CvvWithTheServerDownShowsTheNoNetworkError()
        {
            NavigateToCard(ENROLLED_CARD);
            server.Stop();

            Device.Tap(Strings.CvvButton);

            Assert.IsType<ErrorActivity>(Device.CurrentActivity);
            Assert.Equal(Strings.ErrorViewNoNetworkError, TextOf("errorMessageLabel"));
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Home, the card, its CVV option.
        /// </summary>
        static void OpenCvvOption(string cardNumber)
        {
            NavigateToCard(cardNumber);
            Device.Tap(Strings.CvvButton);
        }

        static void NavigateToCard(string cardNumber)
        {
            SignInToHome();
            Device.Tap($"**{cardNumber[^6..^4]} {cardNumber[^4..]}");
            Assert.IsType<CardDetailActivity>(Device.CurrentActivity);
        }

        /// <summary>
        /// Types the card data as the user does and sends it with the keyboard's action key.
        /// </summary>
        static void EnterCardData(string number, string month, string year, string cvv)
        {
            Device.Type("cardNumberEntry", number);
            Device.Type("monthEntry", month);
            Device.Type("yearEntry", year);
            Device.Type("cvvEntry", cvv);
            Device.PressKeyboardAction();
        }

        /// <summary>
        /// The code screen the first try leads to (2209): the code from the e-mail, then Confirm.
        /// </summary>
        void ConfirmEmailedCode()
        {
            Assert.IsType<ConfirmSecureCodeActivity>(Device.CurrentActivity);
            Device.Type("codeEntry", server.LastCodeSentTo(ANA_EMAIL));
            Device.Tap("confirmButton");
        }

        /// <summary>
        /// The page the in-app browser popup over the screen shows.
        /// </summary>
        static string BrowserUrl() => Looper.MainLooper.Invoke(() => Find<WebView>(ActivityThread.TopWindow.DecorView)?.Url);

        static T Find<T>(Android.Views.View view) where T : Android.Views.View =>
            view as T ?? (view as Android.Views.ViewGroup)?.Children.Select(Find<T>).FirstOrDefault(found => found != null);

        #endregion
    }
}
