/*
 * Describes a map view by its top offset, paddings, lifecycle methods (OnCreate takes a
 * saved-state Bundle) and GetMap, which hands over the map control.
 */
using Android.OS;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Controls.Map
{
    public interface IMapViewControl
    {
        int Top { get; }

        int PaddingBottom { get; }
        int PaddingEnd { get; }
        int PaddingLeft { get; }
        int PaddingRight { get; }
        int PaddingStart { get; }
        int PaddingTop { get; }



        void SetPadding(int left, int top, int right, int bottom);


        void OnCreate(Bundle savedInstanceState);

        /// <summary>
        /// Returns nothing; the IMapControl is delivered through the callback's OnMapReady.
        /// </summary>
        void GetMap(IOnMapControlReadyCallback callback);


        void OnResume();
        void OnPause();


        void OnDestroy();

        void OnLowMemory();
    }
}
