// Stand-in for Android.Content.PM (Mono.Android): the package manager of this device. Installed are this app
// and the phone's own apps (browser, store, dialer, messages, e-mail, maps, settings); the installing store
// of this app is unknown (null) unless a test's own code sets PackageManager.InstallerPackageName.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
    }

    [Flags]
    public enum PackageInfoFlags
    {
        Activities = 1,
        MetaData = 128,
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; internal set; }
        public string VersionName { get; internal set; }
        public int VersionCode { get; internal set; }
        public long LongVersionCode => VersionCode;
    }

    /// <summary>Packages installed on this device and the activities that handle intents.</summary>
    public class PackageManager : Java.Lang.Object
    {
        /// <summary>An app of the phone itself and the intents it handles.</summary>
        sealed class SystemApp
        {
            public string Package;
            public string Activity;
            public Func<Intent, bool> Handles;
        }

        static readonly SystemApp[] systemApps =
        {
            new SystemApp { Package = "com.android.chrome", Activity = "com.google.android.apps.chrome.Main", Handles = intent => IsView(intent) && HasScheme(intent, "http", "https") },
            new SystemApp { Package = "com.android.vending", Activity = "com.google.android.finsky.activities.MainActivity", Handles = intent => IsView(intent) && HasScheme(intent, "market") },
            new SystemApp { Package = "com.google.android.dialer", Activity = "com.google.android.dialer.extensions.GoogleDialtactsActivity", Handles = intent => (IsView(intent) || intent.Action == Intent.ActionDial) && HasScheme(intent, "tel") },
            new SystemApp { Package = "com.google.android.apps.messaging", Activity = "com.google.android.apps.messaging.ui.conversation.LaunchConversationActivity", Handles = intent => (IsView(intent) || intent.Action == Intent.ActionSendto) && HasScheme(intent, "sms", "smsto", "mms", "mmsto") },
            new SystemApp { Package = "com.google.android.gm", Activity = "com.google.android.gm.ComposeActivityGmailExternal", Handles = intent => ((IsView(intent) || intent.Action == Intent.ActionSendto) && HasScheme(intent, "mailto")) || intent.Action == Intent.ActionSend },
            new SystemApp { Package = "com.google.android.apps.maps", Activity = "com.google.android.maps.MapsActivity", Handles = intent => IsView(intent) && HasScheme(intent, "geo", "google.navigation") },
            new SystemApp { Package = "com.android.settings", Activity = "com.android.settings.Settings", Handles = intent => intent.Action?.StartsWith("android.settings.", StringComparison.Ordinal) == true },
            new SystemApp { Package = "android", Activity = "com.android.internal.app.ChooserActivity", Handles = intent => intent.Action == Intent.ActionChooser },
        };

        internal PackageManager()
        {
        }

        /// <summary>
        /// The package name of the store that installed this app, as the device reports it. Null (unknown store,
        /// a side-loaded install) unless a test's own code sets it.
        /// </summary>
        public static string InstallerPackageName { get; set; }

        static bool IsView(Intent intent) => intent.Action == Intent.ActionView;

        static bool HasScheme(Intent intent, params string[] schemes)
        {
            string data = intent.Data?.ToString();
            int colon = data?.IndexOf(':') ?? -1;
            return colon > 0 && schemes.Contains(data.Substring(0, colon), StringComparer.OrdinalIgnoreCase);
        }

        public string GetInstallerPackageName(string packageName)
        {
            if (packageName == ActivityThread.PackageName)
                return InstallerPackageName;
            if (systemApps.Any(app => app.Package == packageName))
                return null;
            // This throws System.ArgumentException; Android throws Java's IllegalArgumentException
            // for a package that is not installed.
            throw new ArgumentException("Unknown package: " + packageName);
        }

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            // Only this app has package info here, and the flags are ignored, so the phone's own
            // apps above throw NameNotFoundException although they are installed; Android returns
            // info for any installed package.
            if (packageName != ActivityThread.PackageName)
                throw new NameNotFoundException(packageName);
            return new PackageInfo { PackageName = packageName, VersionName = ActivityThread.Manifest.VersionName, VersionCode = ActivityThread.Manifest.VersionCode };
        }

        /// <summary>The launcher intent of an installed app; null for a package that is not installed.</summary>
        public Intent GetLaunchIntentForPackage(string packageName)
        {
            if (packageName == ActivityThread.PackageName)
            {
                Type launcher = ActivityThread.FindMainLauncher();
                if (launcher == null)
                    return null;
                // The intent carries no flags here; Android's launch intent also has
                // FLAG_ACTIVITY_NEW_TASK set.
                return new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher).SetComponent(new ComponentName(ActivityThread.Application, launcher));
            }
            var app = systemApps.FirstOrDefault(candidate => candidate.Package == packageName && candidate.Package != "android");
            return app == null ? null : new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher).SetComponent(new ComponentName(app.Package, app.Activity));
        }

        /// <summary>The activity that handles the intent on this device, or null.</summary>
        internal ComponentName ResolveActivity(Intent intent)
        {
            if (intent.Component != null)
            {
                if (intent.Component.Type != null || intent.Component.PackageName == ActivityThread.PackageName)
                    return intent.Component;
                return systemApps.Any(app => app.Package == intent.Component.PackageName && app.Activity == intent.Component.ClassName) ? intent.Component : null;
            }
            if (intent.Package == null || intent.Package == ActivityThread.PackageName)
            {
                Type own = ActivityThread.FindActivityForIntent(intent);
                if (own != null)
                    return new ComponentName(ActivityThread.Application, own);
            }
            var handler = systemApps.FirstOrDefault(app => (intent.Package == null || intent.Package == app.Package) && app.Handles(intent));
            return handler == null ? null : new ComponentName(handler.Package, handler.Activity);
        }

        public class NameNotFoundException : Android.Util.AndroidException
        {
            public NameNotFoundException(string name) : base(name)
            {
            }
        }
    }
}
