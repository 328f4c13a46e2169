/*
 * Fleet card states with explicit numbers that differ from CardStatus for the same names, so a
 * cast between them mislabels states: CardStatusFleetProduct.Locked (14) cast to CardStatus gives
 * SBIError.
 */
namespace OBRIVIK.MOB.APP.WALLET.Enums
{
    public enum CardStatusFleetProduct
    {
        Unknown = -1,
        NotRegistered = 0,
        Active = 1,
        Inactive = 2,
        Success = 3,
        Error = 4,
        SBIError = 5,
        NonExistent = 6,
        Incorrect = 7,
        Issued = 8,
        Canceled = 9,
        Expired = 10,
        Lost = 11,
        Stolen = 12,
        Damaged = 13,
        Locked = 14,
        TemporarilyLocked = 15,
        AttemptsLocked = 16,
        PreviouslyCanceled = 17,
        PreviouslyActivated = 18,
        None = 19,
        UnLocked = 20,
        MasterLocked = 21,
    }
}
