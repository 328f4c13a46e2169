/*
 * Biometric authentication outcomes; Error and Failed alias Canceled and Locked.
 */
namespace OBRIVIK.MOB.APP.WALLET.Enums
{
    public enum BiometricResult
    {
        Success,
        Canceled,
        Locked,
        Error = Canceled,
        Failed = Locked,
    }
}
