/*
 * Serves as the launcher activity and decides how the app starts. If a session is open and the
 * launching intent carries a notification title and body, it saves that notification, marks it to
 * be shown, and starts navigation straight away without drawing the splash layout. Otherwise it
 * shows the splash layout, and navigation starts when the Lottie animation ends, through the
 * IAnimatorListener callbacks. OnNewIntent runs the same notification check for intents delivered
 * to an existing instance. Before navigation starts, an app-store installation check can stop the
 * app with an alert.
 */
using System;
using System.Threading.Tasks;
using Android.Animation;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using AndroidX.Activity;
using AndroidX.VectorDrawable.Graphics.Drawable;
using Com.Airbnb.Lottie;
using OBRIVIK.MOB.APP.WALLET.DROID.Helpers;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Services;
using FFImageLoading;
using FFImageLoading.Svg.Platform;
using FFImageLoading.Work;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Activities
{
    [Activity(Theme = "@style/Obrivik.Mob.App.Wallet.SplashTheme", ScreenOrientation = ScreenOrientation.Portrait, MainLauncher = true, Name = "veltalix.mx.mobile.services.SplashActivity")]
    [IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable }, DataScheme = "miticketwallet")]
    public class SplashActivity : ComponentActivity, Animator.IAnimatorListener
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // A handled notification has already started navigation, so the splash layout and
            // animation are skipped.
            if (HasNotification(Intent))
            {
                return;
            }

            SetContentView(Resource.Layout.activity_splash);

            // When RootChecker reports the device as rooted, the activity is asked to finish.
            if (RootChecker.IsRooted(this))
            {
                Finish();
            }

            ImageView imageView = FindViewById<ImageView>(Resource.Id.imageView);
            // Loads a bundled SVG into the image view, rendered through SvgDataResolver at 24 by
            // 24.
            ImageService.Instance.LoadFileFromApplicationBundle("tutorial_add_card_step_1_es.svg")
                       .WithCustomDataResolver(new SvgDataResolver(24, 24))
                       .Into(imageView);

            LottieAnimationView animationLottieAnimationView = FindViewById<LottieAnimationView>(Resource.Id.animationLottieAnimationView);
            // Registers this activity as the listener, so the end of the animation triggers
            // navigation.
            animationLottieAnimationView.AddAnimatorListener(this);
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            // The result is ignored here. A matching intent still saves the notification and
            // restarts navigation.
            HasNotification(intent);
        }

        private bool HasNotification(Intent intent)
        {
            bool hasNotification = false;

            // Requires an open session and extras on the intent. Missing keys default to empty
            // strings, so a notification needs a non-empty title and a non-empty body. The URL and
            // image may be empty.
            if (ServiceLocator.Get<ISessionService>().IsOpen() && intent?.Extras != null)
            {
                string title = intent.GetStringExtra(RemoteNotificationService.KEY_TITLE, string.Empty);
                string message = intent.GetStringExtra(RemoteNotificationService.KEY_BODY, string.Empty);

                if (!string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(message))
                {
                    string urlString = intent.GetStringExtra(RemoteNotificationService.KEY_URL, string.Empty);
                    string image = intent.GetStringExtra(RemoteNotificationService.KEY_IMAGE, string.Empty);

                    var notification = new NotificationDto
                    {
                        Identifier = Guid.NewGuid().GetHashCode(),
                        Title = title,
                        Body = message,
                        Date = DateTime.Now,
                        Type = NotificationType.AllUsersWithPromotion,
                        Url = urlString.ToUri(),
                        Multimedia = image
                    };

                    NotificationManager notificationManager = (NotificationManager)GetSystemService(NotificationService);
                    // Hands the service a delegate that clears every notification this app has
                    // posted, for it to call when it chooses.
                    ServiceLocator.Get<IRemoteNotificationService>().HideNativeNotifications = notificationManager.CancelAll;
                    ServiceLocator.Get<IRemoteNotificationService>().SaveNotificationAsync(notification);
                    ServiceLocator.Get<IRemoteNotificationService>().ShowNotificationsView = true;
                    ServiceLocator.Get<IRemoteNotificationService>().NotificationToShow = notification.Identifier;

                    // Navigation is started without waiting for it to finish.
                    InitNavigationAsync().GetAwaiter();
                    hasNotification = true;
                }
            }

            return hasNotification;
        }

        public void OnAnimationCancel(Animator animation)
        {

        }

        public void OnAnimationEnd(Animator animation)
        {
            // This is the only animator callback that acts. The cancel, repeat and start callbacks
            // are left empty.
            InitNavigationAsync().GetAwaiter();
        }

        public void OnAnimationRepeat(Animator animation)
        {

        }

        public void OnAnimationStart(Animator animation)
        {

        }

        private async Task InitNavigationAsync()
        {
            IAppStoreService appStoreService = ServiceLocator.Get<IAppStoreService>();

            if (!appStoreService.IsInstalledCorrectly)
            {
                // ConfigureAwait(true) brings the code back to the UI context after the alert, so
                // Finish runs there once the alert has been shown.
                await ServiceLocator.Get<IHudService>().ShowAlertAsync(appStoreService.BadInstallationMessage).ConfigureAwait(true);

                Finish();
            }
            else
            {
                await ServiceLocator.Get<INavigationService>().InitAsync().ConfigureAwait(true);
            }
        }
    }
}
