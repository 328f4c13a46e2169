/*
 * Android or iOS; shares its name with System.OperatingSystem, so importing both namespaces needs
 * qualification.
 */
namespace OBRIVIK.MOB.APP.WALLET.Enums
{
    public enum OperatingSystem
    {
        Android,
        iOS
    }
}
