/*
 * Reports and requests GPS state on Android through the current activity, and looks up the device
 * location. Sensor values other than Gps throw NotSupportedException in both public sensor
 * methods. GetDeviceLocationAsync asks IGpsService for the last known location, then a fresh fix
 * if that is null. If either lookup throws, it returns the map's default coordinates.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Locations;
using Android.Provider;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Models.Dtos;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.ViewModels;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Services
{
    public class DeviceSensorService : IDeviceSensorService
    {
        /// <summary>
        /// Resolved on every access, so each call uses whichever activity WalletApplication holds
        /// at that moment.
        /// </summary>
        private static Context Context => WalletApplication.CurrentActivity;

        #region Public Methods

        public bool IsActive(DeviceSensor sensor)
        {
            // Only Gps is handled; any other value throws instead of reporting the sensor as
            // inactive.
            return sensor switch
            {
                DeviceSensor.Gps => IsGpsActive(),
                _ => throw new NotSupportedException()
            };
        }

        public async Task RequestActivateAsync(DeviceSensor sensor)
        {
            switch (sensor)
            {
                case DeviceSensor.Gps:
                    await RequestActivateGpsAsync().ConfigureAwait(false);
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        public async Task<LocationDto> GetDeviceLocationAsync()
        {
            var gpsService = ServiceLocator.Get<IGpsService>();
            try
            {
                // The fresh lookup runs only when the last known location is null.
                return await gpsService.GetLastLocationAsync().ConfigureAwait(true) ??
                       await gpsService.GetLocationAsync().ConfigureAwait(true);
            }
            catch
            {
                // Exceptions from either lookup are swallowed, so the catch path always hands back
                // the default coordinates.
                return new LocationDto(MapViewModel.DEFAULT_LATITUDE, MapViewModel.DEFAULT_LONGITUDE);
            }
        }

        #endregion

        #region Location

        private static bool IsGpsActive()
        {
            var locationManager = (LocationManager)Context.GetSystemService(Context.LocationService);

            return locationManager.IsProviderEnabled(LocationManager.GpsProvider);
        }

        private static async Task RequestActivateGpsAsync()
        {
            var tcs = new TaskCompletionSource<bool>();
            Task.Run(() =>
            {
                // The settings screen returns no result, so completion is tied to the next call of
                // OnActivityResumedAction. The false result carries no meaning.
                WalletApplication.OnActivityResumedAction = () =>
                {
                    tcs.SetResult(false);
                };
                Context.StartActivity(new Intent(Settings.ActionLocationSourceSettings));
            }).GetAwaiter();

            // Awaits only the resume signal, so callers must call IsActive again to learn whether
            // GPS was enabled.
            await tcs.Task.ConfigureAwait(true);
        }

        #endregion
    }
}
