namespace OBRIVIK.MOB.APP.WALLET.Models.Responses
{
    /// <summary>
    /// The reply to a payroll number check; the lock details matter on failure.
    /// </summary>
    public class ValidatePayrollNumberEandCResponse : BaseResponse
    {
        #region Properties

        public ValidatePayrollNumberDto ValidatePayrollNumber { get; set; }

        #endregion
    }
}
