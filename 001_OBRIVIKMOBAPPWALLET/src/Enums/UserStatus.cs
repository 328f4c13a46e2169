/*
 * Account states with explicit codes from zero to eight; None is zero, the default.
 */
namespace OBRIVIK.MOB.APP.WALLET.Enums
{
    public enum UserStatus
    {
        None = 0,
        Inactive = 1,
        Active = 2,
        Cancel = 3,
        Reactive = 4,
        TemporaryPassword = 5,
        Locked = 6,
        Suspended = 7,
        NotRegistered = 8
    }
}
