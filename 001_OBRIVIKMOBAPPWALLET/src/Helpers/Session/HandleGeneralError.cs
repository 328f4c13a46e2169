/*
 * Fallback for unmatched login error codes: it records an analytics event, then shows the
 * response's error message in a plain alert.
 */
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.Views;
using System;
using System.Threading.Tasks;

namespace OBRIVIK.MOB.APP.WALLET.Helpers.Session
{
    public class HandleGeneralError : IHandleErrorSession
    {
        public async Task Handle(ApiResponse<UserDto> response, Action retryAction, ILoginView view)
        {
            ServiceLocator.Get<IAnalyticsService>().ClassicLoginFailedByUnregisterUserEvent();
            await ServiceLocator.Get<IHudService>().ShowAlertAsync(response?.ErrorMessage);
        }
    }
}
