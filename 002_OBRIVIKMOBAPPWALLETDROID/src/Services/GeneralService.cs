/*
 * Android side of IGeneralService. It reads device and app facts from Build, Settings.Secure,
 * PackageManager, Locale and the network interfaces. It launches external apps (email, dialer,
 * SMS, maps, the store and other installed apps) with intents on the current activity. It also
 * copies text to the clipboard and vibrates. Several launchers set INavigationService.IsNavigating
 * to true, start the activity, wait a fixed second and then clear the flag.
 */
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Util;
using Java.Util;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Models.Dtos;
using OBRIVIK.MOB.APP.WALLET.Services;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Services
{
    public class GeneralService : IGeneralService
    {
        #region Constants

        private const string PHONE_FORMAT = "tel:{0}";
        private const string MAIL_TEXT_TYPE = "text/plain";
        private const string MAIL_MESSAGE_TYPE = "message/rfc822";
        private const string MAIL_DATA = "mailto:";
        private const string MAIL_CHOOSER = "Email";
        private const string PLAY_STORE_LINK = "https://play.google.com/store/apps/details?id=";
        private const string MARKET_LINK = "market://details?id=";
        private const string CLIPBOARD_TITLE = "label";

        #endregion

        #region Properties

        /// <summary>
        /// Read from WalletApplication on each use, so every member that touches it needs a current
        /// activity.
        /// </summary>
        private static Activity Activity => WalletApplication.CurrentActivity;

        #endregion

        #region IGeneralService

        public string CurrentLanguage => Locale.Default.Language;

        /// <summary>
        /// Always Light, whatever the system theme is.
        /// </summary>
        public ThemeMode CurrentThemeMode => ThemeMode.Light;

        public OperatingSystem OperatingSystem => OperatingSystem.Android;

        public string OperatingSystemVersion => Build.VERSION.Release;

        public string DeviceModel => Build.Manufacturer + " " + Build.Model;

        public string DeviceIdentifier => Settings.Secure.GetString(Activity.ContentResolver, Settings.Secure.AndroidId);

        public string DeviceIpAddress => GetIpAddress();

        [System.Obsolete("For Android 8 or below")]
        public Task<bool> CheckInternetConnectionAsync()
        {
            // All three conditions must hold. With no active network, the null check
            // short-circuits before IsAvailable is read.
            var connectivityManager = (ConnectivityManager)WalletApplication.CurrentActivity.GetSystemService(Context.ConnectivityService);

            return Task.FromResult(
                connectivityManager.ActiveNetworkInfo != null &&
                connectivityManager.ActiveNetworkInfo.IsAvailable &&
                connectivityManager.ActiveNetworkInfo.IsConnected);
        }

        public string AppVersion => GetPackageInfo().VersionName;

        [System.Obsolete("For Android 8 or below")]
        public string AppVersionCode => $"{GetPackageInfo().VersionCode}";

        public AppStatus CurrentAppStatus => WalletApplication.Status;

        private static PackageInfo GetPackageInfo()
        {
            // Flags of 0 ask for no optional package details; callers read only the version
            // fields.
            return Activity.PackageManager.GetPackageInfo(
                Activity.PackageName,
                0);
        }

        public async Task OpenEmailAppAsync(string email, string subject)
        {
            // The flag stays set for the chooser launch plus the one-second delay below, then is
            // cleared.
            ServiceLocator.Get<INavigationService>().IsNavigating = true;
            var emailIntent = new Intent(Intent.ActionView);
            emailIntent.SetType(MAIL_TEXT_TYPE);
            emailIntent.SetType(MAIL_MESSAGE_TYPE);
            emailIntent.SetData(Uri.Parse(MAIL_DATA));
            // ExtraEmail expects an array of recipients, so the single address is wrapped.
            emailIntent.PutExtra(Intent.ExtraEmail, new[] { email });
            emailIntent.PutExtra(Intent.ExtraSubject, subject);
            emailIntent.PutExtra(Intent.ExtraText, string.Empty);
            emailIntent.PutExtra(Intent.ExtraHtmlText, true);
            // A chooser titled with MAIL_CHOOSER lets the user pick among matching apps instead of
            // a default being used.
            Activity.StartActivity(Intent.CreateChooser(emailIntent, MAIL_CHOOSER));
            await Task.Delay(1000).ConfigureAwait(false);
            ServiceLocator.Get<INavigationService>().IsNavigating = false;
        }

        public async Task ShowAppInStoreAsync()
        {
            ServiceLocator.Get<INavigationService>().IsNavigating = true;
            // Passes a fixed package name to the same store helper used when a related app is
            // missing.
            ShowAppInStore("veltalix.mx.mobile.services");
            await Task.Delay(1000).ConfigureAwait(false);
            ServiceLocator.Get<INavigationService>().IsNavigating = false;
        }

        public async Task OpenCallAppAsync(string number)
        {
            // A number such as "5551234" becomes the URI "tel:5551234", viewed by whatever app
            // handles that scheme.
            var phoneIntent = new Intent(Intent.ActionView, Uri.Parse(string.Format(PHONE_FORMAT, number)));
            Activity.StartActivity(phoneIntent);
            await Task.Delay(1000).ConfigureAwait(false);
        }

        public async Task OpenSmsAppAsync(string number, string message)
        {
            var smsIntent = new Intent(Intent.ActionSendto, Uri.Parse($"smsto:{number}"));
            smsIntent.PutExtra("sms_body", message);
            // The activity starts only if some app resolves smsto:. Otherwise nothing opens, but
            // the delay still runs.
            if (smsIntent.ResolveActivity(Activity.PackageManager) != null)
            {
                Activity.StartActivity(smsIntent);
            }
            await Task.Delay(1000).ConfigureAwait(false);
        }

        public void CopyToClipboard(string text)
        {
            var clipboard = (ClipboardManager)Activity.GetSystemService(Context.ClipboardService);
            clipboard.PrimaryClip = ClipData.NewPlainText(CLIPBOARD_TITLE, text);
        }

        public void OpenLocationWithExternalApp(LocationDto location)
        {
            // A null location returns at once without starting anything.
            if (location == null)
            {
                return;
            }

            // Latitude 19.4 and longitude -99.1 give "geo:19.4,-99.1?q=19.4,-99.1", which centres
            // on that point and queries it.
            var locationStr = $"{location.Latitude},{location.Longitude}";
            var mapIntent = new Intent(Intent.ActionView, Uri.Parse($"geo:{locationStr}?q={locationStr}"));
            if (mapIntent.ResolveActivity(Activity.PackageManager) != null)
            {
                Activity.StartActivity(mapIntent);
            }
        }

        public async Task OpenRelatedAppAsync(RelatedApp app)
        {
            if (app == null)
            {
                return;
            }

            ServiceLocator.Get<INavigationService>().IsNavigating = true;
            // Null when the package is not installed or has no launch entry; the else branch then
            // opens its store page.
            var intent = Activity.PackageManager.GetLaunchIntentForPackage(app.AndroidPackageName.ToString());
            if (intent != null)
            {
                // NewTask runs the other app in its own task instead of on this app's back stack.
                intent.AddFlags(ActivityFlags.NewTask);
                Activity.StartActivity(intent);
            }
            else
            {
                ShowAppInStore(app.AndroidPackageName.ToString());
            }
            await Task.Delay(1000).ConfigureAwait(false);
            ServiceLocator.Get<INavigationService>().IsNavigating = false;
        }

        private static void ShowAppInStore(string packageName)
        {
            // The OpenAppAsync task is discarded, so the caller does not wait for it and its
            // exceptions are not observed here. UniversalLink carries the market: URI and Link
            // carries the web store URL.
            _ = ServiceLocator.Get<IUrlService>().OpenAppAsync(new UniversalLinkData
            {
                UniversalLink = Uri.Parse(MARKET_LINK + packageName).ToString(),
                Link = Uri.Parse(PLAY_STORE_LINK + packageName).ToString()
            });
        }

        [System.Obsolete("Internally managed with SDK version")]
        public void Vibrate(int ms)
        {
            var v = (Vibrator)Activity.GetSystemService(Context.VibratorService);
            // API level 26 or newer uses a one-shot VibrationEffect at default amplitude. Older
            // levels use the plain millisecond overload.
            if ((int)Build.VERSION.SdkInt >= 26)
            {
                v.Vibrate(VibrationEffect.CreateOneShot(ms, VibrationEffect.DefaultAmplitude));
            }
            else
            {
                v.Vibrate(ms);
            }
        }

        #endregion

        #region Private Methods

        private static string GetIpAddress()
        {
            // Only interfaces that are up contribute, and loopback addresses are filtered out.
            // IPv4 and IPv6 unicast addresses are both kept, in enumeration order.
            var addresses = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up)
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .Select(u => u.Address)
                .Where(a => !IPAddress.IsLoopback(a))
                .ToArray();
            // This returns the first non-loopback interface address of either family, or empty
            // when none are found.
            return addresses != null && addresses.Any() && addresses.First() != null ?
                   addresses.First().ToString() : string.Empty;
        }

        #endregion
    }
}
