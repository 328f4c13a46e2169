/*
 * Drives the wallet app on the device host against the test wallet server to check the store map,
 * the marketplace deals page and notifications. Each test restarts the server and begins a device
 * session, signs in, moves through screens by tapping views found by id or text, and checks the
 * current activity and view texts. Views and map state are read through Looper.MainLooper.Invoke
 * so they are read on the main thread. An empty Invoke waits for the app to handle a change, such
 * as a GPS switch or a followed link, before the next assert. The helpers share one path: open the
 * map, answer the location alert, then read the pins as sorted tags.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Android.App;
using Android.Gms.Maps;
using Android.Locations;
using Android.OS;
using Android.Provider;
using Android.Views;
using Android.Webkit;
using Android.Widget;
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

    /// <summary>
    /// Where to buy, deals and notifications on the device host, against the wallet server. Ana's cards are accepted
    /// at the groceries, meals and gifts places near the city centre (501, 502, 503, 505) and at a market 12 km away
    /// (506); Omar's only card is a fuel card (the fuel station 504 sells regular and diesel, pays by chip or tag).
    /// </summary>
    [Collection(WalletServerCollection.NAME)]
    public sealed class MapAndNotificationTests : IDisposable
    {
        #region Constants

        /// <summary>
        /// Sign-in details of the user whose only card is a fuel card, used only by the fuel filter
        /// test.
        /// </summary>
        const string OMAR_EMAIL = "omar.reyes@mail.example", OMAR_PASSWORD = "Fuel2024";
        /// <summary>
        /// A plain web link, used in both a marketplace page and a pushed notification, that must
        /// open outside the app only after the user confirms.
        /// </summary>
        const string OUTSIDE_LINK = "http://promo.example/spring";

        /// <summary>
        /// Pin tags in ascending order, matching the sorted order PinTags returns, so that
        /// Assert.Equal can compare the two arrays directly.
        /// </summary>
        static readonly long[] NearCentre = { 501, 502, 503, 505 };

        #endregion

        #region Properties

        static IStringsService Strings => ServiceLocator.Get<IStringsService>();

        #endregion

        #region Constructors

        public MapAndNotificationTests(WalletServerFixture server)
        {
            // The server is restarted before the device session begins, so codes, notifications
            // and accounts left by an earlier test cannot leak into this one.
            server.Restart();
            Begin();
        }

        /// <summary>
        /// The GPS is a setting of the device, which clearing the app's data leaves as it is.
        /// </summary>
        public void Dispose()
        {
            // A test may leave the GPS switched off, so it is switched back on here before End.
            LocationManager.SetProviderEnabled(LocationManager.GpsProvider, true);
            End();
        }

        #endregion

        #region Where to buy

        [Fact]
        public void TheMapAsksForTheLocationShowsThePinsAroundTheUserAndOpensDirections()
        {
            SignInToHome();
            // The location is set before the map opens, so the map centres on this point once
            // permission is granted.
            LocationManager.SetLocation(19.4330, -99.1360);
            OpenMap();
            Assert.Equal(Strings.AlertLocationTitle, TextOf("toolbarTitleLabel"));
            Device.Tap("acceptButton");
            // Exactly one permission request may be pending, and it must be for fine location.
            Assert.Equal("android.permission.ACCESS_FINE_LOCATION", ActivityThread.PendingPermissionRequests.Single().ToString());
            Device.Tap("Allow");

            Assert.True(Device.Wait("establishmentListButton", ShownWithin));
            Assert.IsType<MapActivity>(Device.CurrentActivity);
            // Compared to 6 decimal places, so the camera must sit on the faked latitude 19.4330.
            Assert.Equal(19.4330, Map.CameraPosition.Target.Latitude, 6);
            Assert.True(Map.MyLocationEnabled);
            Assert.Equal(NearCentre, PinTags());

            // Tapping the pin tagged 501 narrows the establishment list to that one place.
            Map.TapMarker(Map.Markers.Single(marker => (long)marker.Tag == 501));
            Assert.Equal(new[] { "Corner Market" }, ListedEstablishments());
            // The category is followed by a distance in metres, whose value depends on the faked
            // position, so only its shape is checked.
            Assert.Matches(@"^Supermarket - \d+m$", TextOf("categoryLabel"));
            Assert.Equal("120 Calle Norte", TextOf("addressLabel"));
            Device.Tap("Corner Market");
            // Tapping the place opens directions outside the app as a geo URI that repeats its
            // coordinates in the query, here 19.434,-99.137.
            Assert.Equal("geo:19.434,-99.137?q=19.434,-99.137", ActivityThread.OutsideAppInFront.Data);

            Device.Back();
            // Tapping a point with no pin on it empties the list.
            Map.TapMap(19.4400, -99.1300);
            Assert.Empty(ListedEstablishments());
            // The first Back closes the outside app and the second leaves the map for home.
            Device.Back();
            Assert.IsType<HomeActivity>(Device.CurrentActivity);
        }

        [Fact]
        public void WithTheGpsOffTheMapSendsTheUserToTheSettingsAndFollowsTheGps()
        {
            SignInToHome();
            // GPS is switched off before the map opens, so that after location permission is
            // granted the app asks the user to turn it on.
            LocationManager.SetProviderEnabled(LocationManager.GpsProvider, false);
            OpenMap();
            Device.Tap("acceptButton");
            Device.Tap("Allow");

            Assert.True(Device.Wait(Strings.AlertGpsTitle, ShownWithin));
            Device.Tap("acceptButton");
            // Accepting the GPS alert sends the user to the system location settings screen.
            Assert.Equal(Settings.ActionLocationSourceSettings, ActivityThread.OutsideAppInFront.Action);
            LocationManager.SetProviderEnabled(LocationManager.GpsProvider, true);
            LocationManager.SetLocation(19.4330, -99.1360);
            // The GPS is turned on and a position set while the user is in settings, so coming
            // back finds the map able to show the location.
            ActivityThread.ReturnToApp();

            Assert.True(Device.Wait("establishmentListButton", ShownWithin));
            Assert.True(Map.MyLocationEnabled);
            LocationManager.SetProviderEnabled(LocationManager.GpsProvider, false);
            // Waits for the main thread to handle the GPS change, so the next assert reads the map
            // state that follows from it.
            Looper.MainLooper.Invoke(() => { });
            Assert.False(Map.MyLocationEnabled);
        }

        [Fact]
        public void WithoutTheLocationTheMapSearchesTheDefaultPointThenTheAreaTheUserDragsTo()
        {
            SignInToHome();
            OpenMapWithoutLocation();
            // With location refused, the map centres on its default point, latitude 19.4325424,
            // and shows the four pins near it.
            Assert.Equal(19.4325424, Map.CameraPosition.Target.Latitude, 6);
            Assert.Equal(NearCentre, PinTags());
            Assert.Null(Device.Find("searchInThisAreaButton"));

            // Dragging about 12 km away brings up the search-in-this-area button, and searching
            // there finds only the market 506. The button hides again after the search.
            Map.Drag(19.5200, -99.2300);
            SearchThisArea();
            Assert.Equal(new long[] { 506 }, PinTags());
            Assert.Null(Device.Find("searchInThisAreaButton"));

            // A point far from every place yields the nothing-found message, no pins and no list
            // button.
            Map.Drag(25.0, -103.0);
            SearchThisArea();
            AssertNothingFound();
            Assert.Null(Device.Find("establishmentListButton"));
        }

        [Fact]
        public void TheProductGroupFilterKeepsTheChosenGroupsPinsAndItsChipRemovesIt()
        {
            SignInToHome();
            OpenMapWithoutLocation();

            Device.Tap("filterButton");
            Assert.IsType<ProductGroupFilterActivity>(Device.CurrentActivity);
            // The filter lists the product groups of the signed-in user's cards in this order.
            Assert.Equal(new[] { "Groceries", "Meals", "Gifts" }, ListedTexts("listView", "nameLabel"));
            Device.Tap("Meals");
            // Choosing a group shows its chip close control before the filter is applied.
            Assert.NotNull(Device.Find("closeLayout"));
            Device.Tap("filterButton");

            Assert.IsType<MapActivity>(Device.CurrentActivity);
            Assert.Equal(new[] { "Meals" }, ListedTexts("filterLayout", "nameLabel"));
            // Only the meals place 503 remains among the near-centre pins.
            Assert.Equal(new long[] { 503 }, PinTags());

            // Removing the chip restores all four pins and hides the chip row.
            Device.Tap("closeLayout");
            Assert.Equal(NearCentre, PinTags());
            Assert.Null(Device.Find("filterLayout"));

            Device.Tap("establishmentListButton");
            // The list has the same four places as the pins once the filter is cleared.
            Assert.Equal(4, ListedEstablishments().Length);
        }

        /// <summary>
        /// A fuel card alone gets the fuel filter: fuel, payment method and a radius in kilometres.
        /// </summary>
        [Fact]
        public void AFuelCardFiltersByFuelPaymentMethodAndDistance()
        {
            SignInToHome(OMAR_EMAIL, OMAR_PASSWORD);
            OpenMapWithoutLocation();
            Assert.Equal(new long[] { 504 }, PinTags());
            // A fuel card gets its own filter button instead of the product group one.
            Assert.Null(Device.Find("filterButton"));

            Device.Tap("ticketCarFilterButton");
            // The radius starts at 5 km.
            Assert.Equal("5.0 KM", TextOf("distanceLabel"));
            Device.Back();
            // Going back closes the fuel filter without applying it.
            Assert.Null(Device.Find("applyFilterButton"));

            // Each FilterFuel call toggles the named boxes, so the chosen boxes build up across
            // calls. First only high octane is ticked, which 504 does not sell. Next high octane
            // is unticked and diesel and card-not-present are ticked, and 504 does not take
            // card-not-present. Then card-not-present becomes per-litre within 1 km, which still
            // finds nothing. Widening the radius to 2 km finally finds 504.
            FilterFuel(null, "highOctaneCheckBox");
            AssertNothingFound();
            FilterFuel(null, "highOctaneCheckBox", "dieselCheckBox", "cardNotPresentCheckBox");
            AssertNothingFound();
            FilterFuel(1, "cardNotPresentCheckBox", "perLiterCheckBox");
            AssertNothingFound();
            FilterFuel(2);
            Assert.Equal(new long[] { 504 }, PinTags());
        }

        #endregion

        #region Deals

        [Fact]
        public void DealsOpenTheMarketplaceWithTheEncryptedCardAndLocationAndItsLinksOpenOutside()
        {
            var environment = ServiceLocator.Get<IEnvironmentService>();
            SignInToHome();
            // The deals item asks for the location like the map does, and here the user denies it.
            Device.Tap(Strings.HomeViewItemDeals);
            Assert.Equal(Strings.AlertLocationTitle, TextOf("toolbarTitleLabel"));
            Device.Tap("acceptButton");
            Device.Tap("Deny");

            Assert.True(Device.Wait("webView", ShownWithin));
            Assert.IsType<WebViewActivity>(Device.CurrentActivity);
            var browser = (WebView)Device.Find("webView");
            // The WebView's URL is read on the main thread.
            string url = Looper.MainLooper.Invoke(() => browser.Url);
            string prefix = environment.MarketPlaceUrl + "?isMobile=true&data=";
            Assert.StartsWith(prefix, url);
            // The data parameter is Base64 of a UTF-8 string, and that string is itself the Base64
            // ciphertext that Decrypt reads with the environment's marketplace key and IV.
            string data = Decrypt(Encoding.UTF8.GetString(Convert.FromBase64String(url.Substring(prefix.Length))), environment.MarketPlaceKey, environment.MarketPlaceIv);
            Assert.Contains("\"Number\":\"6001010000000011\"", data);
            // Since location was denied, the marketplace gets the map's default point as the
            // latitude.
            Assert.Contains("\"Latitude\":\"19.4325424\"", data);

            // A geo link opens the maps app outside the app at once, with the coordinates repeated
            // as its query.
            FollowLink(browser, "geo:19.4290,-99.1310");
            Assert.Equal("geo:19.4290,-99.1310?q=19.4290,-99.1310", ActivityThread.OpenedOutside.Last().Data);
            Device.Back();

            FollowLink(browser, OUTSIDE_LINK);
            // A web link is not opened directly: the app first shows an alert, and the link leaves
            // the app only once that alert is accepted.
            Assert.True(Device.Wait("acceptButton", ShownWithin));
            Device.Tap("acceptButton");
            Assert.Equal(OUTSIDE_LINK, ActivityThread.OutsideAppInFront.Data);
        }

        #endregion

        #region Notifications

        [Fact]
        public void ANotificationIsReadItsLinkOpensOutsideAndItIsDeleted()
        {
            SignInToHome();
            Device.Push("Spring deals", "Save at the market", OUTSIDE_LINK);
            // This push has no link and must survive the deletion of the first.
            Device.Push("Your balance", "Your card was loaded");

            // While signed in, the toolbar close button opens the notifications list.
            Device.Tap("toolbarCloseButton");
            Assert.IsType<NotificationsActivity>(Device.CurrentActivity);
            Device.Tap("Spring deals");

            Assert.IsType<NotificationDetailActivity>(Device.CurrentActivity);
            Assert.Equal("Save at the market", TextOf("bodyLabel"));
            Device.Tap("acceptButton");
            // The second accept confirms leaving the app, as with the marketplace's web link.
            Device.Tap("acceptButton");
            Assert.Equal(OUTSIDE_LINK, ActivityThread.OutsideAppInFront.Data);
            Device.Back();

            // The right toolbar button on the detail deletes the notification, and the list then
            // shows only the other one.
            Device.Tap("toolbarRightImageButton");
            Assert.IsType<NotificationsActivity>(Device.CurrentActivity);
            Assert.Null(Device.Find("Spring deals"));
            Assert.NotNull(Device.Find("Your balance"));
        }

        [Fact]
        public void APushInTheForegroundIsShownInNotifications()
        {
            SignInToHome();
            Device.Push("Card loaded", "Your card was loaded");
            // A push received in the foreground goes to the system tray.
            Assert.Contains(NotificationManager.Tray, notification => notification.Title == "Card loaded");
            // The toolbar button shows the new-notifications icon. Its background is read on the
            // main thread.
            Assert.Equal("ic_notifications_new", Looper.MainLooper.Invoke(() => Device.Find("toolbarCloseButton").Background.ResourceName));

            Device.Tap("toolbarCloseButton");
            Assert.IsType<NotificationsActivity>(Device.CurrentActivity);
            Assert.NotNull(Device.Find("Card loaded"));
        }

        [Fact]
        public void TappingAPushOpensItsDetailAndBackGoesToSignIn()
        {
            SignInToHome();
            // Back from home closes the app, so the push launch below starts it anew.
            Device.Back();
            Assert.False(Device.IsAppOpen);

            // The app is started with the extras a tapped push carries, and they lead straight to
            // the notification detail.
            Device.Launch(PushExtras("Card loaded", "Your card was loaded"));

            Assert.True(Device.Wait("bodyLabel", ShownWithin));
            Assert.Equal("Card loaded", TextOf("titleLabel"));
            // A detail opened from a push has no delete button.
            Assert.Null(Device.Find("toolbarRightImageButton"));

            Device.Back();
            // Back from that detail goes to sign-in with the last user's e-mail filled in, not to
            // home.
            Assert.True(Device.Wait("passwordEntry", ShownWithin));
            Assert.IsType<LoginActivity>(Device.CurrentActivity);
            Assert.Equal(ANA_EMAIL, TextOf("usernameEntry"));
        }

        [Fact]
        public void APushTappedWithoutASessionStartsTheAppAsUsual()
        {
            // With no signed-in user, the push extras are ignored and the launcher screen shows
            // its login button.
            Device.Launch(PushExtras("Card loaded", "Your card was loaded"));

            Assert.True(Device.Wait("loginButton", ShownWithin));
            Assert.IsType<LauncherActivity>(Device.CurrentActivity);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// The map of the map screen, also while an alert is shown over it.
        /// </summary>
        static GoogleMap Map => Looper.MainLooper.Invoke(() =>
            ActivityThread.Activities.OfType<MapActivity>().Last().FindViewById<MapView>(DROID.Resource.Id.mapView).Map);

        /// <summary>
        /// Opens where-to-buy from home and waits for the location alert to be shown.
        /// </summary>
        static void OpenMap()
        {
            Device.Tap(Strings.HomeViewItemWhereToBuy);
            Assert.True(Device.Wait("acceptButton", ShownWithin));
        }

        /// <summary>
        /// The user refuses the location; the map searches around its default point.
        /// </summary>
        static void OpenMapWithoutLocation()
        {
            OpenMap();
            Device.Tap("acceptButton");
            Device.Tap("Deny");
            Assert.True(Device.Wait("establishmentListButton", ShownWithin));
            Assert.IsType<MapActivity>(Device.CurrentActivity);
        }

        /// <summary>
        /// The button appears once the dragged map has settled.
        /// </summary>
        static void SearchThisArea()
        {
            // Waits for the button because it appears only once the dragged map has settled.
            Assert.True(Device.Wait("searchInThisAreaButton", ShownWithin));
            Device.Tap("searchInThisAreaButton");
        }

        /// <summary>
        /// Opens the fuel filter, ticks or unticks the boxes, sets the radius (km) and searches.
        /// </summary>
        static void FilterFuel(int? kilometres, params string[] checkBoxes)
        {
            Device.Tap("ticketCarFilterButton");
            // Each tap toggles a box, so naming a box already ticked by an earlier call unticks
            // it.
            checkBoxes.ToList().ForEach(Device.Tap);
            // With null, the radius left by the earlier calls is kept.
            if (kilometres != null)
            {
                Device.Slide("distanceSlider", kilometres.Value);
            }

            Device.Tap("applyFilterButton");
        }

        static void AssertNothingFound()
        {
            // The nothing-found alert is dismissed before the pins are read.
            Assert.Equal(Strings.DescriptionErrorEstablismentMap, TextOf("messageLabel"));
            Device.Tap("acceptButton");
            Assert.Empty(PinTags());
        }

        /// <summary>
        /// The tags are sorted ascending so the result does not depend on the order the app added
        /// the markers.
        /// </summary>
        static long[] PinTags() => Looper.MainLooper.Invoke(() => Map.Markers.Select(marker => (long)marker.Tag).OrderBy(tag => tag).ToArray());

        static string[] ListedEstablishments() => ListedTexts("establishmentListView", "nameLabel");

        /// <summary>
        /// The text of the named label in each shown item of a list or row of chips.
        /// </summary>
        static string[] ListedTexts(string listId, string labelId) => Looper.MainLooper.Invoke(() =>
        {
            var list = (ViewGroup)Device.Find(listId);
            // The label id is looked up by field name on the resource id class. A name that is not
            // a field there throws, because GetField returns null.
            int labelViewId = (int)typeof(DROID.Resource.Id).GetField(labelId).GetValue(null);
            // A missing list yields an empty array, so a hidden list reads the same as an empty
            // one.
            return list == null
                ? new string[0]
                : list.Children.Select(item => item.FindViewById<TextView>(labelViewId).Text).ToArray();
        });

        /// <summary>
        /// The extras of the intent a tapped push starts the app with.
        /// </summary>
        static Bundle PushExtras(string title, string body)
        {
            // The title and body keys are the extras a tapped push carries into the launch, as
            // PushExtras' callers use them.
            var extras = new Bundle();
            extras.PutString("title", title);
            extras.PutString("body", body);
            return extras;
        }

        /// <summary>
        /// The marketplace page sends the browser to a link; the app has handled it when this returns.
        /// </summary>
        static void FollowLink(WebView browser, string url)
        {
            browser.FollowLink(url);
            // An empty action run on the main looper returns only after the app has handled the
            // link.
            Looper.MainLooper.Invoke(() => { });
        }

        /// <summary>
        /// Decrypts AES-CBC ciphertext with a Base64 key and IV and reads the plain bytes as UTF-8.
        /// DecryptCbc applies its default padding mode.
        /// </summary>
        static string Decrypt(string base64, string key, string iv)
        {
            using var aes = Aes.Create();
            aes.Key = Convert.FromBase64String(key);
            return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(base64), Convert.FromBase64String(iv)));
        }

        #endregion
    }
}
