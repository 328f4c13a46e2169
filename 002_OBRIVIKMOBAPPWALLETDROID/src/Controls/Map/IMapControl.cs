/*
 * Defines a map control by its operations: camera moves and animations, markers, clearing, minimum
 * zoom, UI toggles, visible-region coordinates, and camera-change, marker-click and map-click
 * events. Callers work against this interface.
 */
using Android.Graphics;
using Android.OS;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Models.Dtos;
using System;
using System.Collections.Generic;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Controls.Map
{
    public interface IMapControl
    {
        bool UiSettingsMapToolbarEnabled { get; set; }

        bool UiSettingsMyLocationButtonEnabled { get; set; }

        /// <summary>
        /// Center Latitude in LatLngBounds of the VisibleRegion
        /// </summary>
        /// <value>The center latitude of visible region.</value>
        double VisibleRegionLatLngBoundsCenterLatitude { get; }

        /// <summary>
        /// Center Longitude in LatLngBounds of the VisibleRegion
        /// </summary>
        /// <value>The center longitude of visible region.</value>
        double VisibleRegionLatLngBoundsCenterLongitude { get; }

        /// <summary>
        /// Together with the far-left longitude, this gives the far-left corner of the visible
        /// region, alongside the centre values above.
        /// </summary>
        double VisibleRegionFarLeftLatitude { get; }

        double VisibleRegionFarLeftLongitude { get; }

        bool MyLocationEnabled { get; set; }

        event EventHandler<EventArgs> CameraChange;

        event EventHandler<MarkerClickEventArgs> MarkerClick;

        event EventHandler<MapClickEventArgs> MapClick;

        /// <summary>
        /// Returns an IMarker for the marker placed at the given coordinates with the given bitmap.
        /// </summary>
        IMarker AddMarker(double latitude, double longitude, Bitmap image);

        /// <summary>
        /// Takes a list of locations and a padding value, unlike the overloads below, which take a
        /// single point and a zoom.
        /// </summary>
        void AnimateCamera(IList<LocationDto> locations, int padding);

        void AnimateCamera(double latitude, double longitude, float zoom);

        /// <summary>
        /// Same as the overload above, plus an onFinish callback.
        /// </summary>
        void AnimateCamera(double latitude, double longitude, float zoom, Action onFinish);

        void Clear();

        void MoveCamera(double latitude, double longitude, float zoom);

        void SetMinZoomPreference(float minZoomPreference);
    }
}
