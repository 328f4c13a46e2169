using OBRIVIK.MOB.APP.WALLET.Enums;

namespace OBRIVIK.MOB.APP.WALLET.Models.Requests
{
    /// <summary>
    /// A dynamic CVV operation on a card; the user starts empty so callers can fill its code.
    /// </summary>
    public class EnrollmentExecuteRequest : BaseRequest
    {
        #region Properties

        public EnrollmentExecuteOperation Operation { get; set; }

        public string CardNumber { get; set; }

        public int ProductIdentifier { get; set; }

        public string ExpirationMonth { get; set; }

        public string ExpirationYear { get; set; }

        public string Cvv { get; set; }

        public string ActivationCode { get; set; }

        public string Token { get; set; }

        #endregion

        #region Constructors

        public EnrollmentExecuteRequest()
        {
            User = new UserDto();
        }

        #endregion
    }
}
