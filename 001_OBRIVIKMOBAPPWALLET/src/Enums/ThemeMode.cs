/*
 * Display theme: Light, which is zero and the default, or Dark.
 */
namespace OBRIVIK.MOB.APP.WALLET.Enums
{
    public enum ThemeMode
    {
        Light,
        Dark
    }
}
