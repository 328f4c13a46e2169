using Android.Gms.Maps.Model;
using Android.Graphics;
using Java.Lang;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Controls.Map
{
    /// <summary>
    /// A marker of the Google map seen through the app's IMarker.
    /// </summary>
    public class GoogleMarker : IMarker
    {
        public GoogleMarker(Marker marker)
        {
            Marker = marker;
        }

        public Marker Marker { get; private set; }

        public Object Tag
        {
            get => Marker.Tag;
            set => Marker.Tag = value;
        }

        public void SetIcon(Bitmap icon)
        {
            Marker.SetIcon(BitmapDescriptorFactory.FromBitmap(icon));
        }
    }
}
