/*
 * Gets a device position from Android's location service. On construction it seeds a best-known
 * location from the last fixes of the GPS and network providers, or of the best or first provider
 * when neither is listed. As updates arrive, it reports the first fix that is accurate enough to
 * LocationHandler and keeps less accurate fixes as candidates for the stored best. Provider
 * enable, disable and status callbacks keep ActiveProviders in step.
 */
namespace OBRIVIK.MOB.APP.WALLET.DROID.Helpers
{
    using Android.Locations;
    using Android.OS;
    using Android.Runtime;

    using Java.Lang;

    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Represents a listener for listening to location changes.
    /// </summary>
    public class LocationListener : Java.Lang.Object, ILocationListener
    {
        #region Constants

        /// <summary>
        /// This is the highest Accuracy value for which a fix is reported; Android's Accuracy grows
        /// as a fix gets less precise, so a smaller value is better.
        /// </summary>
        private const float ACCURACY = 50f;
        #endregion

        #region Fields

        private readonly object locationSync = new object();

        private Location bestLocation;

        /// <summary>
        /// Set once the handler has fired and never cleared, so each listener reports at most one
        /// location.
        /// </summary>
        private bool wasRaised;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LocationListener"/> class.
        /// </summary>
        /// <param name="manager">Location manager to be use.</param>
        /// <param name="criteria">Criteria to be use.</param>
        public LocationListener(LocationManager manager, Criteria criteria)
        {
            if (manager is null)
            {
                return;
            }

            var list = manager.GetProviders(false) ?? new List<string>();
            var listProviders = new List<string>();
            if (list.Contains(LocationManager.GpsProvider))
            {
                listProviders.Add(LocationManager.GpsProvider);
            }

            if (list.Contains(LocationManager.NetworkProvider))
            {
                listProviders.Add(LocationManager.NetworkProvider);
            }

            // Only when neither GPS nor network is listed does it fall back to the best enabled
            // provider for the criteria, and then to the first provider in any state.
            if (!listProviders.Any())
            {
                var bestProvider = manager.GetBestProvider(criteria, true) ?? list.FirstOrDefault();
                listProviders.Add(bestProvider);
            }

            foreach (var provider in listProviders)
            {
                var location = manager.GetLastKnownLocation(provider);
                // IsBetterLocation picks between the candidates; the first non-null fix is
                // compared against a null best.
                if (location != null && location.IsBetterLocation(this.bestLocation))
                {
                    this.bestLocation = location;
                }
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a location handler.
        /// </summary>
        public Action<Location> LocationHandler { get; set; }

        /// <summary>
        /// Gets providers enabled.
        /// </summary>
        public IList<string> ActiveProviders { get; private set; } = new List<string>();
        #endregion

        #region Methods

        /// <inheritdoc/>
        public void OnLocationChanged(Location location)
        {
            if (location != null && location.Accuracy <= ACCURACY)
            {
                if (this.wasRaised)
                {
                    return;
                }

                this.wasRaised = true;
                this.LocationHandler?.Invoke(location);
            }
            else
            {
                // Fixes too imprecise to report are not passed on, but they may replace the stored
                // best location, which is compared and updated under this lock.
                lock (this.locationSync)
                {
                    if (location.IsBetterLocation(this.bestLocation))
                    {
                        this.bestLocation = location;
                    }
                }
            }
        }

        /// <inheritdoc/>
        public void OnProviderDisabled(string provider)
        {
            lock (this.ActiveProviders)
            {
                this.ActiveProviders.Remove(provider);
            }
        }

        /// <inheritdoc/>
        public void OnProviderEnabled(string provider)
        {
            lock (this.ActiveProviders)
            {
                this.ActiveProviders.Add(provider);
            }
        }

        /// <inheritdoc/>
        public void OnStatusChanged(string provider, [GeneratedEnum] Availability status, Bundle extras)
        {
            // Available maps to enable and OutOfService maps to disable; any other status, such as
            // temporarily unavailable, leaves the list unchanged.
            if (status == Availability.Available)
            {
                this.OnProviderEnabled(provider);
            }

            if (status == Availability.OutOfService)
            {
                this.OnProviderDisabled(provider);
            }
        }
        #endregion
    }
}
