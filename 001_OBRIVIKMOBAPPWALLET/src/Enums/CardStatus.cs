/*
 * Card states; members after NonRegistered take implicit consecutive values, so inserting one
 * shifts every later number.
 */
namespace OBRIVIK.MOB.APP.WALLET.Enums
{
    public enum CardStatus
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
        LockedByAdministrator,
        Success,
        Error,
        SBIError,
        Incorrect,
        Lost,
        Damaged,
        TemporarilyLocked,
        AttemptsLocked,
        PreviouslyCanceled,
        PreviouslyActivated,
        UnLocked,
        MasterLocked,
        /// <summary>
        /// The explicit 24 equals the next implicit value after MasterLocked (23).
        /// </summary>
        CanceledFleet = 24,
        Lock = Locked,
        /// <summary>
        /// Unlock aliases Active (1) and Lock aliases Locked (4).
        /// </summary>
        Unlock = Active
    }
}
