// Stand-in for Firebase Cloud Messaging's Android binding (Xamarin.Firebase.Messaging) and for the push server on the
// other end. The app's messaging service (its service whose [IntentFilter] takes com.google.firebase.MESSAGING_EVENT)
// gets a registration token at the app's first start (kept in the app's data, as Firebase keeps it) and, on a worker
// thread, each notification message that arrives while the app is in the foreground. In the background, or with the
// app closed, the system shows the message in the notification tray instead, as Firebase does for notification
// messages; tapping it there starts the app's launcher activity with the message's data as extras.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;

namespace Firebase.Messaging
{
    /// <summary>The base of the app's messaging service.</summary>
    public class FirebaseMessagingService : Service
    {
        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }

        public virtual void OnNewToken(string token)
        {
        }
    }

    /// <summary>A message delivered to the app: its data payload.</summary>
    public class RemoteMessage : Java.Lang.Object
    {
        internal RemoteMessage(IDictionary<string, string> data)
        {
            Data = data;
        }

        public IDictionary<string, string> Data { get; }
    }

    /// <summary>The push server's side: sends notification messages to the app on this device.</summary>
    public static class CloudMessaging
    {
        const string MESSAGING_EVENT = "com.google.firebase.MESSAGING_EVENT";
        const string PREFERENCES = "com.google.android.gms.appid";
        const string TOKEN = "token";

        static int lastId;

        /// <summary>The registration token of the app on this device; null before its first start or after its data is cleared.</summary>
        public static string Token => SharedPreferences.Get(PREFERENCES).GetString(TOKEN, null);

        /// <summary>At the app's first start the device registers it for pushes and hands its messaging service the token.</summary>
        internal static void OnAppStarted()
        {
            if (Token != null)
                return;
            string token = Guid.NewGuid().ToString("N");
            SharedPreferences.Get(PREFERENCES).Edit().PutString(TOKEN, token).Commit();
            RunService(service => service.OnNewToken(token));
        }

        /// <summary>
        /// Sends a notification message (the title and body to show, the data for the app). An app with a resumed activity
        /// gets it in its messaging service; otherwise it goes to the tray. An app with no token gets nothing.
        /// </summary>
        public static void Send(string title, string body, IDictionary<string, string> data)
        {
            if (Token == null)
                return;
            bool inForeground = Looper.MainLooper.Invoke(() =>
                ActivityThread.OutsideAppInFront == null && ActivityThread.CurrentActivity?.LifecycleState == Activity.State.Resumed);
            if (inForeground)
            {
                RunService(service => service.OnMessageReceived(new RemoteMessage(new Dictionary<string, string>(data))));
                return;
            }
            var launch = new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher).AddFlags(ActivityFlags.ClearTop);
            launch.SetComponent(new ComponentName(ActivityThread.PackageName, ActivityThread.FindMainLauncher().FullName));
            foreach (var pair in data)
                launch.PutExtra(pair.Key, pair.Value);
            var contentIntent = PendingIntent.GetActivity(ActivityThread.Application, 0, launch, PendingIntentFlags.Immutable);
            var manager = (NotificationManager)ActivityThread.Application.GetSystemService(Context.NotificationService);
            manager.Notify(Interlocked.Increment(ref lastId), new Notification(title, body, contentIntent, true));
        }

        /// <summary>Creates the app's messaging service and runs the call on a worker thread, as Firebase does; returns when it has.</summary>
        static void RunService(Action<FirebaseMessagingService> call)
        {
            Type type = ActivityThread.AppAssembly?.GetTypes().FirstOrDefault(candidate => typeof(FirebaseMessagingService).IsAssignableFrom(candidate) &&
                candidate.GetCustomAttributes<IntentFilterAttribute>().Any(filter => filter.Actions.Contains(MESSAGING_EVENT)));
            if (type == null)
                return;
            var worker = new Thread(() => call((FirebaseMessagingService)Activator.CreateInstance(type)));
            worker.Start();
            worker.Join();
        }
    }
}
