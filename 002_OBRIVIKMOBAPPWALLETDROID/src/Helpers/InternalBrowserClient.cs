namespace OBRIVIK.MOB.APP.WALLET.DROID.Helpers
{
    using Android.Graphics;
    using Android.Webkit;

    using System;

    /// <summary>
    /// Represents a browser client for handle callbacks from the Web View.
    /// </summary>
    public class InternalBrowserClient : WebViewClient
    {
        #region Fields

        private bool isReceivedError;
        #endregion

        #region Events

        /// <summary>
        /// Occurs when the page starts loading.
        /// </summary>
        public event EventHandler OnPageStartedEvent;

        /// <summary>
        /// Occurs when the page has finished loading.
        /// </summary>
        public event EventHandler OnPageFinishedEvent;

        /// <summary>
        /// Occurs when the browser received an error.
        /// </summary>
        public event EventHandler OnReceivedErrorEvent;
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether the browser can navigate to a
        /// new page.
        /// </summary>
        public bool CanNavigate { get; set; }

        /// <summary>
        /// Gets or sets an action to execute when the page has finished loading.
        /// </summary>
        public Action<string> OnPageFinishedAction { get; set; }

        /// <summary>
        /// Gets or sets a function to validate if the browser can navigate to a
        /// given URL.
        /// </summary>
        public Func<string, bool> CanNavigateAction { get; set; }
        #endregion

        #region Methods

        /// <inheritdoc/>
        public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
        {
            if (view is null || request is null)
            {
                return false;
            }

            // Returning true when the URL is rejected tells the WebView the load was handled, so
            // the navigation is dropped.
            if (this.CanNavigateAction != null && !this.CanNavigateAction(request.Url.ToString()))
            {
                return true;
            }

            // When navigation is allowed, the URL is loaded into the same view and true is
            // returned. When it is not, false lets the WebView load the URL itself.
            if (this.CanNavigate)
            {
                view.LoadUrl(request.Url.ToString());
            }

            return this.CanNavigate;
        }

        /// <inheritdoc/>
        public override void OnPageStarted(WebView view, string url, Bitmap favicon)
        {
            base.OnPageStarted(view, url, favicon);

            this.OnPageStartedEvent?.Invoke(this, EventArgs.Empty);
            // The flag is reset at each page start, so only errors reported after this start are
            // surfaced when the page finishes.
            this.isReceivedError = false;
        }

        /// <inheritdoc/>
        public override void OnPageFinished(WebView view, string url)
        {
            base.OnPageFinished(view, url);

            this.OnPageFinishedAction?.Invoke(url);
            this.OnPageFinishedEvent?.Invoke(this, EventArgs.Empty);

            // Errors are not raised when they arrive but are held until the page finishes, after
            // the finish action and event have run.
            if (this.isReceivedError)
            {
                this.OnReceivedErrorEvent?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <inheritdoc/>
        public override void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error)
        {
            base.OnReceivedError(view, request, error);

            // Only the most recent page's errors are reported, because OnPageStarted clears this
            // flag.
            this.isReceivedError = true;
        }
        #endregion
    }
}
