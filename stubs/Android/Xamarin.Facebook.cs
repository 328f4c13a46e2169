// Stand-in for the Facebook Android SDK binding (Xamarin.Facebook, .AppEvents, .Login). Facebook cannot be
// reached from this device, so nothing here makes up what the service would answer: there is never an
// access token, a login opens the SDK's login activity, which reports through the app's callback that
// Facebook login is unavailable and closes (the app's activity resumes, as after a real login screen), and a
// Graph request answers with an error.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Org.Json;

namespace Xamarin.Facebook
{
    public static class FacebookSdk
    {
        public static bool IsInitialized { get; private set; }

        public static void FullyInitialize() => IsInitialized = true;
    }

    /// <summary>Routes activity results to the SDK's callbacks.</summary>
    public interface ICallbackManager : Android.Runtime.IJavaObject
    {
    }

    public static class CallbackManagerFactory
    {
        public static ICallbackManager Create() => new CallbackManager();

        sealed class CallbackManager : Java.Lang.Object, ICallbackManager
        {
        }
    }

    public interface IFacebookCallback : Android.Runtime.IJavaObject
    {
        void OnCancel();
        void OnError(FacebookException error);
        void OnSuccess(Java.Lang.Object result);
    }

    public class FacebookException : Java.Lang.RuntimeException
    {
        public FacebookException(string message) : base(message)
        {
        }
    }

    /// <summary>A Facebook access token; this device never has one.</summary>
    public class AccessToken : Java.Lang.Object
    {
        AccessToken()
        {
        }

        public static AccessToken CurrentAccessToken => null;

        public string UserId { get; private set; }
    }

    public class FacebookRequestError : Java.Lang.Object
    {
        internal FacebookRequestError(string errorMessage)
        {
            ErrorMessage = errorMessage;
        }

        public string ErrorMessage { get; }
    }

    public class GraphResponse : Java.Lang.Object
    {
        internal GraphResponse(FacebookRequestError error)
        {
            Error = error;
        }

        public FacebookRequestError Error { get; }
    }

    /// <summary>A request to the Graph API.</summary>
    public class GraphRequest : Java.Lang.Object
    {
        readonly IGraphJSONObjectCallback callback;

        GraphRequest(AccessToken accessToken, IGraphJSONObjectCallback callback)
        {
            AccessToken = accessToken;
            this.callback = callback;
        }

        public AccessToken AccessToken { get; }

        public Bundle Parameters { get; set; }

        public static GraphRequest NewMeRequest(AccessToken accessToken, IGraphJSONObjectCallback callback) => new GraphRequest(accessToken, callback);

        /// <summary>Sends the request in the background; the callback gets (on the main thread) the error of an unreachable Graph API.</summary>
        public void ExecuteAsync()
        {
            var main = new Handler(Looper.MainLooper);
            System.Threading.Tasks.Task.Run(() => main.Post(() => callback?.OnCompleted(null, new GraphResponse(new FacebookRequestError("graph.facebook.com cannot be reached from this device")))));
        }

        public interface IGraphJSONObjectCallback : Android.Runtime.IJavaObject
        {
            void OnCompleted(JSONObject @object, GraphResponse response);
        }
    }

    /// <summary>The SDK's login screen: once shown, it finds Facebook unreachable, reports that and closes.</summary>
    public class FacebookActivity : Activity
    {
        protected override void OnResume()
        {
            base.OnResume();
            if (IsFinishing)
                return;
            Login.LoginManager.Instance.ReportUnavailable();
            Finish();
        }
    }
}

namespace Xamarin.Facebook.AppEvents
{
    public static class AppEventsLogger
    {
        /// <summary>The application whose app events are logged (kept; nothing is sent).</summary>
        public static Application ActivatedApplication { get; private set; }

        public static void ActivateApp(Application application) => ActivatedApplication = application;
    }
}

namespace Xamarin.Facebook.Login
{
    public class LoginResult : Java.Lang.Object
    {
        LoginResult()
        {
        }

        public AccessToken AccessToken { get; private set; }
    }

    public class LoginManager : Java.Lang.Object
    {
        IFacebookCallback callback;

        LoginManager()
        {
        }

        public static LoginManager Instance { get; } = new LoginManager();

        /// <summary>The read permissions of the last login asked for.</summary>
        public IList<string> RequestedPermissions { get; private set; }

        public void RegisterCallback(ICallbackManager callbackManager, IFacebookCallback callback) => this.callback = callback;

        public void LogOut()
        {
        }

        /// <summary>Opens the SDK's login activity over the given one.</summary>
        public void LogInWithReadPermissions(Activity activity, ICollection<string> permissions)
        {
            RequestedPermissions = new List<string>(permissions);
            activity.StartActivity(new Intent(activity, typeof(FacebookActivity)));
        }

        internal void ReportUnavailable() => callback?.OnError(new FacebookException("Facebook login is not available on this device."));
    }
}
