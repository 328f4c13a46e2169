// Stand-in for Android.Gms.Maps and Android.Gms.Maps.Model (the Google Play services maps binding,
// Xamarin.GooglePlayServices.Maps): a map view that draws no tiles. The map keeps what the app gives it (camera,
// markers, settings) and calls the app back as the real map does: map ready once the view is created, camera idle
// after each move, marker and map clicks when the host's user taps them. What the map itself works out (the visible
// region and the camera that fits bounds) comes from the camera and the view's size in the Web Mercator projection
// that the real map uses (256 dp wide world at zoom 0).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Widget;

namespace Android.Gms.Maps
{
    public interface IOnMapReadyCallback : Android.Runtime.IJavaObject
    {
        void OnMapReady(GoogleMap googleMap);
    }

    /// <summary>
    /// The map's view. Its lifecycle methods are forwarded by the hosting activity; the map is handed to
    /// GetMapAsync callbacks on the main thread once OnCreate has run.
    /// </summary>
    public class MapView : FrameLayout
    {
        readonly List<IOnMapReadyCallback> waiting = new List<IOnMapReadyCallback>();
        GoogleMap map;

        public MapView(Context context) : base(context)
        {
        }

        public MapView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public MapView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public MapView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>Host: the map once it has been created (OnCreate), or null.</summary>
        public GoogleMap Map => map;

        public void OnCreate(Bundle savedInstanceState)
        {
            map ??= new GoogleMap(this);
            var callbacks = waiting.ToList();
            waiting.Clear();
            callbacks.ForEach(Deliver);
        }

        public void OnResume()
        {
        }

        public void OnPause()
        {
        }

        public void OnDestroy() => waiting.Clear();

        public void OnLowMemory()
        {
        }

        /// <summary>The callback gets the map on the main thread, after OnCreate (at once if it has run).</summary>
        public void GetMapAsync(IOnMapReadyCallback callback)
        {
            if (map == null)
                waiting.Add(callback);
            else
                Deliver(callback);
        }

        void Deliver(IOnMapReadyCallback callback) => new Handler(Looper.MainLooper).Post(() => callback.OnMapReady(map));
    }

    /// <summary>
    /// The map: camera, markers and settings. Camera moves are reported with CameraIdle on the main thread once
    /// the camera has settled; an animation ends at once (OnFinish), or is cancelled (OnCancel) when another
    /// camera move comes first.
    /// </summary>
    public sealed class GoogleMap : Java.Lang.Object
    {
        const float MinZoom = 2f;
        const float MaxZoom = 21f;
        const double TileSize = 256;

        readonly MapView view;
        readonly List<Marker> markers = new List<Marker>();
        readonly Handler handler = new Handler(Looper.MainLooper);
        ICancelableCallback pendingAnimation;
        int cameraMoves;
        float minZoomPreference = MinZoom;

        internal GoogleMap(MapView view)
        {
            this.view = view;
            CameraPosition = new CameraPosition(new LatLng(0, 0), MinZoom);
        }

        #region App side

        public UiSettings UiSettings { get; } = new UiSettings();

        public bool MyLocationEnabled { get; set; }

        public CameraPosition CameraPosition { get; private set; }

        public Projection Projection => new Projection(ComputeVisibleRegion());

        public event EventHandler CameraIdle;

        public event EventHandler<MarkerClickEventArgs> MarkerClick;

        public event EventHandler<MapClickEventArgs> MapClick;

        public Marker AddMarker(MarkerOptions options)
        {
            var marker = new Marker(options.Position, options.Icon);
            markers.Add(marker);
            return marker;
        }

        public void Clear() => markers.Clear();

        public void SetMinZoomPreference(float minZoomPreference)
        {
            this.minZoomPreference = Math.Clamp(minZoomPreference, MinZoom, MaxZoom);
            if (CameraPosition.Zoom < this.minZoomPreference)
                MoveCamera(CameraUpdateFactory.NewLatLngZoom(CameraPosition.Target, this.minZoomPreference));
        }

