/*
 * Carries the latitude and longitude of a map tap to event handlers; both values are fixed at
 * construction.
 */
using System;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Controls.Map
{
    public class MapClickEventArgs : EventArgs
    {
        public double Latitude { get; private set; }
        public double Longitude { get; private set; }

        public MapClickEventArgs(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }
    }
}
