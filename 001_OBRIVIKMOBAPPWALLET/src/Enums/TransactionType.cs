/*
 * Transaction type codes from Unknown (-1) to TRR (5); TR is 4 here but 6 in TransactionCode.
 */
namespace OBRIVIK.MOB.APP.WALLET.Enums
{
    public enum TransactionType
    {
        Unknown = -1,
        AJ = 0,
        CR = 1,
        DV = 2,
        RC = 3,
        TR = 4,
        TRR = 5
    }
}
