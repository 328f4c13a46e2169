using OBRIVIK.MOB.APP.WALLET.Models.Dtos;

namespace OBRIVIK.MOB.APP.WALLET.Models.Responses
{
    /// <summary>
    /// The reply to a dynamic CVV operation.
    /// </summary>
    public class EnrollmentExecuteResponse : BaseResponse
    {
        #region Properties

        public EnrollmentDto Enrollment { get; set; }

        #endregion
    }
}
