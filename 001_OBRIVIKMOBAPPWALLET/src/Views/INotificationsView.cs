/*
 * Describes a notification list with a selection mode. Callers read back the checked items, update
 * single entries and set the delete and back controls.
 */
using System.Collections.Generic;
using OBRIVIK.MOB.APP.WALLET.Models;

namespace OBRIVIK.MOB.APP.WALLET.Views
{
    public interface INotificationsView : IView
    {
        IList<NotificationDto> GetCheckedNotifications();

        void UpdateDeleteIcon(bool enabled);

        void UpdateBackIcon(string imageName);

        void UpdateNotification(NotificationDto notification);

        void UpdateDeleteButton(bool isVisible, bool isEnabled);

        void SetSelectionMode(bool isSelection);

        void ShowNotifications(IList<NotificationDto> notifications);
    }
}
