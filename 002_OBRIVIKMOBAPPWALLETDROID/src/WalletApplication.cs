using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using AndroidX.Core.App;

using OBRIVIK.MOB.APP.WALLET.DROID.Activities;
using OBRIVIK.MOB.APP.WALLET.DROID.Helpers;
using OBRIVIK.MOB.APP.WALLET.DROID.Services;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Services;
using Plugin.IntercomService;

using IIntercomService = OBRIVIK.MOB.APP.WALLET.Services.IIntercomService;

namespace OBRIVIK.MOB.APP.WALLET.DROID
{
    /// <summary>
    /// The app process: registers the platform services, starts the core and keeps track of the
    /// current activity, the screen stack and whether the app is in the foreground.
    /// </summary>
    [Application]
    public class WalletApplication : Application, Application.IActivityLifecycleCallbacks
    {
        #region Constants

        private const string NOTIFICATION_CHANNEL_ID = "notifications";

        #endregion

        #region Properties

        /// <summary>
        /// The activity created, started or resumed last, including the splash screen, which is
        /// not a BaseActivity.
        /// </summary>
        public static Activity CurrentActivity { get; private set; }

        /// <summary>
        /// Activity types in navigation order; kept by the navigation service.
        /// </summary>
        public static List<Type> NavigationStack { get; } = new List<Type>();

        /// <summary>
        /// Set by the navigation service before each push or pop and completed by the screen
        /// once it has loaded or has been destroyed.
        /// </summary>
        public static TaskCompletionSource<bool> NavigationTask { get; set; }

        /// <summary>
        /// In the foreground while an activity of the app is resumed.
        /// </summary>
        public static AppStatus Status { get; private set; } = AppStatus.Uninitialized;

        public static Action<int, string[], Permission[]> OnRequestPermissionsResultAction { get; set; }

        /// <summary>
        /// Runs once, on the next activity resume, and is then cleared.
        /// </summary>
        public static Action OnActivityResumedAction { get; set; }

        public static FacebookHelper FacebookHelper { get; private set; }

        #endregion

        #region Constructors

        public WalletApplication(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        #endregion

        #region Methods

        public override void OnCreate()
        {
            base.OnCreate();

            RegisterActivityLifecycleCallbacks(this);

            // The chat plug-in needs the application before App.Init calls its Init.
            CrossIntercomService.Current.SetContext(this);

            FacebookHelper = new FacebookHelper();
            FacebookHelper.PrepareFacebook(this);

            App.Init(RegisterPlatformServices);

            ServiceLocator.Get<IRemoteNotificationService>().ShowNativeNotification = ShowNativeNotification;
        }

        /// <summary>
        /// Posts a push in the notification tray; tapping it opens the splash screen with the push's
        /// extras, as a push tapped while the app is in the background does.
        /// </summary>
        private void ShowNativeNotification(NotificationDto notification)
        {
            var intent = new Intent(this, typeof(SplashActivity));
            intent.PutExtra(RemoteNotificationService.KEY_TITLE, notification.Title);
            intent.PutExtra(RemoteNotificationService.KEY_BODY, notification.Body);
            intent.PutExtra(RemoteNotificationService.KEY_URL, notification.Url?.ToString());
            intent.PutExtra(RemoteNotificationService.KEY_IMAGE, notification.Multimedia);
            var pendingIntent = PendingIntent.GetActivity(this, notification.Identifier, intent, PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable);

            var notificationManager = (NotificationManager)GetSystemService(NotificationService);
            // Channels exist from Android 8; the app supports Android 6.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                notificationManager.CreateNotificationChannel(new NotificationChannel(NOTIFICATION_CHANNEL_ID, ServiceLocator.Get<IStringsService>().AppName, NotificationImportance.High));
            }

            var builder = new NotificationCompat.Builder(this, NOTIFICATION_CHANNEL_ID)
                .SetSmallIcon(Resource.Drawable.ic_notifications)
                .SetContentTitle(notification.Title)
                .SetContentText(notification.Body)
                .SetAutoCancel(true)
                .SetContentIntent(pendingIntent);
            notificationManager.Notify(notification.Identifier, builder.Build());
        }

        /// <summary>
        /// Runs inside App.Init after the core services and before the environment is read, which
        /// needs the preferences service.
        /// </summary>
        private static void RegisterPlatformServices()
        {
            ServiceLocator.Register<IPreferencesService, PreferencesServices>();
            ServiceLocator.Register<INavigationService, NavigationService>();
            ServiceLocator.Register<IHudService, HudService>();
            ServiceLocator.Register<IGeneralService, GeneralService>();
            ServiceLocator.Register<IUrlService, UrlService>();
            ServiceLocator.Register<IBiometricsService, BiometricsService>();
            ServiceLocator.Register<IDevicePermissionService, DevicePermissionService>();
            ServiceLocator.Register<IDeviceSensorService, DeviceSensorService>();
            ServiceLocator.Register<IGpsService, GpsService>();
            ServiceLocator.Register<IAnalyticsService, AnalyticsService>();
            ServiceLocator.Register<IAppStoreService, AppStoreService>();
            ServiceLocator.Register<IIntercomService, IntercomService>();
            // The session service resolves the plug-in's own interface for the sign-out on
            // inactivity.
            ServiceLocator.Register<Plugin.IntercomService.IIntercomService>(CrossIntercomService.Current);
        }

        #endregion

        #region IActivityLifecycleCallbacks

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
            CurrentActivity = activity;
        }

        public void OnActivityStarted(Activity activity)
        {
            CurrentActivity = activity;
        }

        public void OnActivityResumed(Activity activity)
        {
            CurrentActivity = activity;
            Status = AppStatus.InForeground;

            // Cleared before it runs, so an action that completes a task cannot run twice.
            var action = OnActivityResumedAction;
            OnActivityResumedAction = null;
            action?.Invoke();
        }

        public void OnActivityPaused(Activity activity)
        {
            Status = AppStatus.InBackground;
        }

        public void OnActivityStopped(Activity activity)
        {
        }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {
        }

        public void OnActivityDestroyed(Activity activity)
        {
        }

        #endregion
    }
}
