using System.Collections.Generic;
using OBRIVIK.MOB.APP.WALLET.Enums;

namespace OBRIVIK.MOB.APP.WALLET.Models.Requests
{
    /// <summary>
    /// A card operation on one card or on the whole list of cards.
    /// </summary>
    public class CardExecuteRequest : BaseRequest
    {
        #region Properties

        public CardExecuteOperation Operation { get; set; }

        public CardDto Card { get; set; }

        public IList<CardDto> Cards { get; set; }

        public string PhysicalCVV { get; set; }

        #endregion
    }
}
