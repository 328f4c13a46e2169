using System.Collections.Generic;

namespace OBRIVIK.MOB.APP.WALLET.Models
{
    /// <summary>
    /// Transactions shown together under one header, such as a month.
    /// </summary>
    public class TransactionGroup
    {
        #region Properties

        public string Header { get; set; }

        public IList<TransactionDto> Transactions { get; set; }

        #endregion

        #region Constructors

        public TransactionGroup(string header, List<TransactionDto> transactions)
        {
            Header = header;
            Transactions = transactions;
        }

        #endregion
    }
}
