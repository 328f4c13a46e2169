/*
 * Device sensors the app refers to; Gps is the only member.
 */
namespace OBRIVIK.MOB.APP.WALLET.Enums
{
    public enum DeviceSensor
    {
        Gps
    }
}
