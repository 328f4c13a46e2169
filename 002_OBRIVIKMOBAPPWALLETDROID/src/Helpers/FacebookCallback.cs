/*
 * Turns each outcome of a Facebook login (cancel, error or success) into one
 * ApiResponse<LoginResult> and passes it to OnLoginFinished, so callers handle all three in one
 * place; with no delegate set, every outcome is dropped.
 */
namespace OBRIVIK.MOB.APP.WALLET.DROID.Helpers
{
    using System;

    using OBRIVIK.MOB.APP.WALLET.Enums;
    using OBRIVIK.MOB.APP.WALLET.Models;
    using OBRIVIK.MOB.APP.WALLET.Services;
    using Java.Lang;

    using Xamarin.Facebook;
    using Xamarin.Facebook.Login;

    /// <summary>
    /// Represents a Facebook Login callback.
    /// </summary>
    public class FacebookCallback : Java.Lang.Object, IFacebookCallback
    {
        #region Properties

        /// <summary>
        /// Gets or sets the login operation finished action.
        /// </summary>
        public Action<ApiResponse<LoginResult>> OnLoginFinished { get; set; }
        #endregion

        #region Methods

        /// <inheritdoc/>
        public void OnCancel()
        {
            this.OnLoginFinished?.Invoke(new ApiResponse<LoginResult>(ApiResponseType.Cancel));
        }

        /// <inheritdoc/>
        public void OnError(FacebookException error)
        {
            // Only an exact match of this message text counts as a connection error; any other
            // message, or a null error, becomes a service error.
            if (error?.Message == "CONNECTION_FAILURE: CONNECTION_FAILURE")
            {
                this.OnLoginFinished?.Invoke(new ApiResponse<LoginResult>(ApiResponseType.ConnectionError));
            }
            else
            {
                // Keeps the platform's message for display, falling back to the app's default
                // alert text when the error or its message is null.
                var responseDto = new ApiResponse<LoginResult>(ApiResponseType.ServiceError) { ErrorMessage = error?.Message ?? ServiceLocator.Get<IStringsService>().AlertErrorDefault };
                this.OnLoginFinished?.Invoke(responseDto);
            }
        }

        /// <inheritdoc/>
        public void OnSuccess(Java.Lang.Object result)
        {
            // The 'as' cast yields null when the result is not a LoginResult.
            this.OnLoginFinished?.Invoke(new ApiResponse<LoginResult>(result as LoginResult));
        }
        #endregion
    }
}
