/*
 * Android IIntercomService that forwards each call to the Intercom Android binding. SetContext
 * must run before Init, because Init passes the stored Application to Intercom.Initialize. The
 * remaining methods go through Intercom.Client(), so they depend on Init having run.
 */
using System;

using Android.App;
using Binding.Intercom.Android;
using Binding.Intercom.Android.Identity;

namespace Plugin.IntercomService
{
    public class IntercomServiceImplementation : IIntercomService
    {
        Application application;

        public void SetContext(Object obj)
        {
            // The cast throws InvalidCastException when obj is not an Android Application.
            application = (Application)obj;
        }

        /// <summary>
        /// Only the Android key and app ID are used; the iOS arguments have no effect here.
        /// </summary>
        public void Init(string apiKeyDroid, string appIdDroid, string apiKeyiOS, string appIdiOS)
        {
            Intercom.Initialize(application, apiKeyDroid, appIdDroid);
        }

        public void RegisterUnidentifiedUser()
        {
            Intercom.Client().RegisterUnidentifiedUser();
        }
        public void SetLauncherVisibility(bool isVisible)
        {
            var val = isVisible ? Intercom.Visible : Intercom.Gone;
            Intercom.Client().SetLauncherVisibility(val);
        }
        public void DisplayMessenger()
        {
            Intercom.Client().DisplayMessenger();
        }
        public void RegisterIdentifiedUser(string userId, string userName, string userEmail)
        {
            // Only the name goes into the user attributes, while the ID and email are set on the
            // registration itself.
            var userAttributes = new UserAttributes.Builder().WithName(userName).Build();

            var registration = Registration.Create()
                    .WithUserAttributes(userAttributes)
                    .WithUserId(userId)
                    .WithEmail(userEmail);
            Intercom.Client().RegisterIdentifiedUser(registration);
        }

        public void Logout()
        {
            Intercom.Client().Logout();
        }
    }
}
