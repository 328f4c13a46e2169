using Android.App;
using Android.OS;

using Firebase.Messaging;

using OBRIVIK.MOB.APP.WALLET.Services;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Services
{
    /// <summary>
    /// The app's Firebase messaging service: hands each push that reaches the app, with whether the
    /// app is in the foreground, and each new push token to the notification service.
    /// </summary>
    [Service(Name = "veltalix.mx.mobile.services.WalletMessagingService", Exported = false)]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class WalletMessagingService : FirebaseMessagingService
    {
        #region FirebaseMessagingService

        /// <summary>
        /// Firebase calls this on a worker thread; the push is handled on the main thread because
        /// the open screens follow the notification service's changes.
        /// </summary>
        public override void OnMessageReceived(RemoteMessage message)
        {
            base.OnMessageReceived(message);
            new Handler(Looper.MainLooper).Post(() =>
                ServiceLocator.Get<IRemoteNotificationService>().OnReceived(message.Data, WalletApplication.Status));
        }

        public override void OnNewToken(string token)
        {
            base.OnNewToken(token);
            ServiceLocator.Get<IRemoteNotificationService>().OnNewToken(token);
        }

        #endregion
    }
}
