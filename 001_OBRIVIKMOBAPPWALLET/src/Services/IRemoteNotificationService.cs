/*
 * Handles push notifications. OnReceived turns a string-to-string payload plus the app's status
 * into a NotificationDto, and OnNewToken accepts a new device token. Stored notifications can be
 * saved, listed, marked as seen and deleted. HasNew comes with a HasNewChanged event, and two
 * settable delegates let platform code plug in how native notifications are shown and hidden.
 */
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace OBRIVIK.MOB.APP.WALLET.Services
{
    public interface IRemoteNotificationService
    {
        bool HasNew { get; set; }

        bool ShowNotificationsView { get; set; }

        int NotificationToShow { get; set; }

        event EventHandler<EventArgs> HasNewChanged;

        /// <summary>
        /// Method to hide native alerts
        /// </summary>
        Action HideNativeNotifications { get; set; }

        /// <summary>
        /// Method to show native alerts
        /// </summary>
        Action<NotificationDto> ShowNativeNotification { get; set; }

        NotificationDto OnReceived(IDictionary<string, string> data, AppStatus appStatus);

        void OnNewToken(string token);

        Task SetNotificationAsSeenAsync(NotificationDto notification);

        Task<bool> IsNotificationSeenAsync(NotificationDto notification);

        Task<IList<NotificationDto>> GetNotificationsAsync();

        Task DeleteNotificationsAsync(IList<NotificationDto> notificationsToDelete);

        Task SaveNotificationAsync(NotificationDto notification);
    }
}
