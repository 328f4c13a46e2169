/*
 * Shows a generic alert whose image, title, message, input text, button texts and actions come
 * from navigation parameters keyed by the ushort constants below. When pushed, it fills the view
 * and stores the continue and cancel actions that the commands run. When navigated back to, it
 * passes any MFA value on by popping itself.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.ViewModels
{
    public class AlertViewModel : BaseViewModel
    {
        public static readonly ushort PARAM_IMAGE_NAME = 0;
        public static readonly ushort PARAM_TITLE = 1;
        public static readonly ushort PARAM_MESSAGE = 2;
        public static readonly ushort PARAM_CONTINUE_FUNC = 3;
        public static readonly ushort PARAM_CONTINUE_TEXT = 4;
        public static readonly ushort PARAM_CANCEL_FUNC = 5;
        public static readonly ushort PARAM_CANCEL_TEXT = 6;
        public static readonly ushort PARAM_INPUT_TEXT = 7;

        /// <summary>
        /// The default lets ContinueCommand close the alert even when no action is supplied or
        /// Navigated has not run.
        /// </summary>
        private Func<Task> continueFunc = () => NavigationService.PopAsync();
        private Func<Task> cancelFunc;

        public IAlertView View { get; set; }
        public ICommand ContinueCommand => new Command(async () => await continueFunc());
        public ICommand CancelCommand => new Command(async () => await cancelFunc());

        public override void Navigated(NavigationParameters navParams)
        {
            base.Navigated(navParams);

            if (navParams is null)
                return;

            if (navParams.IsPushed())
            {
                View.ImageName = navParams.GetValue(PARAM_IMAGE_NAME, string.Empty, false);
                View.Title = navParams.GetValue(PARAM_TITLE, string.Empty, false);
                View.Message = navParams.GetValue(PARAM_MESSAGE, string.Empty, false);
                View.InputText = navParams.GetValue(PARAM_INPUT_TEXT, string.Empty, false);
                // A missing continue action falls back to popping. The cancel text is set only
                // when a cancel action is passed, and the default text is used if none is given.
                continueFunc = navParams.GetValue<Func<Task>>(PARAM_CONTINUE_FUNC, default, false) ?? (() => NavigationService.PopAsync());
                View.AcceptButtonText = navParams.GetValue<string>(PARAM_CONTINUE_TEXT, default, false) ?? Strings.AlertDefaultAcceptButtonText;
                cancelFunc = navParams.GetValue<Func<Task>>(PARAM_CANCEL_FUNC, default, false);
                if (cancelFunc != null)
                {
                    View.CancelButtonText = navParams.GetValue<string>(PARAM_CANCEL_TEXT, default, false) ?? Strings.AlertDefaultCancelButtonText;
                }
            }
            else
            {
                // When the alert is not being pushed, an MFA value found in the parameters is
                // passed back by popping this alert under the same key.
                var mfa = navParams.GetValue<string>(LoginViewModel.PARAM_MFA, default, false);
                if (mfa != null)
                    NavigationService.Pop(LoginViewModel.PARAM_MFA, mfa);
            }
        }
    }
}
