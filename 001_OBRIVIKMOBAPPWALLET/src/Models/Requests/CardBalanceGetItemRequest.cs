namespace OBRIVIK.MOB.APP.WALLET.Models.Requests
{
    /// <summary>
    /// The balance and live state of one card.
    /// </summary>
    public class CardBalanceGetItemRequest : BaseRequest
    {
        #region Properties

        public CardDto Card { get; set; }

        #endregion
    }
}
