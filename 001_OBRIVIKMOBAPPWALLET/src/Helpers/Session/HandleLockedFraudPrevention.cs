/*
 * Handles fraud-prevention locks and disabled accounts by logging an analytics event and showing
 * the server message. A call button is added when a phone number can be taken from that message.
 */
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.Views;
using System;
using System.Threading.Tasks;

namespace OBRIVIK.MOB.APP.WALLET.Helpers.Session
{
    public class HandleLockedFraudPrevention : IHandleErrorSession
    {
        protected static IHudService HudService => ServiceLocator.Get<IHudService>();
        protected static IStringsService Strings => ServiceLocator.Get<IStringsService>();
        protected static IGeneralService GeneralService => ServiceLocator.Get<IGeneralService>();

        public async Task Handle(ApiResponse<UserDto> response, Action retryAction, ILoginView view)
        {
            ServiceLocator.Get<IAnalyticsService>().ClassicLoginFailedByBlackListEmailEvent();
            if (response != null)
            {
                // The number comes from the message text; a null or empty result falls back to the
                // plain alert.
                string phone = response?.ErrorMessage.GetPhoneNumber();

                if (!string.IsNullOrEmpty(phone))
                {
                    // The async lambda runs as an Action, so the alert does not await opening the
                    // call app.
                    Action action = async () => await GeneralService.OpenCallAppAsync(phone);
                    await HudService.ShowAlertAsync(Strings.AppName, response?.ErrorMessage, Strings.AlertDefaultAcceptButtonText, Strings.CallButton, action);
                }
                else
                {
                    await HudService.ShowAlertAsync(Strings.AppName, response?.ErrorMessage);
                }
            }
            else
            {
                await HudService.ShowAlertAsync(Strings.IncorrectLoginBlockTitle, response?.ErrorMessage);
            }
        }
    }
}
