/*
 * Operation codes for enrollment requests to the middleware, numbered zero to three.
 */
namespace OBRIVIK.MOB.APP.WALLET.Enums
{
    public enum EnrollmentExecuteOperation
    {
        //MIDDLEWARE
        Enroll = 0,
        ConfirmActivation = 1,
        ResendActivationEmail = 2,
        GenerateCvv = 3
    }
}
