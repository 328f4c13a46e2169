/*
 * Notification categories with explicit codes; Unknown is zero, the default, and
 * AllUsersWithPromotion shares PushNotification's value 6.
 */
namespace OBRIVIK.MOB.APP.WALLET.Enums
{
    public enum NotificationType
    {
        Unknown = 0,
        TransactionSuccessfull = 1,
        TransactionDeclined = 2,
        Broadcasting = 3,
        AssigningBalance = 4,
        AssigningBalanceTC = 5,
        PushNotification = 6,
        AllUsersWithPromotion = PushNotification
    }
}
