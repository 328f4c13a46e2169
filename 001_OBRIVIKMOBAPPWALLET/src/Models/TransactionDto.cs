using System;
using OBRIVIK.MOB.APP.WALLET.Enums;

namespace OBRIVIK.MOB.APP.WALLET.Models
{
    /// <summary>
    /// A card movement. Code holds a TransactionCode name or number and CardTypeNectar a CardTechnologyFleet one.
    /// </summary>
    public class TransactionDto
    {
        #region Properties

        public DateTime Date { get; set; }

        public double Amount { get; set; }

        public TransactionType? Type { get; set; }

        public string Code { get; set; }

        public string CardTypeNectar { get; set; }

        /// <summary>
        /// Where the movement was made (store, top-up), as the card detail lists it.
        /// </summary>
        public string Description { get; set; }

        #endregion
    }
}
