/*
 * Operation codes for notification message requests, explicit and declared out of order.
 */
namespace OBRIVIK.MOB.APP.WALLET.Enums
{
    public enum NotificationMessageGetListOperation
    {
        GetNotifications = 1,
        DeleteNotifications = 6,
        DeleteNotification = 3
    }
}
