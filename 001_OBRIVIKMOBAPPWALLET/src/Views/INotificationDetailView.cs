/*
 * Describes a notification detail page holding one NotificationDto, with an awaitable show call
 * and a call that shows a delete icon.
 */
using System.Threading.Tasks;
using OBRIVIK.MOB.APP.WALLET.Models;

namespace OBRIVIK.MOB.APP.WALLET.Views
{
    public interface INotificationDetailView : IView
    {
        NotificationDto notification { get; set; }

        Task ShowNotificationAsync();

        void ShowDeleteIcon();

    }
}
