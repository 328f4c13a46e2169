/*
 * Map marker contract: a settable Java object tag plus a bitmap icon setter.
 */
using Android.Graphics;
using Java.Lang;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Controls.Map
{
    public interface IMarker
    {
        Object Tag { get; set; }

        void SetIcon(Bitmap icon);
    }
}
