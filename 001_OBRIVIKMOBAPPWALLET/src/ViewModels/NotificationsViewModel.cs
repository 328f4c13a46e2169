using System;
using System.Threading.Tasks;
using System.Windows.Input;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.Views;
using System.Collections.Generic;
using System.Linq;

namespace OBRIVIK.MOB.APP.WALLET.ViewModels
{
    /// <summary>
    /// The view model for NotificationsPage.
    /// </summary>
    public class NotificationsViewModel : BaseViewModel
    {

        /// <summary>
        /// The NOTIFICATION_REMOVED parameter key. 
        /// </summary>
        public static readonly ushort NOTIFICATION_REMOVED  = 0;

        /// <summary>
        /// Gets or sets the <see cref="INotificationsView"/> for this <see cref="NotificationsViewModel"/>.
        /// </summary>
        public INotificationsView View { get; set; }

        /// <summary>
        /// True while the list is in multi-select mode; the delete icon then deletes instead of
        /// entering selection.
        /// </summary>
        bool isSelection;

        bool isDeleteIconEnable;

        /// <summary>
        /// Gets the delete icon click command.
        /// </summary>
        /// <value>The delete icon click command.</value>
        public ICommand OnDeleteIconClickedCommand { get; private set; }

        /// <summary>
        /// Gets the checked items changed command.
        /// </summary>
        /// <value>The checked items changed command.</value>
        public ICommand CheckedItemsChangedCommand { get; private set; }

        /// <summary>
        /// Gets the reload notifications command.
        /// </summary>
        /// <value>The reload notifications command.</value>
        public ICommand ReloadNotificationsCommand { get; private set; }

