namespace OBRIVIK.MOB.APP.WALLET.Models.Responses
{
    /// <summary>
    /// One card with its balance; Message holds the lock details as JSON for fraud-prevention locks.
    /// </summary>
    public class CardBalanceGetItemResponse : BaseResponse
    {
        #region Properties

        public CardDto Card { get; set; }

        public string Message { get; set; }

        #endregion
    }
}