        /// <summary>The camera moves at once; CameraIdle follows on the main thread.</summary>
        public void MoveCamera(CameraUpdate update)
        {
            CancelAnimation();
            CameraPosition = Resolve(update);
            int move = ++cameraMoves;
            handler.Post(() =>
            {
                if (move == cameraMoves)
                    CameraIdle?.Invoke(this, EventArgs.Empty);
            });
        }

        public void AnimateCamera(CameraUpdate update) => AnimateCamera(update, null);

        /// <summary>
        /// The camera reaches the update's position on the main thread: CameraIdle, then the callback's OnFinish;
        /// a camera move made before then cancels it (OnCancel).
        /// </summary>
        public void AnimateCamera(CameraUpdate update, ICancelableCallback callback)
        {
            CancelAnimation();
            var target = Resolve(update);
            pendingAnimation = callback;
            int move = ++cameraMoves;
            handler.Post(() =>
            {
                if (move != cameraMoves)
                    return;
                pendingAnimation = null;
                CameraPosition = target;
                CameraIdle?.Invoke(this, EventArgs.Empty);
                callback?.OnFinish();
            });
        }

        public interface ICancelableCallback : Android.Runtime.IJavaObject
        {
            void OnCancel();
            void OnFinish();
        }

        public sealed class MarkerClickEventArgs : EventArgs
        {
            public MarkerClickEventArgs(bool handled, Marker marker)
            {
                Handled = handled;
                Marker = marker;
            }

            public bool Handled { get; set; }

            public Marker Marker { get; }
        }

        public sealed class MapClickEventArgs : EventArgs
        {
            public MapClickEventArgs(LatLng point)
            {
                Point = point;
            }

            public LatLng Point { get; }
        }

        #endregion

        #region Host side

        /// <summary>Host: the markers on the map, oldest first.</summary>
        public IReadOnlyList<Marker> Markers => markers.ToList();

        /// <summary>Host: the user drags the map until this point is at the centre (main thread).</summary>
        public void Drag(double latitude, double longitude) => Looper.MainLooper.Invoke(() =>
            MoveCamera(CameraUpdateFactory.NewLatLngZoom(new LatLng(latitude, longitude), CameraPosition.Zoom)));

        /// <summary>
        /// Host: the user taps a marker (main thread). Unless the app handles the click, the map centres the
        /// marker, as the real map does.
        /// </summary>
        public void TapMarker(Marker marker) => Looper.MainLooper.Invoke(() =>
        {
            if (!markers.Contains(marker))
                throw new InvalidOperationException("The marker is not on the map");
            var click = new MarkerClickEventArgs(false, marker);
            MarkerClick?.Invoke(this, click);
            if (!click.Handled)
                AnimateCamera(CameraUpdateFactory.NewLatLngZoom(marker.Position, CameraPosition.Zoom));
        });

        /// <summary>Host: the user taps the map where there is no marker (main thread).</summary>
        public void TapMap(double latitude, double longitude) => Looper.MainLooper.Invoke(() =>
            MapClick?.Invoke(this, new MapClickEventArgs(new LatLng(latitude, longitude))));

        #endregion

        #region Projection

        void CancelAnimation()
        {
            var cancelled = pendingAnimation;
            pendingAnimation = null;
            if (cancelled != null)
                handler.Post(cancelled.OnCancel);
        }

        /// <summary>The view's size in dp (the map draws in dp, 256 dp per tile).</summary>
        (double Width, double Height) SizeInDp()
        {
            float density = view.Resources.DisplayMetrics.Density;
            return (view.Width / density, view.Height / density);
        }

