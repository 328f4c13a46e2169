/*
 * Reacts to a failed add-card response by pushing an alert that shows the response message; the
 * alert's continue action either goes back through the navigation stack or ends the session.
 * Services are fetched from ServiceLocator on each property access. The continuation is chosen
 * from the parsed error code and handed to the alert as a delegate instead of being run here.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.ViewModels;

namespace OBRIVIK.MOB.APP.WALLET.Helpers.AddCard
{
    public class HandleAddCardLocked : IHandleErrorAddCard
    {
        protected static INavigationService NavigationService => ServiceLocator.Get<INavigationService>();
        protected static IHudService HudService => ServiceLocator.Get<IHudService>();
        protected static IStringsService Strings => ServiceLocator.Get<IStringsService>();

        static ISessionService SessionService => ServiceLocator.Get<ISessionService>();
        static IIntercomService IntercomService => ServiceLocator.Get<IIntercomService>();

        public async Task Handle(ApiResponse response)
        {
            // A null response or a blank ErrorMessage shows no alert at all.
            if (response != null && !string.IsNullOrWhiteSpace(response.ErrorMessage))
            {
                // A missing or non-numeric Code leaves responseCode at 0, which selects the single
                // pop below.
                _ = int.TryParse(response.Code, out var responseCode);

                var backToInitFlow = new Func<Task>(async () =>
                {
                    await NavigationService.PopAsync();
                    // Too many tries (2216) pops one extra screen.
                    if (responseCode == (int)ApiServiceErrorCode.AddCardErrorManyTriesBlock)
                        await NavigationService.PopAsync();
                });

                var logout = new Func<Task>(async () =>
                {
                    // The session is closed and Intercom logged out before the root is reset to
                    // the launcher with an empty email.
                    SessionService.CloseSession();
                    IntercomService.Logout();
                    await NavigationService.SetRootAsync(
                        nameof(LauncherViewModel),
                        LoginViewModel.PARAM_EMAIL,
                        string.Empty);
                });

                // Only 2210 logs out; every other code goes back through the stack.
                var continueFn = responseCode == (int)ApiServiceErrorCode.AddCardErrorBlockAccount ? (Func<Task>)logout : backToInitFlow;

                await NavigationService.PushAsync(nameof(AlertViewModel), new Dictionary<ushort, object>
                {
                    { AlertWithTimerViewModel.PARAM_TITLE, Strings.AlertCvvLockTitle },
                    { AlertWithTimerViewModel.PARAM_MESSAGE, response.ErrorMessage },
                    { AlertWithTimerViewModel.PARAM_IMAGE_NAME, "alert_clock" },
                    { AlertWithTimerViewModel.PARAM_CONTINUE_TEXT, Strings.ActivateCvvViewCvvContinue },
                    { AlertWithTimerViewModel.PARAM_CONTINUE_FUNC, continueFn },
                });
            }
        }
    }
}
