using System;

using Android.App;
using Android.Content;
using Android.Gms.Tasks;
using Android.OS;

using Xamarin.Google.Android.Play.Core.Review;

using OBRIVIK.MOB.APP.WALLET.Services;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Services
{
    /// <summary>
    /// Store checks on Android. The installing store is asked of the package manager: only Google
    /// Play and Huawei AppGallery count as a correct installation, so a side-loaded or unknown
    /// install fails the check.
    /// </summary>
    public class AppStoreService : IAppStoreService
    {
        #region Constants

        private const string GOOGLE_PLAY_PACKAGE = "com.android.vending";
        private const string HUAWEI_APP_GALLERY_PACKAGE = "com.huawei.appmarket";
        private const string HUAWEI_MANUFACTURER = "HUAWEI";

        #endregion

        #region Properties

        private static Context Context => Application.Context;

        /// <summary>
        /// Null when the app was not installed by a store.
        /// </summary>
        private static string InstallerPackageName => Context.PackageManager.GetInstallerPackageName(Context.PackageName);

        public bool IsHuawei => InstallerPackageName == HUAWEI_APP_GALLERY_PACKAGE;

        public bool IsiOS => false;

        public bool IsAndroid => true;

        public bool IsInstalledCorrectly
        {
            get
            {
                var installer = InstallerPackageName;
                return installer == GOOGLE_PLAY_PACKAGE || installer == HUAWEI_APP_GALLERY_PACKAGE;
            }
        }

        /// <summary>
        /// Points the user to AppGallery on Huawei phones and to Google Play on any other.
        /// </summary>
        public string BadInstallationMessage => string.Equals(Build.Manufacturer, HUAWEI_MANUFACTURER, StringComparison.OrdinalIgnoreCase)
            ? ServiceLocator.Get<IStringsService>().HuaweiBadInstallationMessage
            : ServiceLocator.Get<IStringsService>().GoogleBadInstallationMessage;

        #endregion

        #region Methods

        /// <summary>
        /// Asks the store for its in-app review sheet over the current screen; an app that no store
        /// installed has nowhere to be reviewed, so nothing happens.
        /// </summary>
        public void RequestReviewInApp()
        {
            if (!IsInstalledCorrectly || WalletApplication.CurrentActivity == null)
            {
                return;
            }

            var manager = ReviewManagerFactory.Create(Context);
            manager.RequestReviewFlow().AddOnCompleteListener(new ReviewFlowListener(manager, WalletApplication.CurrentActivity));
        }

        #endregion

        #region ReviewFlowListener

        /// <summary>
        /// Launches the review flow once the store has answered the request.
        /// </summary>
        private class ReviewFlowListener : Java.Lang.Object, IOnCompleteListener
        {
            private readonly IReviewManager manager;
            private readonly Activity activity;

            public ReviewFlowListener(IReviewManager manager, Activity activity)
            {
                this.manager = manager;
                this.activity = activity;
            }

            public void OnComplete(Task task)
            {
                if (task.IsSuccessful && !activity.IsFinishing)
                {
                    manager.LaunchReviewFlow(activity, (ReviewInfo)task.Result);
                }
            }
        }

        #endregion
    }
}
