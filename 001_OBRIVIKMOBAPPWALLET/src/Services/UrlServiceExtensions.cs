/*
 * Decides whether a link opens inside the app or outside it by comparing the link's host with the
 * marketplace, notice and fintech site hosts from IEnvironmentService. Links to those hosts load
 * in the app. Any other host first shows a leave alert, pushed as an AlertViewModel page whose
 * continue and cancel callbacks each pop that page. ShowLeaveAlertAsync turns the user's choice
 * into an awaitable bool through a TaskCompletionSource, while ShowLeaveAlert acts on the choice
 * inside its callbacks. EvaluateLink is the synchronous variant and returns whether the link
 * counts as internal.
 */
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.ViewModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace OBRIVIK.MOB.APP.WALLET.Services
{
    public static class UrlServiceExtensions
    {
        const string ALERT_LEAVE_IMAGE = "alert_leave";
        /// <summary>
        /// A null service makes the call do nothing. new Uri throws UriFormatException for a
        /// relative or malformed link. An external link is sent to analytics and to the external
        /// browser only after the user confirms.
        /// </summary>
        public static async Task OpenUrlAsync(this IUrlService service, string link)
        {
            if (service != null)
            {
                var uri = new Uri(link);
                if (uri.Host != ServiceLocator.Get<IEnvironmentService>().MarketPlaceUrl.Host &&
                    uri.Host != new Uri(ServiceLocator.Get<IEnvironmentService>().NoticeOfPrivacy).Host &&
                    uri.Host != new Uri(ServiceLocator.Get<IEnvironmentService>().FintechSite).Host)
                {
                    if (await ShowLeaveAlertAsync())
                    {
                        ServiceLocator.Get<IAnalyticsService>().OpenExternalLinkEvent(link);
                        service.LoadInExternalBrowser(link);
                    }
                }
                else
                {
                    await service.LoadInAppAsync(link).ConfigureAwait(true);
                }
            }
        }
        /// <summary>
        /// A null uri is ignored; otherwise the call goes to the string overload using the uri's
        /// string form.
        /// </summary>
        public static async Task OpenUrlAsync(this IUrlService service, Uri uri)
        {
            if (uri != null)
            {
                await OpenUrlAsync(service, uri.ToString());
            }
        }

        /// <summary>
        /// Always asks the user first; the universal link opens only if they continue and the
        /// service is not null.
        /// </summary>
        public static async Task OpenAppAsync(this IUrlService service, UniversalLinkData data)
        {
            if (await ShowLeaveAlertAsync() && service != null)
            {
                await service.LoadUniversalLinkAsync(data);
            }
        }

        /// <summary>
        /// The returned task stays pending until the user taps a button: continue completes it with
        /// true and cancel with false, each after popping the alert page.
        /// </summary>
        static async Task<bool> ShowLeaveAlertAsync()
        {
            var tcs = new TaskCompletionSource<bool>();
            Func<Task> continueFun = async () =>
            {
                await ServiceLocator.Get<INavigationService>().PopAsync();
                tcs.SetResult(true);
            };
            Func<Task> cancelFun = async () =>
            {
                await ServiceLocator.Get<INavigationService>().PopAsync();
                tcs.SetResult(false);
            };
            await ServiceLocator.Get<INavigationService>().PushAsync(nameof(AlertViewModel), new Dictionary<ushort, object>
                {
                    { AlertViewModel.PARAM_IMAGE_NAME, ALERT_LEAVE_IMAGE },
                    { AlertViewModel.PARAM_TITLE, ServiceLocator.Get<IStringsService>().OpenExternalSiteLink },
                    { AlertViewModel.PARAM_MESSAGE, string.Empty },
                    { AlertViewModel.PARAM_CONTINUE_TEXT, ServiceLocator.Get<IStringsService>().OpenExternalSiteContinueButton },
                    { AlertViewModel.PARAM_CONTINUE_FUNC, continueFun },
                    { AlertViewModel.PARAM_CANCEL_TEXT, ServiceLocator.Get<IStringsService>().OpenExternalSiteBackButton },
                    { AlertViewModel.PARAM_CANCEL_FUNC, cancelFun }
                });
            return await tcs.Task;
        }

        /// <summary>
        /// Does not wait for the user: it pushes the alert and returns, and the continue callback
        /// itself logs the analytics event and opens the external browser.
        /// </summary>
        static void ShowLeaveAlert(this IUrlService service, string link)
        {
            Func<Task> continueFun = async () =>
            {
                await ServiceLocator.Get<INavigationService>().PopAsync();
                ServiceLocator.Get<IAnalyticsService>().OpenExternalLinkEvent(link);
                service.LoadInExternalBrowser(link);
            };

            Func<Task> cancelFun = async () =>
            {
                await ServiceLocator.Get<INavigationService>().PopAsync();
            };

            ServiceLocator.Get<INavigationService>().PushAsync(nameof(AlertViewModel), new Dictionary<ushort, object>
                {
                    { AlertViewModel.PARAM_IMAGE_NAME, ALERT_LEAVE_IMAGE },
                    { AlertViewModel.PARAM_TITLE, ServiceLocator.Get<IStringsService>().OpenExternalSiteLink },
                    { AlertViewModel.PARAM_MESSAGE, string.Empty },
                    { AlertViewModel.PARAM_CONTINUE_TEXT, ServiceLocator.Get<IStringsService>().OpenExternalSiteContinueButton },
                    { AlertViewModel.PARAM_CONTINUE_FUNC, continueFun },
                    { AlertViewModel.PARAM_CANCEL_TEXT, ServiceLocator.Get<IStringsService>().OpenExternalSiteBackButton },
                    { AlertViewModel.PARAM_CANCEL_FUNC, cancelFun }
                }).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns true for the marketplace, fintech notice or fintech site hosts, or for a file
        /// URI. For any other link it starts the leave alert and returns false straight away, so a
        /// false result means the alert now decides whether the link opens.
        /// </summary>
        public static bool EvaluateLink(this IUrlService service, string link)
        {
            var uri = new Uri(link);
            bool isInternal = uri.Host == ServiceLocator.Get<IEnvironmentService>().MarketPlaceUrl.Host ||
                uri.Host == new Uri(ServiceLocator.Get<IEnvironmentService>().NoticeOfFintech).Host ||
                uri.Host == new Uri(ServiceLocator.Get<IEnvironmentService>().FintechSite).Host ||
                uri.IsFile;

            if (!isInternal)
            {
                ShowLeaveAlert(service, link);
            }

            return isInternal;
        }

    }
}
