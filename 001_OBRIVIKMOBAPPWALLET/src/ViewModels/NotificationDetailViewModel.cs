using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.Views;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;

namespace OBRIVIK.MOB.APP.WALLET.ViewModels
{
    /// <summary>
    /// The view model for NotificationDetailsPage.
    /// </summary>
    public class NotificationDetailViewModel : BaseViewModel
    {
        /// <summary>
        /// The PARAM_NOTIFICATION parameter key. 
        /// </summary>
        public static readonly ushort PARAM_NOTIFICATION = 0;

        /// <summary>
        /// The PARAM_AFTER_SPLASH parameter key. 
        /// </summary>
        public static readonly ushort PARAM_AFTER_SPLASH = 1;

        /// <summary>
        /// Set on push and used by delete and accept; it stays null until a valid push.
        /// </summary>
        NotificationDto notification;

        /// <summary>
        /// True when the page was opened straight after the splash, so back must rebuild the
        /// navigation instead of popping.
        /// </summary>
        bool afterSplash;

        /// <summary>
        /// Gets or sets the <see cref="INotificationDetailView"/> for this <see cref="NotificationDetailViewModel"/>.
        /// </summary>
        public INotificationDetailView View { get; set; }

        /// <summary>
        /// Gets the delete notification command.
        /// </summary>
        /// <value>The delete notification command.</value>
        public ICommand OnDeleteCommand { get; private set; }

        /// <summary>
        /// Gets the Accept notification command.
        /// </summary>
        /// <value>The accept notification command.</value>
        public ICommand OnAcceptCommand { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationDetailViewModel"/> class.
        /// </summary>
        public NotificationDetailViewModel()
        {
            OnDeleteCommand = new Command(async () => await DeletNotificationAsync());
            OnAcceptCommand = new Command(async () => await AcceptNotificationAsync());
            OnBackCommand = new Command(async () => await HandleBackButtonClickedAsync());
        }

        /// <summary>
        /// When the view model navigated to this view model.
        /// </summary>
        /// <param name="navParams">The current navigation parameters.</param>
        public override void Navigated(NavigationParameters navParams)
        {
            base.Navigated(navParams);

            if (navParams != null && navParams.IsPushed())
            {
                notification = navParams.GetValue<NotificationDto>(PARAM_NOTIFICATION);
                afterSplash = navParams.GetBool(PARAM_AFTER_SPLASH);
                // With no notification there is nothing to show or delete, so the page leaves.
                if (notification == null)
                {
                    NavigationService.Pop();
                    return;
                }

                // Delete is offered only when this page was reached from the list, since the list
                // must reload afterward.
                if (!afterSplash)
                    View.ShowDeleteIcon();

                View.notification = notification;
                View.ShowNotificationAsync();
            }
        }

        async Task DeletNotificationAsync()
        {
            List<NotificationDto> list = new List<NotificationDto>();
            // The delete service takes a list, so the single notification is wrapped.
            list.Add(notification);

            await NotificationService.DeleteNotificationsAsync(list);
            // The NOTIFICATION_REMOVED key on the pop makes the list page reload.
            await NavigationService.PopAsync(NotificationsViewModel.NOTIFICATION_REMOVED, notification);
        }

        async Task AcceptNotificationAsync()
        {
            // Accept does nothing for notifications without a link.
            if (notification.HasUrl)
                await ServiceLocator.Get<IUrlService>().OpenUrlAsync(notification.Url);
        }

        /// <summary>
        /// Handles the back button clicked.
        /// </summary>
        async Task HandleBackButtonClickedAsync()
        {
            // After the splash there is no page below to pop to, so navigation is started fresh.
            if (afterSplash)
                await NavigationService.InitAsync();
            else
                await NavigationService.PopAsync();
        }
    }
}
