/*
 * Biometric kinds; NONE and FINGERPRINT alias None and AndroidFingerPrint.
 */
namespace OBRIVIK.MOB.APP.WALLET.Enums
{
    public enum BiometricType
    {
        None,
        AndroidFingerPrint,
        TouchId,
        FaceId,
        NONE = None,
        FINGERPRINT = AndroidFingerPrint
    }
}
