/*
 * Card states whose names and values match CardStatus from Unknown (-1) through
 * LockedByAdministrator (11).
 */
namespace OBRIVIK.MOB.APP.WALLET.Enums
{
    public enum CardStatusOtherProducts
    {
        Unknown = -1,
        NonRegistered = 0,
        Active,
        Inactive,
        Canceled,
        Locked,
        None,
        Issued,
        NonExistent,
        Stolen,
        Expired,
        LockedByFraudPrevention,
        LockedByAdministrator
    }
}
