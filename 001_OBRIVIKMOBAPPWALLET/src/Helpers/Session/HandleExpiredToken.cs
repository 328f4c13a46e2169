/*
 * Reacts once to an expired or rejected token by alerting the user and pushing the login screen.
 */
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.Views;
using System;
using System.Threading.Tasks;

namespace OBRIVIK.MOB.APP.WALLET.Helpers.Session
{
    public class HandleExpiredToken : IHandleErrorSession
    {
        protected static INavigationService NavigationService => ServiceLocator.Get<INavigationService>();
        protected static IHudService HudService => ServiceLocator.Get<IHudService>();
        protected static IStringsService StringsService => ServiceLocator.Get<IStringsService>();
        protected static ISessionService SessionService => ServiceLocator.Get<ISessionService>();

        public async Task Handle(ApiResponse<UserDto> response, Action retryAction, ILoginView view)
        {
            // The flag is set before any await, so several failing requests in a row produce one
            // alert and one navigation. It is not cleared here, so later calls do nothing until it
            // is reset.
            if (!SessionService.ExpiredSession)
            {
                SessionService.ExpiredSession = true;
                await HudService.ShowAlertAsync(StringsService.AppName, response?.ErrorMessage, StringsService.CancellationFolioAlertButton);
                await NavigationService.PushAsync("LoginViewModel");
            }
        }
    }
}
