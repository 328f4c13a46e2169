namespace OBRIVIK.MOB.APP.WALLET.Models.Requests
{
    /// <summary>
    /// Activates a card without plastic by the payroll number of the user.
    /// </summary>
    public class ValidatePayrollNumberEandCRequest : BaseRequest
    {
        #region Properties

        public CardDto Card { get; set; }

        #endregion
    }
}