        CameraPosition Resolve(CameraUpdate update)
        {
            if (update.Bounds == null)
                return new CameraPosition(update.Target, Math.Clamp(update.Zoom, minZoomPreference, MaxZoom));

            if (view.Width == 0 || view.Height == 0)
                throw new Java.Lang.IllegalStateException("Map size can't be 0. Most likely, layout has not yet occured for the map view.");
            float density = view.Resources.DisplayMetrics.Density;
            var (width, height) = SizeInDp();
            double padding = update.Padding / density;
            var southwest = ToWorld(update.Bounds.Southwest);
            var northeast = ToWorld(update.Bounds.Northeast);
            double spanX = northeast.X >= southwest.X ? northeast.X - southwest.X : TileSize - southwest.X + northeast.X;
            double spanY = southwest.Y - northeast.Y;
            double zoomX = spanX <= 0 ? MaxZoom : Math.Log2(Math.Max(1, width - 2 * padding) / spanX);
            double zoomY = spanY <= 0 ? MaxZoom : Math.Log2(Math.Max(1, height - 2 * padding) / spanY);
            var center = FromWorld(southwest.X + spanX / 2, (southwest.Y + northeast.Y) / 2);
            return new CameraPosition(center, (float)Math.Clamp(Math.Min(zoomX, zoomY), minZoomPreference, MaxZoom));
        }

        VisibleRegion ComputeVisibleRegion()
        {
            var (width, height) = SizeInDp();
            double scale = Math.Pow(2, CameraPosition.Zoom);
            var center = ToWorld(CameraPosition.Target);
            double halfWidth = width / 2 / scale, halfHeight = height / 2 / scale;
            var farLeft = FromWorld(center.X - halfWidth, center.Y - halfHeight);
            var farRight = FromWorld(center.X + halfWidth, center.Y - halfHeight);
            var nearLeft = FromWorld(center.X - halfWidth, center.Y + halfHeight);
            var nearRight = FromWorld(center.X + halfWidth, center.Y + halfHeight);
            return new VisibleRegion(nearLeft, nearRight, farLeft, farRight, new LatLngBounds(nearLeft, farRight));
        }

        /// <summary>World coordinates at zoom 0 (0..256 dp), x to the east, y to the south.</summary>
        static (double X, double Y) ToWorld(LatLng point)
        {
            double sin = Math.Sin(point.Latitude * Math.PI / 180);
            return ((point.Longitude + 180) / 360 * TileSize,
                (0.5 - Math.Log((1 + sin) / (1 - sin)) / (4 * Math.PI)) * TileSize);
        }

        static LatLng FromWorld(double x, double y)
        {
            double latitude = Math.Atan(Math.Sinh(Math.PI * (1 - 2 * y / TileSize))) * 180 / Math.PI;
            return new LatLng(latitude, x / TileSize * 360 - 180);
        }

        #endregion
    }

    public sealed class UiSettings : Java.Lang.Object
    {
        internal UiSettings()
        {
        }

        public bool MapToolbarEnabled { get; set; } = true;

        public bool MyLocationButtonEnabled { get; set; } = true;
    }

    public sealed class Projection : Java.Lang.Object
    {
        internal Projection(VisibleRegion visibleRegion)
        {
            VisibleRegion = visibleRegion;
        }

        public VisibleRegion VisibleRegion { get; }
    }

    /// <summary>A camera move: to a target and zoom, or to fit bounds with padding (pixels).</summary>
    public sealed class CameraUpdate : Java.Lang.Object
    {
        internal CameraUpdate(LatLng target, float zoom, LatLngBounds bounds, int padding)
        {
            Target = target;
            Zoom = zoom;
            Bounds = bounds;
            Padding = padding;
        }

        internal LatLng Target { get; }
        internal float Zoom { get; }
        internal LatLngBounds Bounds { get; }
        internal int Padding { get; }
    }

    public static class CameraUpdateFactory
    {
        public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom) => new CameraUpdate(latLng, zoom, null, 0);

        public static CameraUpdate NewLatLngBounds(LatLngBounds bounds, int padding) => new CameraUpdate(null, 0, bounds, padding);
    }
}

