/*
 * Shows an error image and message with a retry button. A push must carry the retry Action, or the
 * page pops at once.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.ViewModels
{
    public class ErrorViewModel : BaseViewModel
    {
        /// <summary>
        /// This key has no initializer, so its value is 0; PARAM_TEXT and PARAM_RETRY follow as 1
        /// and 2.
        /// </summary>
        public static readonly ushort PARAM_IMAGE_NAME;
        public static readonly ushort PARAM_TEXT = 1;
        public static readonly ushort PARAM_RETRY = 2;

        private Action retryAction;

        public IErrorView View { get; set; }

        public ICommand RetryCommand => new Command(async () => await RetryAsync());

        public override void Navigated(NavigationParameters navParams)
        {
            base.Navigated(navParams);

            if (navParams != null && navParams.IsPushed())
            {
                // A missing image name or message text defaults to an empty string.
                View.ImageName = navParams.GetValue<string>(PARAM_IMAGE_NAME, string.Empty);
                View.ErrorMessage = navParams.GetValue<string>(PARAM_TEXT, string.Empty);
                retryAction = navParams.GetValue<Action>(PARAM_RETRY);

                if (retryAction == null)
                {
                    NavigationService.Pop();
                }
            }
        }

        /// <summary>
        /// Pops the error page before invoking the retry action, so the retried work runs from the
        /// page underneath. Any exception from either step is tracked together with the shown
        /// message instead of propagating.
        /// </summary>
        public async Task RetryAsync()
        {
            try 
            {
                await NavigationService.PopAsync();

                retryAction.Invoke();
            } 
            catch (Exception e)
            {
                e.Track(new Dictionary<string, string>
                {
                    { "PARAM_TEXT", View.ErrorMessage },
                });
            }
        }
    }
}
