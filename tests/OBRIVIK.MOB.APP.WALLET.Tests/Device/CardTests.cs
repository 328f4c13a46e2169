/*
 * End-to-end UI tests of the card screens on the device host against the wallet server fixture.
 * Each test starts from a restarted server and a new device session, which Dispose ends. Unlike
 * the account tests, the constructor does not sign in, so each test or helper does. Cards are
 * addressed by their masked list text, built by Masked from CardMaskForList, and Cell finds Home's
 * list item for a card by that text. Until polls conditions that change after server calls, then
 * waits a short settle delay.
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
using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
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
    /// The card jobs on the device host, against the wallet server: Home's cards and their detail, adding a card
    /// (by number, with expiry and CVV, with employee data, and its errors), locking, removing, reordering,
    /// cancelling and activating a card without plastic. Each test signs in from a cleared app as a user would.
    /// </summary>
    [Collection(WalletServerCollection.NAME)]
    public sealed class CardJobTests : IDisposable
    {
        #region Constants

        /// <summary>Ana's cards (stubs/WalletServer/seed.json): active, active, locked, fraud-locked, active fintech.</summary>
        const string GROCERIES = "6001010000000011", ONLINE = "6001020000000029", MEALS = "6002010000000037", GIFTS = "6005010000000045", FINTECH = "6004020000000060";
        /// <summary>
        /// The card and password of the Apple-linked account; the password is created during
        /// OpenActivationAsLeo.
        /// </summary>
        const string LEO_CARD = "6004010000000078", LEO_PASSWORD = "Leo2024ab";

        static IStringsService Strings => ServiceLocator.Get<IStringsService>();

        readonly WalletServerFixture server;

        /// <summary>
        /// The server restarts before the device session begins; signing in is left to each test.
        /// </summary>
        public CardJobTests(WalletServerFixture server)
        {
            this.server = server;
            server.Restart();
            Begin();
        }

        public void Dispose() => End();

        #endregion

        #region Home's cards and their detail

        [Fact]
        public void DetailShowsTheBalanceAndTransactionsOrTheLockOfTheCard()
        {
            SignInToHome();
            // A cell's status is read before any card is opened; the fraud-locked card shows it in
            // statusInLabel rather than statusLabel.
            Assert.Equal(Strings.CardStatusLockedByFraudPrevention, TextIn(Cell(GIFTS), Resource.Id.statusInLabel));
            OpenCard(GROCERIES);
            // The balance is split over five labels: symbol, integer part "1,520", separator,
            // decimals "75" and currency.
            Assert.Equal(new[] { "$", "1,520", ".", "75", "MXN" }, new[] { "amountSymbolLabel", "amountIntegerLabel", "amountIntegerSeparatorLabel", "amountDecimalLabel", "amountCurrencyLabel" }.Select(TextOf));
            Assert.Equal(Strings.CardStatusActive, TextOf("statusLabel"));
            // Only rows whose background layout is visible count as transactions. They are
            // compared in list order, and the last one is the credit.
            Assert.Equal(new[] { "Night Grocer (declined)", "Fresh Produce Hall", "Corner Market", "Monthly top-up" }, Transactions().Select(x => x.Description));
            Assert.StartsWith("+ $2,000.00", Transactions().Last().Amount);
            // Exactly one row of the list has a visible title label.
            Assert.Equal(1, Looper.MainLooper.Invoke(() => Rows().Count(row => row.FindViewById(Resource.Id.titleLabel).Visibility == ViewStates.Visible)));
            LeaveDetail();
            OpenCard(MEALS);
            Assert.Equal(Strings.CardLocked, TextOf("lockedLabel"));
            // A locked card's detail shows the locked label and no transaction list at all.
            Assert.Null(Device.Find("transactionListView"));
            LeaveDetail();
            OpenCard(GIFTS);
            Assert.Equal("Card locked for your protection", TextOf("lockedTitleLabel"));
            // The fraud-locked card offers no lock toggle; its call button opens the dialer
            // outside the app.
            Assert.Null(Device.Find("LockedToggleButton"));
            Device.Tap("callButton");
            Assert.Equal("tel:5550100100", ActivityThread.OutsideAppInFront?.Data);
        }

        #endregion

        #region Balance by SMS without a connection

        /// <summary>
        /// The server stops (and this machine has no internet for the probe): a refresh keeps the cached cards under
        /// the no-network banner, and a card's button opens the SMS app to the balance number with its number.
        /// </summary>
        [Fact]
        public void WithoutConnectionCardsOfferTheBalanceBySms()
        {
            SignInToHome();
            // The server stops only after Home has loaded the cards, and the refresh is started on
            // the main thread.
            server.Stop();
            Looper.MainLooper.Invoke(() => ((SwipeRefreshLayout)Device.Find("pullToRefresh")).Pull());
            Assert.True(Device.Wait(Strings.HomeViewCardsNoNetworkError, ShownWithin));
            // The cell's error button text may update after the banner appears, so it is polled
            // with Until.
            Assert.True(Until(() => TextIn(Cell(GROCERIES), Resource.Id.errorButtonText) == Strings.CardErrorNoInternetInstruction));
            ActivityThread.Tap(Cell(GROCERIES).FindViewById(Resource.Id.errorButton));
            Assert.True(Until(() => ActivityThread.OutsideAppInFront != null));
            Assert.Equal("smsto:5550100200", ActivityThread.OutsideAppInFront.Data);
            // The SMS body is the full card number.
            Assert.Equal(GROCERIES, ActivityThread.OutsideAppInFront.Extras.GetString("sms_body"));
        }

        #endregion

        #region Lock and unlock

        [Fact]
        public void CardLockedInItsDetailIsUnlockedFromHome()
        {
            SignInToHome();
            OpenCard(GROCERIES);
            // Locking from the detail asks for confirmation first; then the detail swaps the
            // transactions for the locked label.
            Device.Tap("LockedToggleButton");
            AcceptAlert(Strings.LockCardAlert);
            Assert.Equal(Strings.CardStatusLocked, TextOf("statusLabel"));
            Assert.Equal(Strings.CardLocked, TextOf("lockedLabel"));
            Assert.Null(Device.Find("transactionListView"));
            LeaveDetail();
            Assert.Equal(Strings.CardStatusLocked, TextIn(Cell(GROCERIES), Resource.Id.statusLabel));
            // Unlocking uses the toggle inside this card's cell, reached from the cell rather than
            // by id on the whole screen, then waits for the status to return to active.
            ActivityThread.Tap(Cell(GROCERIES).FindViewById(Resource.Id.LockedToggleButton));
            AcceptAlert(Strings.UnlokCardAlert);
            Assert.True(Until(() => TextIn(Cell(GROCERIES), Resource.Id.statusLabel) == Strings.CardStatusActive));
        }

        #endregion

        #region Add a card

        [Fact]
        public void CardThatAsksForExpiryAndCvvIsAddedAndItsLandingOpens()
        {
            OpenAddCard();
            Add("6001010000000094");
            // The number alone keeps the add button disabled, because this card also asks for
            // expiry and CVV.
            Assert.False(Device.Find("addCardButton").Enabled);
            // Month 13 brings the incorrect-data alert. Month 03 with CVV 788 is refused with two
            // attempts left, and CVV 789 on the next try adds the card.
            Device.Type("monthEntry", "13");
            Device.Type("yearEntry", "30");
            Device.Type("cvvEntry", "788");
            Device.Tap("addCardButton");
            AcceptAlert(Strings.ActivateCvvIncorrectData);
            Retype("monthEntry", "03");
            Device.Tap("addCardButton");
            AcceptAlert("The expiry date or the CVV are not correct. You have 2 attempts left.");
            Retype("cvvEntry", "789");
            Device.Tap("addCardButton");
            Assert.True(Device.Wait(Strings.AddCardViewCardAdded, ShownWithin));
            // The card's landing page opens in a popup window holding a WebView. Back closes it,
            // and the new card is the first child of Home's list.
            Assert.True(Until(() => ActivityThread.TopWindow?.Owner is PopupWindow));
            Assert.Equal("http://127.0.0.1:5080/cards/groceries?source=wallet", Looper.MainLooper.Invoke(() => Find<WebView>(ActivityThread.TopWindow.DecorView).Url));
            Device.Back();
            Assert.Equal(Cell("6001010000000094"), Looper.MainLooper.Invoke(() => CardList().GetChildAt(0)));
        }

        [Fact]
        public void CardThatAsksForEmployeeDataIsAddedWithTheRightData()
        {
            OpenAddCard();
            Add("6004010000000102");
            // This number leads to the extra-data screen for the employee number and date of
            // birth.
            Assert.IsType<AddCardAdditionalDataActivity>(Device.CurrentActivity);
            Device.Type("employeeNumberEntry", "77121");
            // A date 17 years before today shows the minimum-age message and keeps continue
            // disabled.
            SetDateOfBirth(DateTime.Today.AddYears(-17));
            Assert.NotNull(Device.Find(Strings.RegisterViewMinimumAge));
            Assert.False(Device.Find("continueButton").Enabled);
            SetDateOfBirth(new DateTime(1988, 4, 12));
            Device.Tap("continueButton");
            // Employee number 77121 is refused with the invalid-data screen; retry returns to the
            // form, and 77120 adds the card.
            Assert.Equal(Strings.ErrorViewInvalidData, TextOf("errorMessageLabel"));
            Device.Tap("retryButton");
            Retype("employeeNumberEntry", "77120");
            Device.Tap("continueButton");
            // The card reaches Home only after the server call, hence Until.
            Assert.True(Until(() => OnHome() && Cell("6004010000000102") != null));
        }

        [Fact]
        public void CardsThatCannotBeAddedSayWhyAndAPlainNumberIsAdded()
        {
            OpenAddCard();
            // Add erases the field first, so one number follows another on the same screen. An
            // unknown number and an expired or cancelled card get in-place alerts; a card of
            // another account opens a full AlertActivity.
            Add("6001020000000999");
            AcceptAlert("We could not find a card with this number. Check it and try again.");
            Add("6005010000000128");
            AcceptAlert("This card has expired or was cancelled, so it cannot be added.");
            Add("6005010000000086");
            Assert.IsType<AlertActivity>(Device.CurrentActivity);
            Assert.Equal("This card belongs to another account. If it is yours, contact us.", TextOf("messageLabel"));
            Device.Tap("acceptButton");
            Assert.IsType<AddCardActivity>(Device.CurrentActivity);
            // This number brings the expense alert. Its go-to-app path opens another app outside
            // the wallet, back returns, and the OK button dismisses the alert.
            Add("6006010000000136");
            Assert.Equal(Strings.DescriptionToAlertExpense, TextOf("messageLabel"));
            Device.Tap(Strings.ButtonGotoAppAlertExpense);
            Device.Tap("acceptButton");
            Assert.Contains("org.example.remotework", ActivityThread.OutsideAppInFront?.ToString());
            Device.Back();
            Device.Tap(Strings.ButtonOkToAlertExpense);
            // A plain number with no extra data is added straight away.
            Add("6001020000000110");
            Assert.True(Until(() => OnHome() && Cell("6001020000000110") != null));
        }

        #endregion

        #region Reorder and remove

        /// <summary>
        /// The last card is dragged to the top in reorder mode. The new order survives a reload from the server; then
        /// cards are removed from Home's sheet and from a card's settings.
        /// </summary>
        [Fact]
        public void CardsAreReorderedAndRemoved()
        {
            SignInToHome();
            // The long press opens the card options sheet; in reorder mode the FINTECH cell is
            // dragged with a target of 1.
            LongPress(FINTECH);
            Device.Tap(Strings.CardOptionsPopupOrder);
            Device.Drag(Masked(FINTECH), 1);
            Device.Tap(Strings.HomeViewReorderDoneButtonText);
            // The refresh layout is captured before pulling so its Refreshing flag can be polled
            // until the reload from the server ends.
            var pullToRefresh = (SwipeRefreshLayout)Device.Find("pullToRefresh");
            Device.Pull("pullToRefresh");
            Assert.True(Until(() => !Looper.MainLooper.Invoke(() => pullToRefresh.Refreshing)));
            // FINTECH is still the first child after the reload, so the order came back from the
            // server.
            Assert.Equal(Cell(FINTECH), Looper.MainLooper.Invoke(() => CardList().GetChildAt(0)));
            LongPress(ONLINE);
            Device.Tap(Strings.CardOptionsPopupRemove);
            Device.Tap(Strings.CardConfigRemoveCardContinue);
            Assert.True(Until(() => OnHome() && Cell(ONLINE) == null));
            OpenCard(FINTECH);
            Device.Tap("toolbarRightImageButton");
            Assert.IsType<CardConfigurationActivity>(Device.CurrentActivity);
            Device.Tap(Strings.CardConfigRemoveCard);
            Device.Tap(Strings.CardConfigRemoveCardContinue);
            Assert.True(Until(() => OnHome() && Cell(FINTECH) == null));
            // The list has four children after both removals.
            Assert.Equal(4, Looper.MainLooper.Invoke(() => CardList().ChildCount));
        }

        #endregion

        #region Cancel a card

        [Fact]
        public void CancelledCardShowsItsFolio()
        {
            SignInToHome();
            OpenCard(GROCERIES);
            Device.Tap("toolbarRightImageButton");
            Device.Tap(Strings.CardConfigCancelCard);
            Device.Tap(Strings.CancelCardAlertReasonPlaceholder);
            Device.Tap(Strings.CancelCardAlertReasonTwo);
            Device.Tap(Strings.CancelCardAlertAcceptButton + "#2");
            Assert.True(Device.Wait(Strings.ConfirmCancelationCardPasswordMessage, ShownWithin));
            Device.Type("EditText", ANA_PASSWORD);
            Device.Tap(Strings.ConfirmCancelationCardPasswordAccept);
            // The cancellation gets a 15 second wait instead of ShownWithin.
            Assert.True(Device.Wait(Strings.CancellationFolioAlertTitle, TimeSpan.FromSeconds(15)));
            // The folio is the first shown text starting with "F-" in the alert. It is compared
            // with the folio the card detail shows once the alert closes.
            string folio = Looper.MainLooper.Invoke(() => Shown(ActivityThread.TopWindow.DecorView).OfType<TextView>().Select(x => x.Text).First(x => x.StartsWith("F-")));
            Device.Tap(Strings.CancellationFolioAlertButton);
            Assert.True(Device.Wait("cancellationFolioLabel", ShownWithin));
            Assert.IsType<CardDetailActivity>(Device.CurrentActivity);
            Assert.Equal(folio, TextOf("cancellationFolioLabel"));
            Assert.Equal(Strings.CardStatusCanceled, TextOf("statusLabel"));
        }

        #endregion

        #region Activate a card without plastic

        [Fact]
        public void CardWithoutPlasticIsActivatedWithThePayrollNumber()
        {
            OpenActivationAsLeo();
            Device.Type("numberEntry", "NOM00000");
            // The activate button stays disabled until the terms check box is ticked, even with a
            // number typed.
            Assert.False(Device.Find("activateButton").Enabled);
            Device.Tap("acceptCheckBox");
            Device.Tap("activateButton");
            // A wrong payroll number reports the attempts left. The right one returns to Home,
            // where the card shows a balance of "2,750" and no visible error layout.
            Assert.True(Device.Wait("The payroll number does not match this card. You have 2 attempts left.", ShownWithin));
            Retype("numberEntry", "NOM55021");
            Device.Tap("activateButton");
            Assert.True(Until(() => OnHome() && TextIn(Cell(LEO_CARD), Resource.Id.amountIntegerLabel) == "2,750"));
            Assert.False(Looper.MainLooper.Invoke(() => Cell(LEO_CARD).FindViewById(Resource.Id.errorLayout).Visibility == ViewStates.Visible));
        }

        [Fact]
        public void ThirdWrongPayrollNumberLocksTheActivationWithATimer()
        {
            OpenActivationAsLeo();
            Device.Tap("acceptCheckBox");
            // Three wrong numbers in a row lock activation behind the timer alert.
            foreach (var number in new[] { "NOM1", "NOM2", "NOM3" })
            {
                Retype("numberEntry", number);
                Device.Tap("activateButton");
            }
            Assert.IsType<AlertWithTimerActivity>(Device.CurrentActivity);
            Assert.Equal(Strings.PlasticLessActivationLockedTitle, TextOf("toolbarTitleLabel"));
            // The countdown must start at 23 or 24 hours, written as h:mm:ss.
            Assert.Matches(@"2[34]:\d\d:\d\d", TextOf("messageLabel"));
            Device.Tap("acceptButton");
            Assert.IsType<PlasticLessActivationActivity>(Device.CurrentActivity);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Leo signs in with Apple (its page redirects with his Apple id encrypted with the marketplace key) and taps
        /// Activate on his card. He has no password, so he creates the one the activation asks for (the keyboard's
        /// Done sends it), signs in with it and taps Activate again.
        /// </summary>
        static void OpenActivationAsLeo()
        {
            var environment = ServiceLocator.Get<IEnvironmentService>();
            OpenLogin();
            Device.Tap("loginOptionsButton");
            Device.Tap("appleButton");
            // The data parameter is LEO_APPLE_IDENTIFIER encrypted with AES-CBC under the
            // marketplace key and IV, then Base64-encoded and URL-escaped.
            using var aes = Aes.Create();
            aes.Key = Convert.FromBase64String(environment.MarketPlaceKey);
            var data = Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(LEO_APPLE_IDENTIFIER), Convert.FromBase64String(environment.MarketPlaceIv)));
            Device.FollowLink(new Uri(environment.LoginAppleRedirectUrl, "/Account/AppleSuccessRedirect?data=" + Uri.EscapeDataString(data)).ToString());
            Assert.True(Device.Wait(Strings.BiometricsAskForAndroid, ShownWithin));
            AnswerFingerprintQuestion(false);
            Device.Tap(Strings.PlasticLessCardActivateButton);
            Assert.Equal(Strings.PlasticLessActivationPasswordAlert, TextOf("messageLabel"));
            Device.Tap("acceptButton");
            Device.Type("passwordEntry", LEO_PASSWORD);
            Device.Type("passwordConfirmationEntry", LEO_PASSWORD);
            ActivityThread.PressKeyboardAction();
            AcceptAlert(Strings.NewPasswordAlertTitleButton);
            // Login's password field appearing shows that the created password was accepted.
            Assert.True(Device.Wait("passwordEntry", ShownWithin));
            Device.Type("passwordEntry", LEO_PASSWORD);
            Device.Tap("loginButton");
            AnswerFingerprintQuestion(false);
            Device.Tap(Strings.PlasticLessCardActivateButton);
            Assert.IsType<PlasticLessActivationActivity>(Device.CurrentActivity);
        }

        static void OpenAddCard()
        {
            SignInToHome();
            Device.Tap("toolbarRightImageButton");
            // Add card opens from Home's toolbar button, with its add button disabled until a
            // number is typed.
            Assert.False(Device.Find("addCardButton").Enabled);
        }

        /// <summary>
        /// Null when the list is not on screen; Cell and OnHome rely on that.
        /// </summary>
        static RecyclerView CardList() => (RecyclerView)Device.Find("cardListView");

        /// <summary>Home's list item that shows this card, or null.</summary>
        static View Cell(string number) => Looper.MainLooper.Invoke(() => CardList()?.Children.FirstOrDefault(item => item.FindViewById<TextView>(Resource.Id.cardNumberLabel).Text == Masked(number)));

        /// <summary>
        /// Passes the two digits that start six from the end and the last four digits to
        /// CardMaskForList; for 6001010000000011 these are "00" and "0011". A number shorter than
        /// six characters throws.
        /// </summary>
        static string Masked(string number) => string.Format(Strings.CardMaskForList, number.Substring(number.Length - 6, 2), number[^4..]);

        /// <summary>Home is on top with its list shown (no dialog over it).</summary>
        static bool OnHome() => Device.CurrentActivity is HomeActivity && CardList() != null;

        /// <summary>
        /// Returns null for a null view; otherwise the view must contain a TextView with that id.
        /// </summary>
        static string TextIn(View view, int id) => Looper.MainLooper.Invoke(() => view?.FindViewById<TextView>(id).Text);

        static void OpenCard(string number) => Device.Tap(Masked(number));

        static void LongPress(string number)
        {
            // Waits for the options sheet's title, so callers can tap its items right away.
            Device.LongPress(Masked(number));
            Assert.True(Device.Wait(Strings.CardOptionsPopupTitle, ShownWithin));
        }

        /// <summary>Back to Home, which asks for a review: the store's sheet, the first time in a run, is closed.</summary>
        static void LeaveDetail()
        {
            Device.Back();
            // The second back runs only when a dialog is showing, so later returns in the same run
            // do not leave Home.
            if (Device.CurrentDialog != null)
            {
                Device.Back();
            }
            Assert.True(OnHome());
        }

        static void AcceptAlert(string message)
        {
            // The message must appear within ShownWithin before accept is tapped.
            Assert.True(Device.Wait(message, ShownWithin));
            Device.Tap("acceptButton");
        }

        /// <summary>Deletes what the field holds and types the text, as a user correcting it.</summary>
        static void Retype(string id, string text)
        {
            Device.Erase(id);
            Device.Type(id, text);
        }

        static void Add(string number)
        {
            // Erasing first lets Add run again on the same screen after a refusal.
            Retype("cardNumberEntry", number);
            Device.Tap("addCardButton");
        }

        /// <summary>The day, month and year picked in the date-of-birth field, which then loses the focus.</summary>
        static void SetDateOfBirth(DateTime date)
        {
            // The date is set directly on the control on the main thread. The wait's result is not
            // checked; it only gives the form time to react.
            Looper.MainLooper.Invoke(() => ((ObrivikDateEntry)Device.Find("dateOfBirthEntry")).Date = date);
            Device.Wait("continueButton", ShownWithin);
        }

        /// <summary>
        /// The list's children are read without the main looper, so both callers wrap this in
        /// Looper.MainLooper.Invoke.
        /// </summary>
        static View[] Rows() => ((ListView)Device.Find("transactionListView")).Children.ToArray();

        /// <summary>
        /// Rows without a visible background layout are skipped; each remaining row gives its
        /// description and amount, in list order.
        /// </summary>
        static (string Description, string Amount)[] Transactions() => Looper.MainLooper.Invoke(() => Rows()
            .Where(row => row.FindViewById(Resource.Id.backgroundLayout).Visibility == ViewStates.Visible)
            .Select(row => (row.FindViewById<TextView>(Resource.Id.descriptionLabel).Text, row.FindViewById<TextView>(Resource.Id.amountLabel).Text))
            .ToArray());

        /// <summary>Waits until the condition holds, then a moment for the app to settle; false when the time is up.</summary>
        static bool Until(Func<bool> condition)
        {
            // Polls every 50 ms up to ShownWithin, always sleeps 700 ms, then evaluates once more,
            // so a condition that stops holding while the app settles returns false.
            var deadline = DateTime.UtcNow + ShownWithin;
            while (!condition() && DateTime.UtcNow < deadline)
            {
                Thread.Sleep(50);
            }
            Thread.Sleep(700);
            return condition();
        }

        /// <summary>
        /// The first visible view of the type, searched depth first; null when there is none.
        /// </summary>
        static T Find<T>(View view) where T : View => Shown(view).OfType<T>().FirstOrDefault();

        /// <summary>
        /// A hidden view hides its whole subtree, unlike AccountJobTests.Descendants, which also
        /// walks hidden views.
        /// </summary>
        static IEnumerable<View> Shown(View view) => view.Visibility != ViewStates.Visible
            ? Enumerable.Empty<View>()
            : new[] { view }.Concat(((view as ViewGroup)?.Children ?? new View[0]).SelectMany(Shown));

        #endregion
    }
}
