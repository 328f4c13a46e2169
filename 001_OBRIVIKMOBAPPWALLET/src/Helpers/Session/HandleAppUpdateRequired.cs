/*
 * Tells the user a newer app version is required, showing the server's message with a second
 * button that opens the app's store page.
 */
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.Views;
using System;
using System.Threading.Tasks;

namespace OBRIVIK.MOB.APP.WALLET.Helpers.Session
{
    public class HandleAppUpdateRequired : IHandleErrorSession
    {
        protected static IHudService HudService => ServiceLocator.Get<IHudService>();
        protected static IStringsService Strings => ServiceLocator.Get<IStringsService>();
        protected static IGeneralService GeneralService => ServiceLocator.Get<IGeneralService>();

        public async Task Handle(ApiResponse<UserDto> response, Action retryAction, ILoginView view)
        {
            if (response != null)
            {
                // The async lambda is stored as an Action, so the store call is started without
                // the alert awaiting its completion.
                Action dismissAction = async () => await GeneralService.ShowAppInStoreAsync();
                await HudService.ShowAlertAsync(Strings.AppName, response?.ErrorMessage, Strings.ErrorOkButton, Strings.ErrorUpdateAppGoToStoreButton, dismissAction);
            }
            else
            {
                // Reached only with a null response; this alert uses the block title instead of
                // the app name.
                await HudService.ShowAlertAsync(Strings.IncorrectLoginBlockTitle, response?.ErrorMessage);
            }
        }
    }
}
