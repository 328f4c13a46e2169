/*
 * Reports failed credential attempts and lockouts from the attempt count and unlock time the
 * server returns in the user result. Below three failures it shows an alert, counting down the
 * attempts left when there have been some. At three or more it pushes a timed alert screen whose
 * button pops it again.
 */
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.ViewModels;
using OBRIVIK.MOB.APP.WALLET.Views;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace OBRIVIK.MOB.APP.WALLET.Helpers.Session
{
    public class HandleLocked : IHandleErrorSession
    {
        /// <summary>
        /// Three failures switch to the lockout screen; a count of zero or less means there is no
        /// countdown to show.
        /// </summary>
        private const int MAX_ATTEMPS = 3;
        private const int NO_ATTEMPS = 0;

        protected static INavigationService NavigationService => ServiceLocator.Get<INavigationService>();
        protected static IHudService HudService => ServiceLocator.Get<IHudService>();
        protected static IStringsService Strings => ServiceLocator.Get<IStringsService>();

        public async Task Handle(ApiResponse<UserDto> response, Action retryAction, ILoginView view)
        {
            if (response?.Result != null)
            {
                if (!response.Result.LoginFailedAttemptsCount.HasValue || response.Result.LoginFailedAttemptsCount <= NO_ATTEMPS)
                {
                    await HudService.ShowAlertAsync(Strings.AppName, response?.ErrorMessage);
                }
                else if (response.Result.LoginFailedAttemptsCount < MAX_ATTEMPS)
                {
                    ServiceLocator.Get<IAnalyticsService>().ClassicLoginFailedByInvalidCredentialsEvent();
                    // ErrorMessage acts as a format string. With a count of 1, any {0} in it
                    // becomes 3 - 1 = 2 attempts left; with a count of 2 it becomes 1.
                    await HudService.ShowAlertAsync(Strings.AppName, string.Format(response.ErrorMessage, MAX_ATTEMPS - response.Result.LoginFailedAttemptsCount));
                }
                else
                {
                    // The continue function pops the pushed screen, returning to the previous
                    // page.
                    Func<Task> dismissAction = () => NavigationService.PopAsync();
                    // The remaining time is passed as text and is null when the server sent no
                    // unlock time.
                    await NavigationService.PushAsync(nameof(AlertWithTimerViewModel), new Dictionary<ushort, object>
                    {
                        { AlertWithTimerViewModel.PARAM_TITLE, Strings.IncorrectLoginBlockTitle },
                        { AlertWithTimerViewModel.PARAM_MESSAGE, Strings.IncorrectLoginBlockMessage },
                        { AlertWithTimerViewModel.PARAM_IMAGE_NAME, "alert_clock" },
                        { AlertWithTimerViewModel.PARAM_CONTINUE_TEXT,Strings.OpenExternalSiteBackButton },
                        { AlertWithTimerViewModel.PARAM_CONTINUE_FUNC, dismissAction },
                        { AlertWithTimerViewModel.PARAM_TIME, response.Result.TimeRemainingToUnlock?.ToString()}
                    });
                }
            }
            else
            {
                // Without a user result there is no count, so only the block title and the message
                // are shown.
                await HudService.ShowAlertAsync(Strings.IncorrectLoginBlockTitle, response?.ErrorMessage);
            }
        }
    }
}
