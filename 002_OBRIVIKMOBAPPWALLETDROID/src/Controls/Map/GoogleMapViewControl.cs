/*
 * Wraps MapView so screens get the map as an IMapControl. GetMap stores the caller's callback and
 * asks for the map asynchronously. OnMapReady then hands that callback a new GoogleMapControl
 * around the ready map.
 */
using System;

using Android.Content;
using Android.Gms.Maps;
using Android.Runtime;
using Android.Util;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Controls.Map
{
    /// <summary>
    /// Google map view behind the app's IMapViewControl; inflated from XML. The hosting screen
    /// forwards its lifecycle to it.
    /// </summary>
    public class GoogleMapViewControl : MapView, IMapViewControl, IOnMapReadyCallback
    {
        #region Fields

        /// <summary>
        /// Replaced on each GetMap call, so only the latest callback is answered.
        /// </summary>
        private IOnMapControlReadyCallback readyCallback;
        #endregion

        #region Constructors

        public GoogleMapViewControl(Context context) : base(context)
        {
        }

        public GoogleMapViewControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public GoogleMapViewControl(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        /// <summary>
        /// Used by the runtime when it wraps an existing Java view.
        /// </summary>
        public GoogleMapViewControl(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
        #endregion

        #region Methods

        public void GetMap(IOnMapControlReadyCallback callback)
        {
            readyCallback = callback;
            GetMapAsync(this);
        }

        public void OnMapReady(GoogleMap googleMap)
        {
            // Each call creates a new GoogleMapControl, which subscribes to the map's events
            // again.
            readyCallback?.OnMapReady(new GoogleMapControl(googleMap));
        }
        #endregion
    }
}
