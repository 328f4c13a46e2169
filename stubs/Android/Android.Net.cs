// Stand-in for Android.Net (Mono.Android): Uri as the app builds it for intents and web views, and the
// connectivity manager. The device is connected unless the host (or a test) turns the network off.
using System;

namespace Android.Net
{
    #region Uri

    /// <summary>An immutable URI reference, kept exactly as written (Android does not normalise it).</summary>
    public sealed class Uri : Java.Lang.Object
    {
        readonly string text;

        Uri(string text)
        {
            this.text = text;
        }

        /// <summary>The part before the first ':' (null for a relative reference).</summary>
        public string Scheme
        {
            get
            {
                int colon = text.IndexOf(':');
                int stop = text.IndexOfAny(new[] { '/', '?', '#' });
                return colon > 0 && (stop < 0 || colon < stop) ? text.Substring(0, colon) : null;
            }
        }

        public static Uri Parse(string uriString) => new Uri(uriString ?? throw new ArgumentNullException(nameof(uriString)));

        /// <summary>"file://" and the file's absolute path; a relative path is taken from the root, the
        /// working directory of an Android app process.</summary>
        public static Uri FromFile(Java.IO.File file)
        {
            string path = file.Path;
            return new Uri("file://" + (path.StartsWith("/", StringComparison.Ordinal) ? path : "/" + path));
        }

        public override string ToString() => text;

        public override bool Equals(object obj) => obj is Uri other && other.text == text;

        public override int GetHashCode() => text.GetHashCode();
    }

    #endregion

    #region Connectivity

    /// <summary>Answers whether the device has a network.</summary>
    public class ConnectivityManager : Java.Lang.Object
    {
        internal ConnectivityManager()
        {
        }

        /// <summary>Device state: whether the phone is on a network (true unless the host turns it off).</summary>
        public static bool NetworkConnected { get; set; } = true;

        /// <summary>The default network, or null when the device has none.</summary>
        public NetworkInfo ActiveNetworkInfo => NetworkConnected ? new NetworkInfo() : null;
    }

    /// <summary>State of the device's network (a Wi-Fi connection).</summary>
    public class NetworkInfo : Java.Lang.Object
    {
        internal NetworkInfo()
        {
        }

        public bool IsAvailable => true;

        public bool IsConnected => true;

        public string TypeName => "WIFI";
    }

    #endregion
}
