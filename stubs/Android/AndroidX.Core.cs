// Stand-in for AndroidX.Core (Xamarin.AndroidX.Core): the compat helpers the app calls; they answer from the
// device runtime (permission state, resources) as the platform calls they wrap do.
using Android.Content;
using Android.Content.PM;
using Android.Graphics;

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        /// <summary>The runtime's permission state for this app.</summary>
        public static Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);

        public static Android.Graphics.Drawables.Drawable GetDrawable(Context context, int id) => context.Resources.GetDrawable(id, context.Theme);
    }
}

namespace AndroidX.Core.Content.Resources
{
    public static class ResourcesCompat
    {
        public static Typeface GetFont(Context context, int id) => context.Resources.GetFont(id);
    }
}

namespace AndroidX.Core.Graphics.Drawable
{
    public static class DrawableCompat
    {
        /// <summary>The drawable itself: on this platform level every drawable takes a tint.</summary>
        public static Android.Graphics.Drawables.Drawable Wrap(Android.Graphics.Drawables.Drawable drawable) => drawable;

        public static void SetTint(Android.Graphics.Drawables.Drawable drawable, int tint) => drawable.SetTint(tint);
    }
}

namespace AndroidX.Core.Hardware.Fingerprint
{
    public class FingerprintManagerCompat : Java.Lang.Object
    {
        FingerprintManagerCompat()
        {
        }

        public static FingerprintManagerCompat From(Context context) => new FingerprintManagerCompat();

        public bool IsHardwareDetected => Android.Hardware.FingerprintSensor.HardwareDetected;

        public bool HasEnrolledFingerprints => Android.Hardware.FingerprintSensor.HasEnrolledFingerprints;
    }
}

namespace AndroidX.Core.App
{
    public static class NotificationCompat
    {
        /// <summary>Builds a notification for the tray from what the app sets.</summary>
        public class Builder : Java.Lang.Object
        {
            string title, text;
            Android.App.PendingIntent contentIntent;
            bool autoCancel;

            /// <summary>
            /// The context and channel id are ignored in this stub, unlike AndroidX, whose builder
            /// keeps the channel id for the notification it builds.
            /// </summary>
            public Builder(Context context, string channelId)
            {
            }

            /// <summary>
            /// The icon is dropped in this stub, unlike AndroidX, which sets it as the
            /// notification's small icon.
            /// </summary>
            public Builder SetSmallIcon(int icon) => this;

            public Builder SetContentTitle(string title)
            {
                this.title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                this.text = text;
                return this;
            }

            public Builder SetContentIntent(Android.App.PendingIntent intent)
            {
                contentIntent = intent;
                return this;
            }

            public Builder SetAutoCancel(bool autoCancel)
            {
                this.autoCancel = autoCancel;
                return this;
            }

            public Android.App.Notification Build() => new Android.App.Notification(title, text, contentIntent, autoCancel);
        }
    }
}
