/*
 * Lets JavaScript running in a WebView call LoadNoticeOfPrivacy, which runs the command supplied
 * when the object was created.
 */
using System.Windows.Input;

using Android.Webkit;

using OBRIVIK.MOB.APP.WALLET.Helpers;

using Java.Interop;
using Java.Lang;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Helpers.JSInterface
{
    public class NoticeOfPrivacyJSInterface : Object
    {
        private readonly ICommand command;

        public NoticeOfPrivacyJSInterface(ICommand command)
        {
            this.command = command;
        }

        /// <summary>
        /// Export fixes the name page script uses to call this method.
        /// </summary>
        [JavascriptInterface, Export("LoadNoticeOfPrivacy")]
        public void LoadNoticeOfPrivacy() => command.Execute();
    }
}
