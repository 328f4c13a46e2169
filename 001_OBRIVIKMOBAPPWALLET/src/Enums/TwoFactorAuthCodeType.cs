/*
 * Kinds of two-factor code request; HandleRequireMfa picks VerificationAccount or
 * VerificationAccountAppleId depending on whether the user has an Apple identifier.
 */
namespace OBRIVIK.MOB.APP.WALLET.Enums
{
    public enum TwoFactorAuthCodeType
    {
        Default = 0,
        CodeChangePasswordOutSession = 1,
        CodeChangePasswordInSession = 2,
        CodeCancelAccount = 3,
        ChangeMainMailStepOne = 4,
        ChangeMainMailStepTwo = 5,
        VerificationAccount = 6,
        VerificationAccountAppleId = 7,
        CvvActivation = 8,
        Register = 10,
        RegisterPhoneNumber = 100
    }
}
