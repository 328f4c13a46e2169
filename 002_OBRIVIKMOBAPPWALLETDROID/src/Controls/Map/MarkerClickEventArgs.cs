/*
 * Carries the clicked marker to handlers; Handled stays writable so a handler can report that it
 * consumed the click.
 */
using System;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Controls.Map
{
    public class MarkerClickEventArgs : EventArgs
    {
        public bool Handled { get; set; }
        public IMarker Marker { get; private set; }

        public MarkerClickEventArgs(bool handled, IMarker marker)
        {
            Handled = handled;
            Marker = marker;
        }
    }
}
