// Stand-in for Android.Manifest and the framework's Android.Resource (Mono.Android): permission names and
// framework resource ids.
namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string UseBiometric = "android.permission.USE_BIOMETRIC";
            public const string UseFingerprint = "android.permission.USE_FINGERPRINT";
            public const string Vibrate = "android.permission.VIBRATE";
            public const string Internet = "android.permission.INTERNET";
        }
    }

    public static class Resource
    {
        public static class Id
        {
            /// <summary>The content frame of a window (where SetContentView puts the layout).</summary>
            public const int Content = 0x01020002;
        }
    }
}
