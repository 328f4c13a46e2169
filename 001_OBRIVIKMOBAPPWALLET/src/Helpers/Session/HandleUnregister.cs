/*
 * Handles a login response for an unregistered account by asking, with the response message and a
 * register button, whether to register. Only a positive answer pushes the email registration
 * screen; otherwise nothing happens.
 */
using System;
using System.Threading.Tasks;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.ViewModels;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.Helpers.Session
{
    public class HandleUnregister : IHandleErrorSession
    {
        protected static INavigationService NavigationService => ServiceLocator.Get<INavigationService>();
        protected static IHudService HudService => ServiceLocator.Get<IHudService>();
        protected static IStringsService Strings => ServiceLocator.Get<IStringsService>();
        
        public async Task Handle(ApiResponse<UserDto> response, Action retryAction, ILoginView view)
        {
            // A null response yields a null message through ?., and the question is still shown.
            if (await HudService.ShowQuestionAsync(Strings.LoginViewLoginOptionsTitleQuestion, response?.ErrorMessage,
                Strings.LauncherViewRegisterButtonText))
            {
                await NavigationService.PushAsync(nameof(RegisterEmailSectionViewModel));
            }
        }
    }
}
