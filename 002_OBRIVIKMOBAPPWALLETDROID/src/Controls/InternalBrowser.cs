using System;

using Android.Content;
using Android.Util;
using Android.Webkit;

using OBRIVIK.MOB.APP.WALLET.DROID.Helpers;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Controls
{
    /// <summary>
    /// A web view with JavaScript on whose page callbacks and navigation checks go through its
    /// own InternalBrowserClient; the properties and events here are those of the client.
    /// </summary>
    public class InternalBrowser : WebView
    {
        #region Fields

        private readonly InternalBrowserClient client = new InternalBrowserClient();
        #endregion

        #region Constructors

        public InternalBrowser(Context context) : base(context)
        {
            Initialize();
        }

        public InternalBrowser(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }
        #endregion

        #region Events

        /// <summary>
        /// Occurs when the page starts loading.
        /// </summary>
        public event EventHandler OnPageStartedEvent
        {
            add => client.OnPageStartedEvent += value;
            remove => client.OnPageStartedEvent -= value;
        }

        /// <summary>
        /// Occurs when the page has finished loading.
        /// </summary>
        public event EventHandler OnPageFinished
        {
            add => client.OnPageFinishedEvent += value;
            remove => client.OnPageFinishedEvent -= value;
        }

        /// <summary>
        /// Occurs after a page that received an error has finished loading.
        /// </summary>
        public event EventHandler OnReceivedErrorEvent
        {
            add => client.OnReceivedErrorEvent += value;
            remove => client.OnReceivedErrorEvent -= value;
        }
        #endregion

        #region Properties

        /// <summary>
        /// When true, allowed links are loaded in this view instead of being handed to the system.
        /// </summary>
        public bool CanNavigate
        {
            get => client.CanNavigate;
            set => client.CanNavigate = value;
        }

        public Action<string> OnPageFinishedAction
        {
            get => client.OnPageFinishedAction;
            set => client.OnPageFinishedAction = value;
        }

        /// <summary>
        /// Decides for each requested URL whether the browser may go there.
        /// </summary>
        public Func<string, bool> CanNavigateAction
        {
            get => client.CanNavigateAction;
            set => client.CanNavigateAction = value;
        }
        #endregion

        #region Methods

        private void Initialize()
        {
            Settings.JavaScriptEnabled = true;
            SetWebViewClient(client);
        }
        #endregion
    }
}
