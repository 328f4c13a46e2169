/*
 * Transaction codes mixing explicit and implicit values: Debit follows None and becomes 3, and
 * AdministrativeAdjustment follows TRR and becomes 5.
 */
namespace OBRIVIK.MOB.APP.WALLET.Enums
{
    public enum TransactionCode
    {
        DenialFeeGroup = -1,
        Credit = 0,
        TOP = 1,
        None = 2,
        Debit,
        TR = 6,
        TRR = 4,
        AdministrativeAdjustment,
        DenialFeePrepaidCard = 7,
        DenialFeeConciliation = 8

    }
}
