using System.IO;
using System.Linq;

using Android.Content;
using Android.OS;

namespace OBRIVIK.MOB.APP.WALLET.DROID
{
    /// <summary>
    /// Tells whether the device is rooted: a build signed with test keys, an su binary on one of
    /// the usual paths, or an installed root manager app.
    /// </summary>
    public static class RootChecker
    {
        private const string TEST_KEYS = "test-keys";

        private static readonly string[] SU_PATHS =
        {
            "/system/app/Superuser.apk",
            "/sbin/su",
            "/system/bin/su",
            "/system/xbin/su",
            "/data/local/xbin/su",
            "/data/local/bin/su",
            "/system/sd/xbin/su",
            "/system/bin/failsafe/su",
            "/data/local/su",
            "/su/bin/su"
        };

        private static readonly string[] ROOT_MANAGER_PACKAGES =
        {
            "com.topjohnwu.magisk",
            "eu.chainfire.supersu",
            "com.noshufou.android.su",
            "com.koushikdutta.superuser"
        };

        public static bool IsRooted(Context context)
        {
            return IsSignedWithTestKeys() || HasSuBinary() || HasRootManager(context);
        }

        private static bool IsSignedWithTestKeys()
        {
            return Build.Tags?.Contains(TEST_KEYS) ?? false;
        }

        private static bool HasSuBinary()
        {
            return SU_PATHS.Any(File.Exists);
        }

        /// <summary>
        /// A package with a launch intent is installed.
        /// </summary>
        private static bool HasRootManager(Context context)
        {
            return context?.PackageManager != null &&
                   ROOT_MANAGER_PACKAGES.Any(package => context.PackageManager.GetLaunchIntentForPackage(package) != null);
        }
    }
}
