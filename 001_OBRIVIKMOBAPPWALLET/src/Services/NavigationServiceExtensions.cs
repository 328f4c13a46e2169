using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.ViewModels;

namespace OBRIVIK.MOB.APP.WALLET.Services
{
    /// <summary>
    /// Fire-and-forget and awaitable shortcuts over the navigation service that build the parameter
    /// dictionaries for one or two key-value pairs.
    /// </summary>
    public static class NavigationServiceExtensions
    {
        /// <summary>
        /// It navigates to the previous view.
        /// </summary>
        /// <param name="navigationService">Navigation service.</param>
        public static void Pop(this INavigationService navigationService) => navigationService.PopAsync().GetAwaiter();

        /// <summary>
        /// It navigates to the previous view with parameters.
        /// </summary>
        /// <param name="navigationService">Navigation service.</param>
        /// <param name="parameters">Parameters to pass.</param>
        public static void Pop(this INavigationService navigationService, IDictionary<ushort, object> parameters) => navigationService?.PopAsync(parameters).GetAwaiter();

        /// <summary>
        /// It navigates to the previous view with parameters.
        /// </summary>
        /// <param name="navigationService">Navigation service.</param>
        /// <param name="key">Param key.</param>
        /// <param name="value">Param value.</param>
        public static void Pop(this INavigationService navigationService, ushort key, object value) => navigationService.PopAsync(key, value).GetAwaiter();

        /// <summary>
        /// Awaiting a null navigation service through the null-conditional operator throws, since a
        /// null task cannot be awaited.
        /// </summary>
        public static async Task PopAsync(this INavigationService navigationService) => await navigationService?.PopAsync(new NavigationParameters(NavigationType.Pop));

        public static async Task PopAsync(this INavigationService navigationService, ushort key, object value) => await navigationService?.PopAsync(new Dictionary<ushort, object>
        {
            { key, value }
        });

        /// <summary>
        /// It navigates to a view with a specific view model.
        /// </summary>
        /// <param name="navigationService">Navigation service.</param>
        /// <param name="viewModelName">View model name.</param>
        public static void Push(this INavigationService navigationService, string viewModelName) => navigationService.PushAsync(viewModelName).GetAwaiter();

        /// <summary>
        /// It navigates to a view with a specific view model and parameters.
        /// </summary>
        /// <param name="navigationService">Navigation service.</param>
        /// <param name="viewModelName">View model name.</param>
        /// <param name="parameters">Parameters to pass.</param>
        public static void Push(this INavigationService navigationService, string viewModelName, IDictionary<ushort, object> parameters) => navigationService?.PushAsync(viewModelName, parameters).GetAwaiter();

        /// <summary>
        /// It navigates to a view with a specific view model and parameters.
        /// </summary>
        /// <param name="navigationService">Navigation service.</param>
        /// <param name="viewModelName">View model name.</param>
        /// <param name="key">Param Key.</param>
        /// <param name="value">Param Value.</param>
        public static void Push(this INavigationService navigationService, string viewModelName, ushort key, object value) => navigationService.PushAsync(viewModelName, key, value).GetAwaiter();

        public static async Task PushAsync(this INavigationService navigationService, string viewModelName) => await navigationService?.PushAsync(viewModelName, new NavigationParameters(NavigationType.Push));

        public static async Task PushAsync(this INavigationService navigationService, string viewModelName, ushort key, object value) => await navigationService?.PushAsync(viewModelName, new Dictionary<ushort, object>
        {
            { key, value }
        });

        public static async Task PushAsync(this INavigationService navigationService, string viewModelName, ushort key1, object value1, ushort key2, object value2) => await navigationService?.PushAsync(viewModelName, new Dictionary<ushort, object>
        {
            { key1, value1 },
            { key2, value2 }
        });

        public static async Task SetRootAsync(this INavigationService navigationService, string viewModelName) => await navigationService?.SetRootAsync(viewModelName, new NavigationParameters(NavigationType.Push));

        public static async Task SetRootAsync(this INavigationService navigationService, string viewModelName, ushort key, object value) => await navigationService?.SetRootAsync(viewModelName, new Dictionary<ushort, object>
        {
            { key, value }
        });

        /// <summary>
        /// Chooses the first screen after startup: the session must be initialised before IsOpen is
        /// checked.
        /// </summary>
        public static async Task InitAsync(this INavigationService navigationService)
        {
            var sessionService = ServiceLocator.Get<ISessionService>();
            var remoteNotificationService = ServiceLocator.Get<IRemoteNotificationService>();
            sessionService.Init();

            // A pending push notification opens its detail directly, but only when a session is
            // open; otherwise the launcher is shown.
            if (sessionService.IsOpen() && remoteNotificationService.NotificationToShow != 0)
            {
                var notifications = await remoteNotificationService.GetNotificationsAsync();
                // The notification may not be in the fetched page, in which case null is passed on
                // as the detail parameter.
                var notification = notifications?.FirstOrDefault(x => x.Identifier == remoteNotificationService.NotificationToShow);
                remoteNotificationService.ShowNotificationsView = false;
                // The pending id and flag are cleared before navigating so the same notification
                // is not opened again on a later start.
                remoteNotificationService.NotificationToShow = 0;
                await remoteNotificationService.SetNotificationAsSeenAsync(notification);
                var navigationParameters = new Dictionary<ushort, object>
                {
                    { NotificationDetailViewModel.PARAM_NOTIFICATION, notification },
                    { NotificationDetailViewModel.PARAM_AFTER_SPLASH, true }
                };
                await navigationService?.SetRootAsync(nameof(NotificationDetailViewModel), navigationParameters);

                return;
            }

            // Default start screen when there is no open session or no pending notification.
            await navigationService?.SetRootAsync(nameof(LauncherViewModel), null);
        }
    }
}
