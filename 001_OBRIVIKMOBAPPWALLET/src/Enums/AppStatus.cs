/*
 * Lifecycle states of the app: uninitialized, in foreground, in background.
 */
namespace OBRIVIK.MOB.APP.WALLET.Enums
{
    public enum AppStatus
    {
        Uninitialized,
        InForeground,
        InBackground
    }
}
