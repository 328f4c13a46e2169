/*
 * Outcome kinds of an API call; the later names alias earlier members, so ConnectionError,
 * NetworkError and NoPlasticLessBalance all equal NoInternet.
 */
namespace OBRIVIK.MOB.APP.WALLET.Enums
{
    public enum ApiResponseType
    {
        Success,
        Error,
        Canceled,
        NoInternet,
        InternalServerError,
        IncorrectDataError,
        Successful = Success,
        Cancel = Canceled,
        ConnectionError = NoInternet,
        NetworkError = NoInternet,
        ServiceError = Error,
        InvalidParameter = IncorrectDataError,
        NoPlasticLessBalance = NoInternet
    }
}
