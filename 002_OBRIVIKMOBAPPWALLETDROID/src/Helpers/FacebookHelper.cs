/*
 * Logs a user in through the Facebook SDK and turns the outcome into an ApiResponse carrying the
 * account's email and Facebook user id. PrepareFacebook must run first, since it creates the
 * callback manager that each login registers against. A login clears any existing session,
 * registers a callback, starts the permission request and awaits a completion source. That source
 * is settled either by the Graph "me" request or directly on a failed login. The login callback
 * also waits on OnResumeAction, which code outside this class must complete before the login can
 * finish.
 */
using Android.App;
using Android.OS;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Services;
using Org.Json;
using System.Threading.Tasks;
using Xamarin.Facebook;
using Xamarin.Facebook.AppEvents;
using Xamarin.Facebook.Login;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Helpers
{
    public class FacebookHelper
    {
        const string FIELD_EMAIL = "email";
        const string FIELD_PUBLIC_PROFILE = "public_profile";
        const string FIELD_FIELDS = "fields";
        /// <summary>
        /// GetApiResponseError matches this text exactly, so any other wording counts as a generic
        /// error.
        /// </summary>
        const string ERROR_NO_INTERNET = "java.net.UnknownHostException: Unable to resolve host \"graph.facebook.com\": No address associated with hostname";

        public TaskCompletionSource<bool> OnResumeAction { get; set; }
        public ICallbackManager Callback { get; private set; }

        public void PrepareFacebook(Application application)
        {
            FacebookSdk.FullyInitialize();
            AppEventsLogger.ActivateApp(application);
            Callback = CallbackManagerFactory.Create();
        }

        public static void FacebookLogoutIfIsNecessary()
        {
            if (AccessToken.CurrentAccessToken != null)
            {
                LoginManager.Instance.LogOut();
            }
        }

        public async Task<ApiResponse<UserDto>> LoginWithFacebookAsync(IHudService hudService, Activity activity)
        {
            TaskCompletionSource<ApiResponse<UserDto>> tcsLogin = new TaskCompletionSource<ApiResponse<UserDto>>();
            FacebookLogoutIfIsNecessary();
            // A fresh source is made for each login, and the callback reads the field when it
            // fires, so it waits on whichever source is current at that moment.
            OnResumeAction = new TaskCompletionSource<bool>();
            LoginManager.Instance.RegisterCallback(Callback,
                   new FacebookCallback
                   {
                       OnLoginFinished = async (ApiResponse<LoginResult> apiResponse) =>
                       {
                           await OnResumeAction.Task;
                           if (apiResponse.Type == Enums.ApiResponseType.Successful)
                           {
                               await hudService.ShowProgressAsync();
                               GraphRequest graph = GraphRequest.NewMeRequest(
                                       apiResponse.Result.AccessToken,
                                       new GraphCallback
                                       {
                                           OnGraphRequestCompleted = (obj, response) =>
                                           {
                                               tcsLogin.SetResult(ProcessGraph(obj, response, apiResponse));
                                           }
                                       });
                               graph.Parameters = new Bundle();
                               // Only the email field is requested, and ProcessGraph treats a
                               // reply without it as an error.
                               graph.Parameters.PutString(FIELD_FIELDS, FIELD_EMAIL);
                               graph.ExecuteAsync();

                           }
                           else
                           {
                               // Cancelled and failed logins keep their response type, but they
                               // always carry the default alert text.
                               tcsLogin.SetResult(new ApiResponse<UserDto>(apiResponse.Type, ServiceLocator.Get<IStringsService>().AlertErrorDefault));
                           }
                       }
                   });
            LoginManager.Instance.LogInWithReadPermissions(activity, new[] { FIELD_PUBLIC_PROFILE, FIELD_EMAIL });
            // ConfigureAwait(false) lets the continuation resume off the captured context, so
            // callers should not assume they are back on the UI thread.
            return await tcsLogin.Task.ConfigureAwait(false);
        }

        /// <summary>
        /// Graph errors take precedence. Otherwise a missing or null email gives a generic Error
        /// with the default alert text. For example, a reply that carries an error gives Error or
        /// NetworkError. A reply with no error and an email field gives Successful with that email.
        /// </summary>
        public ApiResponse<UserDto> ProcessGraph(JSONObject obj, GraphResponse response, ApiResponse<LoginResult> apiResponse)
        {
            ApiResponse<UserDto> apiResponseError = GetApiResponseError(response);
            if (apiResponseError != null)
            {
                return apiResponseError;
            }
            var apiResponseSuccessful = GetApiResponseSuccessful(obj, apiResponse);
            if (apiResponseSuccessful == null)
            {
                return new ApiResponse<UserDto>
                {
                    Type = Enums.ApiResponseType.Error,
                    ErrorMessage = ServiceLocator.Get<IStringsService>().AlertErrorDefault
                };
            }
            else
            {
                return apiResponseSuccessful;
            }

        }

        /// <summary>
        /// Returns null rather than an error object when the email is absent, so ProcessGraph can
        /// substitute its own error. The Facebook id comes from the login token and may be null.
        /// </summary>
        ApiResponse<UserDto> GetApiResponseSuccessful(JSONObject obj, ApiResponse<LoginResult> apiResponse)
        {
            ApiResponse<UserDto> apiResponseSuccessful = new ApiResponse<UserDto>();
            if (obj != null && obj.Has(FIELD_EMAIL))
            {
                string email = obj.GetString(FIELD_EMAIL);
                if (email != null)
                {
                    apiResponseSuccessful.Type = Enums.ApiResponseType.Successful;
                    apiResponseSuccessful.Result = new UserDto
                    {
                        Email = email,
                        FacebookIdentifier = apiResponse?.Result?.AccessToken?.UserId
                    };
                }
                else
                {
                    apiResponseSuccessful = null;
                }
            }
            else
            {
                apiResponseSuccessful = null;
            }

            return apiResponseSuccessful;
        }

        static ApiResponse<UserDto> GetApiResponseError(GraphResponse response)
        {
            if (response?.Error != null)
            {
                ApiResponse<UserDto> apiResponseError = new ApiResponse<UserDto>();
                // Only this case gets NetworkError, and it is left without an ErrorMessage. Every
                // other Graph error becomes Error with the default alert text.
                if (response.Error.ErrorMessage == ERROR_NO_INTERNET)
                {
                    apiResponseError.Type = Enums.ApiResponseType.NetworkError;
                }
                else
                {
                    apiResponseError.Type = Enums.ApiResponseType.Error;
                    apiResponseError.ErrorMessage = ServiceLocator.Get<IStringsService>().AlertErrorDefault;
                }
                return apiResponseError;
            }

            return null;
        }
    }
}
