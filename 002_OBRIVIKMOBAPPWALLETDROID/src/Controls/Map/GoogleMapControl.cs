/*
 * Puts the app's map interface over a GoogleMap. The constructor subscribes once to the map's
 * camera-idle, marker-click and map-click events and re-raises them as the interface's own events
 * with plain values. Added markers are wrapped in GoogleMarker and stored by their Google marker,
 * so a click finds the same wrapper the caller got from AddMarker. Camera methods build Google
 * camera updates from latitude, longitude and zoom, or from bounds around a list of locations.
 * Clear empties both the map and that lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics;

using OBRIVIK.MOB.APP.WALLET.Models.Dtos;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Controls.Map
{
    /// <summary>
    /// The app's map operations over a Google map. A marker keeps the same IMarker for every click,
    /// until the map is cleared.
    /// </summary>
    public class GoogleMapControl : IMapControl
    {
        #region Fields

        private readonly GoogleMap map;
        /// <summary>
        /// Keyed by the Google marker the map hands back on a click; emptied only by Clear.
        /// </summary>
        private readonly Dictionary<Marker, GoogleMarker> markers = new Dictionary<Marker, GoogleMarker>();
        #endregion

        #region Constructors

        public GoogleMapControl(GoogleMap map)
        {
            this.map = map;

            // Raised when the camera stops moving, not on each frame of a move.
            map.CameraIdle += (s, e) => CameraChange?.Invoke(this, EventArgs.Empty);
            map.MarkerClick += OnMarkerClick;
            // The Google position is passed on as plain latitude and longitude.
            map.MapClick += (s, e) => MapClick?.Invoke(this, new MapClickEventArgs(e.Point.Latitude, e.Point.Longitude));
        }
        #endregion

        #region Properties

        public bool UiSettingsMapToolbarEnabled
        {
            get => map.UiSettings.MapToolbarEnabled;
            set => map.UiSettings.MapToolbarEnabled = value;
        }

        public bool UiSettingsMyLocationButtonEnabled
        {
            get => map.UiSettings.MyLocationButtonEnabled;
            set => map.UiSettings.MyLocationButtonEnabled = value;
        }

        /// <summary>
        /// Read from the projection on every access, so it follows the camera.
        /// </summary>
        public double VisibleRegionLatLngBoundsCenterLatitude => map.Projection.VisibleRegion.LatLngBounds.Center.Latitude;

        public double VisibleRegionLatLngBoundsCenterLongitude => map.Projection.VisibleRegion.LatLngBounds.Center.Longitude;

        /// <summary>
        /// The far-left corner is the top-left of the visible area.
        /// </summary>
        public double VisibleRegionFarLeftLatitude => map.Projection.VisibleRegion.FarLeft.Latitude;

        public double VisibleRegionFarLeftLongitude => map.Projection.VisibleRegion.FarLeft.Longitude;

        public bool MyLocationEnabled
        {
            get => map.MyLocationEnabled;
            set => map.MyLocationEnabled = value;
        }
        #endregion

        #region Events

        public event EventHandler<EventArgs> CameraChange;

        public event EventHandler<MarkerClickEventArgs> MarkerClick;

        public event EventHandler<MapClickEventArgs> MapClick;
        #endregion

        #region Methods

        public IMarker AddMarker(double latitude, double longitude, Bitmap image)
        {
            var marker = map.AddMarker(new MarkerOptions()
                .SetPosition(new LatLng(latitude, longitude))
                .SetIcon(BitmapDescriptorFactory.FromBitmap(image)));
            var googleMarker = new GoogleMarker(marker);
            // Stored so the click handler returns this same wrapper.
            markers[marker] = googleMarker;
            return googleMarker;
        }

        public void AnimateCamera(IList<LocationDto> locations, int padding)
        {
            // No locations means no bounds to fit, so the camera stays where it is.
            if (locations == null || !locations.Any())
            {
                return;
            }

            var builder = new LatLngBounds.Builder();
            // Every location is included, so the bounds are the smallest box around them all;
            // padding keeps the points off the edges.
            locations.ToList().ForEach(x => builder.Include(new LatLng(x.LatitudeAsDouble, x.LongitudeAsDouble)));
            map.AnimateCamera(CameraUpdateFactory.NewLatLngBounds(builder.Build(), padding));
        }

        public void AnimateCamera(double latitude, double longitude, float zoom)
        {
            map.AnimateCamera(CameraUpdateFactory.NewLatLngZoom(new LatLng(latitude, longitude), zoom));
        }

        /// <summary>
        /// A cancelled animation has ended too, so onFinish runs either way.
        /// </summary>
        public void AnimateCamera(double latitude, double longitude, float zoom, Action onFinish)
        {
            map.AnimateCamera(CameraUpdateFactory.NewLatLngZoom(new LatLng(latitude, longitude), zoom), new CancelableCallback(onFinish));
        }

        public void Clear()
        {
            // The lookup is emptied along with the map, so it holds no markers the map no longer
            // shows.
            map.Clear();
            markers.Clear();
        }

        public void MoveCamera(double latitude, double longitude, float zoom)
        {
            // Moves at once with no animation.
            map.MoveCamera(CameraUpdateFactory.NewLatLngZoom(new LatLng(latitude, longitude), zoom));
        }

        public void SetMinZoomPreference(float minZoomPreference)
        {
            map.SetMinZoomPreference(minZoomPreference);
        }

        /// <summary>
        /// The map's own handling (centring on the marker) runs unless a listener sets Handled.
        /// </summary>
        private void OnMarkerClick(object sender, GoogleMap.MarkerClickEventArgs e)
        {
            if (!markers.TryGetValue(e.Marker, out var googleMarker))
            {
                // A marker not added through AddMarker still gets a wrapper, made fresh for this
                // click and not stored.
                googleMarker = new GoogleMarker(e.Marker);
            }

            // Handled starts false, so with no listener the map's default handling runs.
            var args = new MarkerClickEventArgs(false, googleMarker);
            MarkerClick?.Invoke(this, args);
            e.Handled = args.Handled;
        }
        #endregion

        #region Classes

        private class CancelableCallback : Java.Lang.Object, GoogleMap.ICancelableCallback
        {
            private readonly Action onEnd;

            public CancelableCallback(Action onEnd)
            {
                this.onEnd = onEnd;
            }

            /// <summary>
            /// Both ends run the same action; a null action does nothing.
            /// </summary>
            public void OnCancel() => onEnd?.Invoke();

            public void OnFinish() => onEnd?.Invoke();
        }
        #endregion
    }
}
