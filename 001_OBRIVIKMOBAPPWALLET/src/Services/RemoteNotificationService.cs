/*
 * Keeps received push notifications and their seen state in the preferences service, and tracks a
 * HasNew flag whose changes raise HasNewChanged. OnReceived builds a NotificationDto from the push
 * payload, starts SaveNotificationAsync without waiting for it, and decides from the app status
 * how to show the notification. GetNotificationsAsync loads the list lazily once and then holds it
 * in memory. Saving and deleting edit that in-memory list and write the whole list back under one
 * key. Seen state is stored per notification under a key built from its identifier, and
 * CheckHasNew sets HasNew to whether any stored notification is unseen. Preference reads and
 * writes run inside Task.Run and are handed back to the caller through TaskCompletionSource.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.Services
{
    /// <inheritdoc />
    public class RemoteNotificationService : IRemoteNotificationService
    {
        /// <summary>
        /// These keys are read from the push data dictionary in OnReceived. KEY_IMAGE selects the
        /// multimedia entry.
        /// </summary>
        public static readonly string KEY_TITLE = "title";
        public static readonly string KEY_BODY = "body";
        public static readonly string KEY_URL = "url";
        public static readonly string KEY_IMAGE = "multimedia";

        /// <inheritdoc />
        public event EventHandler<EventArgs> HasNewChanged;

        /// <summary>
        /// Key to identify the notifications
        /// </summary>
        private const string NOTIFICATIONS = "notifications";
        /// <summary>
        /// Key for the per-notification seen flag. For example, identifier 42 gives
        /// notification_42.
        /// </summary>
        private const string NOTIFICATION_FORMAT = "notification_{0}";

        /// <summary>
        /// List of notifications
        /// </summary>
        private IList<NotificationDto> notifications;
        /// <summary>
        /// Busy flag. GetNotificationsAsync makes other callers wait on it while a load is in
        /// progress.
        /// </summary>
        private bool isReadingNotifications;

        /// <inheritdoc />
        public bool HasNew
        {
            get
            {
                // Persisted in preferences under the property's own name, with false passed as the
                // default.
                return ServiceLocator.Get<IPreferencesService>().Get(false, nameof(HasNew));
            }
            set
            {
                // The value is written and HasNewChanged is raised only when the value actually
                // changes, so setting the same value twice raises no event.
                if (value != this.HasNew)
                {
                    ServiceLocator.Get<IPreferencesService>().Set(value, nameof(HasNew));
                    this.HasNewChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <inheritdoc />
        public bool ShowNotificationsView
        {
            get
            {
                // Set to true by OnReceived when a notification arrives while the app is in the
                // foreground.
                return ServiceLocator.Get<IPreferencesService>().Get(false, nameof(ShowNotificationsView));
            }
            set
            {
                ServiceLocator.Get<IPreferencesService>().Set(value, nameof(ShowNotificationsView));
            }
        }

        /// <inheritdoc />
        public int NotificationToShow
        {
            get
            {
                return ServiceLocator.Get<IPreferencesService>().Get(0, nameof(NotificationToShow));
            }
            set
            {
                ServiceLocator.Get<IPreferencesService>().Set(value, nameof(NotificationToShow));
            }
        }

        /// <inheritdoc />
        public Action HideNativeNotifications { get; set; }

        /// <inheritdoc />
        public Action<NotificationDto> ShowNativeNotification { get; set; } 

        /// <inheritdoc />
        public async Task<IList<NotificationDto>> GetNotificationsAsync()
        {
            // Polls every 100 ms until the current holder of the flag finishes its load.
            while (this.isReadingNotifications)
            {
                await Task.Delay(100);
            }

            this.isReadingNotifications = true;
            try
            {
                // Preferences are read only on the first call. After that the in-memory list is
                // returned as it is.
                if (this.notifications == null)
                {
                    await this.ReadNotificationsAsync();
                
                    // HasNew is recomputed right after the first load, so it reflects any seen
                    // flags already stored.
                    this.CheckHasNew();
                }
            }
            finally
            {
                // The flag is cleared in finally so that a failed read does not leave later
                // callers polling forever.
                this.isReadingNotifications = false;
            }

            return notifications;
        }

        /// <inheritdoc />
        public NotificationDto OnReceived(IDictionary<string, string> data, AppStatus appStatus)
        {
            // With no open session the payload is dropped: nothing is saved or shown, and null is
            // returned.
            if(!ServiceLocator.Get<ISessionService>().IsOpen())
            {
                return null;
            }
            // The identifier is the hash of a new Guid. A missing title or body falls back to the
            // app name. A missing url or multimedia entry falls back to null, and the url is then
            // passed through ToUri.
            var notification = new NotificationDto
            {
                Identifier = Guid.NewGuid().GetHashCode(),
                Title = data.GetValueOrDefault(KEY_TITLE, ServiceLocator.Get<IStringsService>().AppName),
                Body = data.GetValueOrDefault(KEY_BODY, ServiceLocator.Get<IStringsService>().AppName),
                Date = DateTime.Now,
                Type = NotificationType.PushNotification,
                Url = data.GetValueOrDefault(KEY_URL, null).ToUri(),
                Multimedia = data.GetValueOrDefault(KEY_IMAGE, null)
            };

            //Save the notification
            this.SaveNotificationAsync(notification).GetAwaiter();

            // The save above is not awaited, so these steps run before the write finishes. In the
            // foreground the notifications view is also flagged. In the background only the native
            // notification is shown. Any other status calls Vibrate(300) instead of showing
            // anything.
            if(appStatus == AppStatus.InForeground)
            {
                ShowNotificationsView = true;
                ShowNativeNotification?.Invoke(notification);
            }
            else if(appStatus == AppStatus.InBackground)
            {
                ShowNativeNotification?.Invoke(notification);
            }
            else
            {
                ServiceLocator.Get<IGeneralService>().Vibrate(300);
            }

            return notification;
        }

        /// <inheritdoc />
        public void OnNewToken(string token)
        {
            // The token is handed to the session service and is not kept here.
            ServiceLocator.Get<ISessionService>().NotificationToken = token;
        }

        /// <inheritdoc />
        public async Task SaveNotificationAsync(NotificationDto notification)
        {
            // Loads the list first if needed, so the insert never runs on an unloaded list. Index
            // 0 keeps the newest notification first.
            this.notifications = await this.GetNotificationsAsync();
            this.notifications.Insert(0, notification);
            // HasNew is set after loading, which recomputes it from the stored list, and before
            // the write, so the badge appears even while the write is still pending.
            this.HasNew = true;
            // The whole list is written back, not just the new item.
            await this.WriteNotificationsAsync();
        }

        /// <inheritdoc />
        public async Task WriteNotificationsAsync()
        {
            // Runs the synchronous preferences write on a worker thread. Any exception is passed
            // into tcs, so awaiting tcs.Task rethrows it to the caller.
            var tcs = new TaskCompletionSource<bool>();
            Task.Run(() =>
            {
                try
                {
                    // The entire in-memory list is stored under the single notifications key.
                    ServiceLocator.Get<IPreferencesService>().Set(this.notifications, NOTIFICATIONS);
                    tcs.SetResult(false);
                }
                catch (Exception ex)
                {
                    tcs.SetException(ex);
                }
            }).GetAwaiter();
            await tcs.Task;
        }

        /// <inheritdoc />
        public async Task ReadNotificationsAsync()
        {
            var tcs = new TaskCompletionSource<IList<NotificationDto>>();
            Task.Run(() =>
            {
                try
                {
                    // An empty list is passed as the default, so the loaded list is empty rather
                    // than null when nothing is stored yet.
                    var data = ServiceLocator.Get<IPreferencesService>().Get(new List<NotificationDto>(), NOTIFICATIONS);
                    tcs.SetResult(data);
                }
                catch (Exception ex)
                {
                    tcs.SetException(ex);
                }
            }).GetAwaiter();

            var notifications = await tcs.Task;
            // Replaces the in-memory list with what was read from preferences.
            this.notifications = notifications;
        }

        /// <inheritdoc />
        public async Task SetNotificationAsSeenAsync(NotificationDto notification)
        {
            var tcs = new TaskCompletionSource<bool>();
            Task.Run(() =>
            {
                try
                {
                    var key = string.Format(NOTIFICATION_FORMAT, notification.Identifier);
                    ServiceLocator.Get<IPreferencesService>().Set(true, key);

                    // CheckHasNew runs on the worker thread here, so any HasNewChanged event
                    // raised by this call is raised on that thread.
                    this.CheckHasNew();
                    tcs.SetResult(false);
                }
                catch (Exception ex)
                {
                    tcs.SetException(ex);
                }
            }).GetAwaiter();
            await tcs.Task;
        }

        /// <inheritdoc />
        public async Task<bool> IsNotificationSeenAsync(NotificationDto notification)
        {
            var tcs = new TaskCompletionSource<bool>();
            Task.Run(() =>
            {
                // A notification with no stored flag reads as false, which means unseen.
                var key = string.Format(NOTIFICATION_FORMAT, notification.Identifier);
                tcs.SetResult(ServiceLocator.Get<IPreferencesService>().Get(false, key));
            }).GetAwaiter();

            var result = await tcs.Task;
            return result;
        }

        /// <inheritdoc />
        public async Task DeleteNotificationsAsync(IList<NotificationDto> notificationsToDelete)
        {
            // Items are matched by Identifier, not by reference, and only the first match is
            // removed for each item. Items not in the list are ignored. ToList takes a copy of the
            // input, so the loop still works when the caller passes the stored list itself.
            notificationsToDelete.ToList().ForEach(x =>
            {
                if(this.notifications.Any(y => y.Identifier == x.Identifier))
                {
                    this.notifications.Remove(this.notifications.First(z => z.Identifier == x.Identifier));
                }
            });

            // Only the list is rewritten. The seen flags of removed notifications stay in
            // preferences.
            await this.WriteNotificationsAsync();
        }

        /// <summary>
        /// HasNew becomes true when at least one notification has no seen flag set. An empty list
        /// gives false.
        /// </summary>
        private void CheckHasNew()
        {
            this.HasNew = this.notifications.Any(x =>
            {
                var key = string.Format(NOTIFICATION_FORMAT, x.Identifier);
                return !ServiceLocator.Get<IPreferencesService>().Get(false, key);
            });
        }
    }
}
