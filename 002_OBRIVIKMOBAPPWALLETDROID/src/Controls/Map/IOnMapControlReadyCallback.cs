/*
 * Receives, through OnMapReady, the IMapControl requested by IMapViewControl.GetMap.
 */
namespace OBRIVIK.MOB.APP.WALLET.DROID.Controls.Map
{
    public interface IOnMapControlReadyCallback
    {
        void OnMapReady(IMapControl mapControl);
    }
}
