namespace OBRIVIK.MOB.APP.WALLET.DROID.Helpers
{
    using Org.Json;

    using System;

    using Xamarin.Facebook;

    /// <summary>
    /// Represents the User JSON object in a Graph Request (Me).
    /// </summary>
    public class GraphCallback : Java.Lang.Object, GraphRequest.IGraphJSONObjectCallback
    {
        #region Properties

        /// <summary>
        /// Gets or sets the action when a Graph Request is completed.
        /// </summary>
        public Action<JSONObject, GraphResponse> OnGraphRequestCompleted { get; set; }
        #endregion

        #region Methods

        /// <inheritdoc/>
        public void OnCompleted(JSONObject @object, GraphResponse response)
        {
            // The JSON object and response are passed through unchanged. Nothing runs when no
            // action is set.
            this.OnGraphRequestCompleted?.Invoke(@object, response);
        }
        #endregion
    }
}