namespace Android.Gms.Maps.Model
{
    /// <summary>A point: latitude clamped to ±90, longitude wrapped into [-180, 180).</summary>
    public sealed class LatLng : Java.Lang.Object
    {
        public LatLng(double latitude, double longitude)
        {
            Latitude = Math.Clamp(latitude, -90, 90);
            Longitude = longitude >= -180 && longitude < 180 ? longitude : ((longitude - 180) % 360 + 360) % 360 - 180;
        }

        public double Latitude { get; }

        public double Longitude { get; }

        public override string ToString() => $"lat/lng: ({Latitude},{Longitude})";
    }

    public sealed class LatLngBounds : Java.Lang.Object
    {
        public LatLngBounds(LatLng southwest, LatLng northeast)
        {
            Southwest = southwest;
            Northeast = northeast;
        }

        public LatLng Southwest { get; }

        public LatLng Northeast { get; }

        /// <summary>Midway in latitude and in longitude (eastwards from the south-west corner).</summary>
        public LatLng Center
        {
            get
            {
                double east = Northeast.Longitude >= Southwest.Longitude ? Northeast.Longitude : Northeast.Longitude + 360;
                return new LatLng((Southwest.Latitude + Northeast.Latitude) / 2, (Southwest.Longitude + east) / 2);
            }
        }

        /// <summary>The smallest bounds holding every included point.</summary>
        public sealed class Builder : Java.Lang.Object
        {
            readonly List<LatLng> points = new List<LatLng>();

            public Builder Include(LatLng point)
            {
                points.Add(point);
                return this;
            }

            public LatLngBounds Build()
            {
                if (points.Count == 0)
                    throw new Java.Lang.IllegalStateException("no included points");
                return new LatLngBounds(new LatLng(points.Min(p => p.Latitude), points.Min(p => p.Longitude)),
                    new LatLng(points.Max(p => p.Latitude), points.Max(p => p.Longitude)));
            }
        }
    }

    public sealed class VisibleRegion : Java.Lang.Object
    {
        public VisibleRegion(LatLng nearLeft, LatLng nearRight, LatLng farLeft, LatLng farRight, LatLngBounds latLngBounds)
        {
            NearLeft = nearLeft;
            NearRight = nearRight;
            FarLeft = farLeft;
            FarRight = farRight;
            LatLngBounds = latLngBounds;
        }

        public LatLng NearLeft { get; }
        public LatLng NearRight { get; }
        public LatLng FarLeft { get; }
        public LatLng FarRight { get; }
        public LatLngBounds LatLngBounds { get; }
    }

    public sealed class CameraPosition : Java.Lang.Object
    {
        public CameraPosition(LatLng target, float zoom)
        {
            Target = target;
            Zoom = zoom;
        }

        public LatLng Target { get; }

        public float Zoom { get; }
    }

    public sealed class BitmapDescriptor : Java.Lang.Object
    {
        internal BitmapDescriptor(Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        /// <summary>Host: the image drawn for the marker.</summary>
        public Bitmap Bitmap { get; }
    }

    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor FromBitmap(Bitmap image) => new BitmapDescriptor(image);
    }

    public sealed class MarkerOptions : Java.Lang.Object
    {
        public LatLng Position { get; private set; }

        public BitmapDescriptor Icon { get; private set; }

        public MarkerOptions SetPosition(LatLng latLng)
        {
            Position = latLng;
            return this;
        }

        public MarkerOptions SetIcon(BitmapDescriptor icon)
        {
            Icon = icon;
            return this;
        }
    }

    public sealed class Marker : Java.Lang.Object
    {
        internal Marker(LatLng position, BitmapDescriptor icon)
        {
            Position = position;
            Icon = icon;
        }

        public LatLng Position { get; }

        public Java.Lang.Object Tag { get; set; }

        /// <summary>Host: the marker's current image.</summary>
        public BitmapDescriptor Icon { get; private set; }

        public void SetIcon(BitmapDescriptor icon) => Icon = icon;

        public override string ToString() => $"Marker {Position} tag {Tag}";
    }
}
