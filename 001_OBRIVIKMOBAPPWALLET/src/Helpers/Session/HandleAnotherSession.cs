/*
 * Resolves a login rejected because another session is active: once the user confirms, it closes
 * that session by the response's identifier and reruns the original action.
 */
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.Views;
using System;
using System.Threading.Tasks;

namespace OBRIVIK.MOB.APP.WALLET.Helpers.Session
{
    public class HandleAnotherSession : IHandleErrorSession
    {
        protected static ISessionService SessionService => ServiceLocator.Get<ISessionService>();
        protected static IHudService HudService => ServiceLocator.Get<IHudService>();
        protected static IStringsService Strings => ServiceLocator.Get<IStringsService>();

        public async Task Handle(ApiResponse<UserDto> response, Action retryAction, ILoginView view)
        {
            if (await HudService.ShowQuestionAsync(Strings.AnotherSessionTitleAlert, Strings.AnotherSessionMessageAlert, Strings.AnotherSessionOkButtonAlert))
            {
                // Closing comes before the retry so the retried call no longer meets the other
                // session; a null response passes a null identifier.
                await SessionService.CloseSessionFromService(response?.Result?.Identifier);
                retryAction?.Invoke();
            }
        }
    }
}
