// Stand-in for Android.Provider (Mono.Android): the system settings the app reads or opens.
using System;
using System.Security.Cryptography;
using System.Text;
using Android.Content;

namespace Android.Provider
{
    public sealed class Settings : Java.Lang.Object
    {
        /// <summary>Intent action of the system screen where the user turns location on.</summary>
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";

        Settings()
        {
        }

        /// <summary>Secure system settings (read-only for apps).</summary>
        public sealed class Secure : Java.Lang.Object
        {
            public const string AndroidId = "android_id";

            /// <summary>This device's id: 16 hex digits, fixed for the machine the device runs on.</summary>
            static readonly string deviceId = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).Substring(0, 16).ToLowerInvariant();

            Secure()
            {
            }

            /// <summary>The value of a secure setting, or null for a setting this device does not have.</summary>
            public static string GetString(ContentResolver resolver, string name) => name == AndroidId ? deviceId : null;
        }
    }
}