        /// <summary>
        /// Gets the on notification click command.
        /// </summary>
        /// <value>The on notification click command.</value>
        public ICommand OnNotificationClickedCommand { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationsViewModel"/> class.
        /// </summary>
        public NotificationsViewModel()
        {
            // The delete icon is enabled only while isDeleteIconEnable is true.
            OnDeleteIconClickedCommand = new Command(
                 async () => await OnDeleteIconClickeAsync(),
                 (x) => isDeleteIconEnable);

            CheckedItemsChangedCommand = new Command(OnCheckedItemsChanged);
            ReloadNotificationsCommand = new Command(async () => await GetNotificationsAsync());
            OnNotificationClickedCommand = new Command<NotificationDto>(async (x) => await OnNotificationClickedAsync(x));
        }

        /// <summary>
        /// When the view is loaded
        /// </summary>
        public override void OnViewLoaded()
        {
            base.OnViewLoaded();
            GetNotificationsAsync().GetAwaiter();
            // The back command is set here so back leaves selection mode before leaving the page.
            OnBackCommand = new Command(async () => await OnBackButtonPressedAsync());
            View.UpdateDeleteButton(false, false);
        }

        /// <summary>
        /// When the view model navigated to this view model.
        /// </summary>
        /// <param name="navParams">The current navigation parameters.</param>
        public override void Navigated(NavigationParameters navParams)
        {
            base.Navigated(navParams);

            // Only a return carrying NOTIFICATION_REMOVED reloads; other returns keep the current
            // list.
            if (navParams != null && !navParams.IsPushed())
                if (navParams.ContainsKey(NOTIFICATION_REMOVED))
                    GetNotificationsAsync().GetAwaiter();
        }

        /// <summary>
        /// On view appearing.
        /// </summary>
        public override void OnViewAppearing()
        {
            base.OnViewAppearing();
            // Being on this page clears the flag that asks for the notifications view to be shown.
            ServiceLocator.Get<IRemoteNotificationService>().ShowNotificationsView = false;
            // Subscribed only while visible; OnViewDisappearing unsubscribes, so changes while
            // hidden are not handled here.
            NotificationService.HasNewChanged += UpdateNotifications;
        }

        /// <summary>
        /// On view disappearing.
        /// </summary>
        public override void OnViewDisappearing()
        {
            base.OnViewDisappearing();
            NotificationService.HasNewChanged -= UpdateNotifications;
        }

        /// <summary>
        /// On notifications update.
        /// </summary>
        void UpdateNotifications(object sender, EventArgs args)
        {
            GetNotificationsAsync().GetAwaiter();
            // Unsubscribing first keeps the handler attached at most once when it re-subscribes.
            NotificationService.HasNewChanged -= UpdateNotifications;
            ServiceLocator.Get<IRemoteNotificationService>().ShowNotificationsView = false;
            NotificationService.HasNewChanged += UpdateNotifications;
        }

        /// <summary>
        /// Gets the notifications.
        /// </summary>
        async Task GetNotificationsAsync()
        {
            // Delete stays disabled while loading, so an empty or half-loaded list cannot be
            // deleted from.
            isDeleteIconEnable = false;
            View.UpdateDeleteIcon(isDeleteIconEnable);
            View.UpdateDeleteButton(false, isDeleteIconEnable);

            IList<NotificationDto> notifications = await NotificationService.GetNotificationsAsync();
            // Seen flags are set before showing, so the list is drawn with the right read state.
            await UpdateNotificationsSeenAsync(notifications);
            View.ShowNotifications(notifications);

            // A null or empty result leaves delete disabled.
            isDeleteIconEnable = notifications?.Any() ?? false;

            View.UpdateDeleteIcon(isDeleteIconEnable);

            // Zero means no pending notification; a pending one is opened once, then cleared
            // whether or not it is found.
            if (ServiceLocator.Get<IRemoteNotificationService>().NotificationToShow != 0)
            {
                NotificationDto notification = notifications?.FirstOrDefault(x => x.Identifier == ServiceLocator.Get<IRemoteNotificationService>().NotificationToShow);
                ServiceLocator.Get<IRemoteNotificationService>().NotificationToShow = 0;
                if (notification != null)
                    await OnNotificationClickedAsync(notification);
            }
        }

        /// <summary>
        /// Triggers on delete icon click.
        /// </summary>
        async Task OnDeleteIconClickeAsync()
        {
            if (isSelection)
            {
                View.UpdateBackIcon("ic_back");
                View.UpdateDeleteButton(false, false);

                // Checked items are read before the reload below replaces the list.
                await NotificationService.DeleteNotificationsAsync(View.GetCheckedNotifications());
                await GetNotificationsAsync();
            }
            else
            {
                isDeleteIconEnable = false;
                View.UpdateBackIcon("ic_close");
                View.UpdateDeleteIcon(isDeleteIconEnable);
                View.UpdateDeleteButton(true, false);
            }

            // Toggles on both paths: entering selection, or leaving it after a delete.
            isSelection = !isSelection;
            View.SetSelectionMode(isSelection);
        }

        /// <summary>
        /// Triggers on back button pressed.
        /// </summary>
        async Task OnBackButtonPressedAsync()
        {
            if (isSelection)
            {
                isSelection = false;
                View.SetSelectionMode(isSelection);
                View.UpdateBackIcon("ic_back");
                View.UpdateDeleteButton(false, false);
                // Leaving selection turns delete back on without checking that the list still has
                // items.
                isDeleteIconEnable = true;
                View.UpdateDeleteIcon(isDeleteIconEnable);
            }
            else
            {
                await NavigationService.PopAsync();
            }
        }

        /// <summary>
        /// Triggers on notification clicked.
        /// </summary>
        /// <param name="notification">Clicked notification.</param>
        async Task OnNotificationClickedAsync(NotificationDto notification)
        {
            // The server update is started but not awaited; the local flag and view change at
            // once.
            NotificationService.SetNotificationAsSeenAsync(notification).GetAwaiter();
            notification.IsSeen = true;
            View.UpdateNotification(notification);
            AnalyticsService.OpenNotification(notification);
            await NavigationService.PushAsync(nameof(NotificationDetailViewModel), NotificationDetailViewModel.PARAM_NOTIFICATION, notification);
        }

        /// <summary>
        /// Triggers on check notification changed.
        /// </summary>
        void OnCheckedItemsChanged()
        {
            // A null or empty selection disables delete.
            isDeleteIconEnable = View.GetCheckedNotifications()?.Any() ?? false;
            View.UpdateDeleteIcon(isDeleteIconEnable);
            View.UpdateDeleteButton(true, isDeleteIconEnable);
        }

        /// <summary>
        /// Updates the notifications seen value.
        /// </summary>
        static async Task UpdateNotificationsSeenAsync(IList<NotificationDto> list)
        {
            // Each item is checked in turn with one awaited call apiece; a null list throws here.
            for (int i = 0; i < list.Count; i++)
            {
                var notification = list[i];
                bool isSeen = await NotificationService.IsNotificationSeenAsync(list[i]);
                notification.IsSeen = isSeen;
            }
        }
    }
}
