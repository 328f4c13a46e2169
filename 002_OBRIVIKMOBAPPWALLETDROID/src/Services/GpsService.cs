using System;
using System.Linq;
using System.Threading.Tasks;

using Android.Content;
using Android.Locations;

using OBRIVIK.MOB.APP.WALLET.DROID.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models.Dtos;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Services
{
    /// <summary>
    /// Location from the device's location manager: the best cached fix, or a fresh fix from the
    /// GPS and network providers.
    /// </summary>
    public class GpsService : IGpsService
    {
        /// <summary>
        /// A fresh fix that does not arrive within this time fails the lookup.
        /// </summary>
        private const int LOCATION_TIMEOUT_MS = 30000;

        private static Context Context => WalletApplication.CurrentActivity;

        private static LocationManager LocationManager => (LocationManager)Context.GetSystemService(Context.LocationService);

        /// <summary>
        /// The best last known fix of the enabled providers, or null when none has one.
        /// </summary>
        public Task<LocationDto> GetLastLocationAsync()
        {
            var manager = LocationManager;
            Location bestLocation = null;

            foreach (var provider in manager.GetProviders(true) ?? Enumerable.Empty<string>())
            {
                var location = manager.GetLastKnownLocation(provider);
                if (location != null && location.IsBetterLocation(bestLocation))
                {
                    bestLocation = location;
                }
            }

            return Task.FromResult(ToLocationDto(bestLocation));
        }

        /// <summary>
        /// Waits for the first fix within the listener's accuracy; throws TimeoutException when none
        /// arrives in time.
        /// </summary>
        public async Task<LocationDto> GetLocationAsync()
        {
            var manager = LocationManager;
            var tcs = new TaskCompletionSource<Location>();
            var listener = new LocationListener(manager, null)
            {
                LocationHandler = location => tcs.TrySetResult(location)
            };

            // Updates are requested on the UI thread, whose looper delivers the callbacks.
            WalletApplication.CurrentActivity.RunOnUiThread(() =>
            {
                foreach (var provider in new[] { LocationManager.GpsProvider, LocationManager.NetworkProvider }.Where(manager.IsProviderEnabled))
                {
                    manager.RequestLocationUpdates(provider, 0, 0, listener);
                }
            });

            try
            {
                if (await Task.WhenAny(tcs.Task, Task.Delay(LOCATION_TIMEOUT_MS)).ConfigureAwait(false) != tcs.Task)
                {
                    throw new TimeoutException();
                }

                return ToLocationDto(tcs.Task.Result);
            }
            finally
            {
                manager.RemoveUpdates(listener);
            }
        }

        private static LocationDto ToLocationDto(Location location)
        {
            return location == null ? null : new LocationDto(location.Latitude, location.Longitude);
        }
    }
}
