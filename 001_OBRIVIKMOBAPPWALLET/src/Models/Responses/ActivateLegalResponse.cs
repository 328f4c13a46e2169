namespace OBRIVIK.MOB.APP.WALLET.Models.Responses
{
    /// <summary>
    /// Whether the legal terms are active.
    /// </summary>
    public class ActivateLegalResponse : BaseResponse
    {
        #region Properties

        public bool ItIsLegallyActive { get; set; }

        #endregion
    }
}
