/*
 * Transaction list operation code; the single member has the value 2.
 */
namespace OBRIVIK.MOB.APP.WALLET.Enums
{
    public enum TransactionGetListOperation
    {
        GetTransactionsList = 2
    }
}
