/*
 * Gives an error page shown in a WebView two callbacks, Retry and Close, that invoke the actions
 * passed to the constructor.
 */
using System;

using Android.Webkit;

using Java.Interop;
using Java.Lang;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Helpers.JSInterface
{
    public class WebViewErrorJSInterface : Java.Lang.Object
    {
        private readonly Action btnCloseAction;
        private readonly Action btnRetryAction;

        public WebViewErrorJSInterface (Action btnClose, Action btnRetryvalue)
        {
            btnCloseAction = btnClose;
            btnRetryAction = btnRetryvalue;
        }

        /// <summary>
        /// Android calls JavaScript interface methods on a WebView background thread. Actions that
        /// touch views must move to the UI thread themselves, and both actions must be non-null.
        /// </summary>
        [JavascriptInterface, Export("Retry")]
        public void Retry() => btnRetryAction.Invoke();

        [JavascriptInterface, Export("Close")]
        public void Close() => btnCloseAction.Invoke();
    }
}
