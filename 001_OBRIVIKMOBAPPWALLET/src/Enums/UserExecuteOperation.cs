/*
 * Operation codes for user requests to the middleware, with explicit gapped values;
 * ConnectWithFacebook and ConnectWithApple alias 6 and 25, so each pair is identical at run time
 * and ToString may print either name.
 */
namespace OBRIVIK.MOB.APP.WALLET.Enums
{
    public enum UserExecuteOperation
    {
        //MIDDLEWARE
        Login = 0,
        Register = 1,
        PasswordChangeWithCode = 3,
        LoginWithFacebook = 6,
        GetAccountStatus = 9,
        SaveProfileInformation = 11,
        CancelAccount = 16,
        SendEmailConfirmation = 20,
        RatingExists = 21,
        AddRating = 22,
        UpdateRating = 23,
        GetRatingExists = 24,
        LoginWithApple = 25,
        RetrieveSecureCode = 26,
        ConfirmSecureCode = 27,
        ValidateEmail = 28,
        ConnectWithFacebook = LoginWithFacebook,
        ConnectWithApple = LoginWithApple
    }
}
