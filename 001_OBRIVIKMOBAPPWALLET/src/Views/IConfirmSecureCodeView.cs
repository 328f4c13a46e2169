/*
 * Describes the secure code screen: the code with its validator and Ok flag, flags for confirming
 * and requesting a new code, and the label and button texts for the request. It also holds
 * settable body, email label and sub-body texts and an IsRegister flag.
 */
using System;
using OBRIVIK.MOB.APP.WALLET.Models;

namespace OBRIVIK.MOB.APP.WALLET.Views
{
    public interface IConfirmSecureCodeView : IView
    {
        string CodeNumber { get; set; }
        Func<string, ControlValidation> CodeNumberValidation { get; set; }
        bool IsCodeOk { get; }
        bool CanConfirm { get; set; }
        bool CanRequestNewCode { get; set; }
        string SendNewCodeLabel { get; set; }
        string SendNewCodeButton { get; set; }
        bool IsRegister { get; set; }
        public string BodyText { get; set; }
        public string EmailLabel { get; set; }
        public string SubBodyText { get; set; }
        public bool IsShowEmailButtonVisible { get; set; }

        /// <summary>
        /// The message is HTML; isError tells the view whether the message reports a wrong
        /// code.
        /// </summary>
        void ShowMessage(string html, bool isError = false);
        /// <summary>
        /// Show and hide calls for the success message after a new code is sent.
        /// </summary>
        void ShowSendNewCodeSuccess(string message);
        void HideSendNewCodeSuccess();
    }
}
