// Stand-in for Android.Locations (Mono.Android): the location manager of the device. Its providers are on;
// fixes come only from the host (LocationManager.SetLocation), as the phone's user moving around would
// give them, and go to the listeners on the looper they registered from.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;

namespace Android.Locations
{
    /// <summary>A geographic fix.</summary>
    public class Location : Java.Lang.Object
    {
        public Location(string provider)
        {
            Provider = provider;
        }

        public Location(Location location)
        {
            Provider = location.Provider;
            Latitude = location.Latitude;
            Longitude = location.Longitude;
            Accuracy = location.Accuracy;
            Time = location.Time;
        }

        public string Provider { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        /// <summary>Estimated horizontal accuracy in metres.</summary>
        public float Accuracy { get; set; }

        /// <summary>UTC time of the fix in milliseconds since 1970.</summary>
        public long Time { get; set; }

        public override string ToString() => $"Location[{Provider} {Latitude:0.000000},{Longitude:0.000000} acc={Accuracy}]";

        /// <summary>
        /// The distance in metres between two points along the Earth's surface (great circle on a sphere of the
        /// Earth's mean radius), written to results[0].
        /// </summary>
        public static void DistanceBetween(double startLatitude, double startLongitude, double endLatitude, double endLongitude, float[] results)
        {
            if (results == null || results.Length < 1)
                throw new ArgumentException("results is null or has length < 1");
            const double earthRadius = 6371008.8;
            double ToRadians(double degrees) => degrees * Math.PI / 180;
            double halfLatitude = ToRadians(endLatitude - startLatitude) / 2;
            double halfLongitude = ToRadians(endLongitude - startLongitude) / 2;
            double a = Math.Sin(halfLatitude) * Math.Sin(halfLatitude)
                + Math.Cos(ToRadians(startLatitude)) * Math.Cos(ToRadians(endLatitude)) * Math.Sin(halfLongitude) * Math.Sin(halfLongitude);
            results[0] = (float)(2 * earthRadius * Math.Asin(Math.Min(1, Math.Sqrt(a))));
        }
    }

    /// <summary>Requirements for choosing a provider.</summary>
    public class Criteria : Java.Lang.Object
    {
    }

    public enum Availability
    {
        OutOfService = 0,
        TemporarilyUnavailable = 1,
        Available = 2,
    }

    public interface ILocationListener : Android.Runtime.IJavaObject
    {
        void OnLocationChanged(Location location);
        void OnProviderDisabled(string provider);
        void OnProviderEnabled(string provider);
        void OnStatusChanged(string provider, Availability status, Bundle extras);
    }

    /// <summary>The device's location service.</summary>
    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        public const string NetworkProvider = "network";
        public const string PassiveProvider = "passive";

        static readonly object gate = new object();
        static readonly string[] providers = { PassiveProvider, GpsProvider, NetworkProvider };
        static readonly HashSet<string> disabled = new HashSet<string>();
        static readonly Dictionary<string, Location> lastKnown = new Dictionary<string, Location>();
        static readonly List<(string Provider, ILocationListener Listener, Handler Handler)> requests = new List<(string, ILocationListener, Handler)>();

        internal LocationManager()
        {
        }

        #region App side

        public IList<string> AllProviders => providers.ToList();

        public IList<string> GetProviders(bool enabledOnly)
        {
            lock (gate)
                return providers.Where(provider => !enabledOnly || !disabled.Contains(provider)).ToList();
        }

        /// <summary>The most accurate provider (GPS first), or null when none qualifies.</summary>
        public string GetBestProvider(Criteria criteria, bool enabledOnly) =>
            new[] { GpsProvider, NetworkProvider, PassiveProvider }.FirstOrDefault(provider => !enabledOnly || IsProviderEnabled(provider));

        public bool IsProviderEnabled(string provider)
        {
            if (!providers.Contains(provider))
                throw new ArgumentException("provider doesn't exist: " + provider);
            lock (gate)
                return !disabled.Contains(provider);
        }

        /// <summary>The provider's latest fix, or null when it has none or is off.</summary>
        public Location GetLastKnownLocation(string provider)
        {
            lock (gate)
                return !disabled.Contains(provider) && provider != null && lastKnown.TryGetValue(provider, out var location) ? new Location(location) : null;
        }

        /// <summary>Sends the provider's next fixes to the listener, on the calling thread's looper (the main one when it has none).</summary>
        public void RequestLocationUpdates(string provider, long minTimeMs, float minDistanceM, ILocationListener listener)
        {
            if (!providers.Contains(provider))
                throw new ArgumentException("provider doesn't exist: " + provider);
            var handler = new Handler(Looper.MyLooper() ?? Looper.MainLooper);
            lock (gate)
                requests.Add((provider, listener, handler));
        }

        public void RemoveUpdates(ILocationListener listener)
        {
            lock (gate)
                requests.RemoveAll(request => request.Listener == listener);
        }

        #endregion

        #region Host side

        /// <summary>
        /// Host: the device gets a fix here (from GPS when it is on, otherwise from the network provider); it
        /// becomes the last known location and goes to the listeners of that provider and of the passive one.
        /// Does nothing when both are off.
        /// </summary>
        public static void SetLocation(double latitude, double longitude, float accuracy = 10f)
        {
            List<(string Provider, ILocationListener Listener, Handler Handler)> targets;
            Location fix;
            lock (gate)
            {
                string provider = !disabled.Contains(GpsProvider) ? GpsProvider : !disabled.Contains(NetworkProvider) ? NetworkProvider : null;
                if (provider == null)
                    return;
                fix = new Location(provider) { Latitude = latitude, Longitude = longitude, Accuracy = accuracy, Time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() };
                lastKnown[provider] = fix;
                lastKnown[PassiveProvider] = fix;
                targets = requests.Where(request => request.Provider == provider || request.Provider == PassiveProvider).ToList();
            }
            foreach (var target in targets)
                target.Handler.Post(() => target.Listener.OnLocationChanged(new Location(fix)));
        }

        /// <summary>Host: the user turns a provider on or off in the system settings; its listeners are told.</summary>
        public static void SetProviderEnabled(string provider, bool enabled)
        {
            List<(string Provider, ILocationListener Listener, Handler Handler)> targets;
            lock (gate)
            {
                if (enabled ? !disabled.Remove(provider) : !disabled.Add(provider))
                    return;
                targets = requests.Where(request => request.Provider == provider).ToList();
            }
            foreach (var target in targets)
                target.Handler.Post(() =>
                {
                    if (enabled)
                        target.Listener.OnProviderEnabled(provider);
                    else
                        target.Listener.OnProviderDisabled(provider);
                });
        }

        #endregion
    }
}
