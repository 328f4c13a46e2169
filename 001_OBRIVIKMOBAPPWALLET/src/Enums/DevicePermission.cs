/*
 * Device permissions the app refers to; Location is the only member.
 */
namespace OBRIVIK.MOB.APP.WALLET.Enums
{
    public enum DevicePermission
    {
        Location
    }
}
