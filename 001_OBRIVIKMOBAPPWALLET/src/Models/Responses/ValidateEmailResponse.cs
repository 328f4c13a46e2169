namespace OBRIVIK.MOB.APP.WALLET.Models.Responses
{
    /// <summary>
    /// Whether an e-mail can be used for a new account, read from the JSON of the error message; EventParameter is the error code.
    /// </summary>
    public class ValidateEmailResponse
    {
        #region Properties

        public bool IsEmailAvailable { get; set; }

        public string ErrorMessage { get; set; }

        public string ErrorHexColor { get; set; }

        public string EventParameter { get; set; }

        #endregion
    }
}
