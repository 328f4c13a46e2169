// Stand-in for Android.Webkit (Mono.Android): a web view that renders nothing. It keeps the URL it has loaded
// and its back history, and tells its WebViewClient that each page started and finished loading (on the main
// thread, after the load call returns, as Android does). The host makes the page navigate (FollowLink: the
// client's ShouldOverrideUrlLoading is asked first, as for a link or a redirect) and calls the page script's
// bridge objects (CallJavascriptInterface).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Webkit
{
    /// <summary>Marks a method page script may call on an object added with AddJavascriptInterface.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class JavascriptInterfaceAttribute : Attribute
    {
    }

    public interface IWebResourceRequest : IJavaObject
    {
        Android.Net.Uri Url { get; }
        bool IsForMainFrame { get; }
        bool IsRedirect { get; }
        bool HasGesture { get; }
        string Method { get; }
    }

    public class WebResourceError : Java.Lang.Object
    {
        internal WebResourceError()
        {
        }
    }

    public class WebSettings : Java.Lang.Object
    {
        internal WebSettings()
        {
        }

        public bool JavaScriptEnabled { get; set; }
    }

    /// <summary>Receives the web view's page events; a subclass overrides what it needs.</summary>
    public class WebViewClient : Java.Lang.Object
    {
        /// <summary>True when the app handles the navigation itself (the web view then does not load it).</summary>
        public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request) => false;

        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon)
        {
        }

        public virtual void OnPageFinished(WebView view, string url)
        {
        }

        public virtual void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error)
        {
        }
    }

    /// <summary>Shows web pages (here: keeps the URL of the page it would show).</summary>
    public class WebView : ViewGroup
    {
        readonly List<string> history = new List<string>();
        readonly Dictionary<string, Java.Lang.Object> javascriptInterfaces = new Dictionary<string, Java.Lang.Object>();
        int current = -1;

        public WebView(Context context) : base(context)
        {
        }

        public WebView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public WebView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public WebView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        protected WebView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public WebSettings Settings { get; } = new WebSettings();

        public WebViewClient WebViewClient { get; private set; }

        /// <summary>The URL of the current page (null before the first load).</summary>
        public string Url => current < 0 ? null : history[current];

        /// <summary>The HTML given with LoadDataWithBaseURL for the current load, if any.</summary>
        public string Data { get; private set; }

        public void SetWebViewClient(WebViewClient client) => WebViewClient = client;

        public virtual void LoadUrl(string url)
        {
            Data = null;
            Open(url, addToHistory: true);
        }

        public virtual void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            Data = data;
            Open(baseUrl ?? "about:blank", addToHistory: true);
        }

        public virtual bool CanGoBack() => current > 0;

        public virtual void GoBack()
        {
            if (!CanGoBack())
                return;
            current--;
            Open(history[current], addToHistory: false);
        }

        public virtual void AddJavascriptInterface(Java.Lang.Object @object, string name) => javascriptInterfaces[name] = @object;

        public virtual void RemoveJavascriptInterface(string name) => javascriptInterfaces.Remove(name);

        void Open(string url, bool addToHistory)
        {
            if (addToHistory)
            {
                history.RemoveRange(current + 1, history.Count - current - 1);
                history.Add(url);
                current = history.Count - 1;
            }
            var main = new Handler(Looper.MainLooper);
            main.Post(() =>
            {
                if (!IsDisposed)
                    WebViewClient?.OnPageStarted(this, url, null);
            });
            main.Post(() =>
            {
                if (!IsDisposed)
                    WebViewClient?.OnPageFinished(this, url);
            });
        }

        #region Host side

        /// <summary>
        /// Host: the page navigates to a URL (a link the user taps, or a redirect). The client may take it over
        /// through ShouldOverrideUrlLoading; otherwise the view loads it. Runs on the main thread.
        /// </summary>
        public void FollowLink(string url, bool isRedirect = false)
        {
            new Handler(Looper.MainLooper).Post(() =>
            {
                var request = new WebResourceRequest(Android.Net.Uri.Parse(url), isRedirect);
                if (WebViewClient?.ShouldOverrideUrlLoading(this, request) != true)
                    LoadUrl(url);
            });
        }

        /// <summary>
        /// Host: the page's script calls name.method(arguments) on an object added with AddJavascriptInterface
        /// (only methods marked [JavascriptInterface] can be called). Runs on the calling thread, as the script
        /// bridge does. Returns the method's result.
        /// </summary>
        public object CallJavascriptInterface(string name, string method, params object[] arguments)
        {
            if (!Settings.JavaScriptEnabled)
                throw new InvalidOperationException("JavaScript is not enabled in this web view.");
            if (!javascriptInterfaces.TryGetValue(name, out var target))
                throw new InvalidOperationException($"The page has no object named {name}.");
            var methodInfo = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(m => m.Name == method && m.GetCustomAttribute<JavascriptInterfaceAttribute>() != null && m.GetParameters().Length == arguments.Length)
                ?? throw new InvalidOperationException($"{name}.{method} is not a JavaScript interface method.");
            return methodInfo.Invoke(target, arguments);
        }

        sealed class WebResourceRequest : Java.Lang.Object, IWebResourceRequest
        {
            public WebResourceRequest(Android.Net.Uri url, bool isRedirect)
            {
                Url = url;
                IsRedirect = isRedirect;
            }

            public Android.Net.Uri Url { get; }
            public bool IsForMainFrame => true;
            public bool IsRedirect { get; }
            public bool HasGesture => !IsRedirect;
            public string Method => "GET";
        }

        #endregion
    }
}
