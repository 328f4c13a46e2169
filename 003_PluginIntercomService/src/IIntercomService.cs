/*
 * Declares the calls a messaging service implementation must offer, from context and key setup
 * through user registration, launcher visibility, messenger display and logout.
 */
using System;
namespace Plugin.IntercomService
{
    public interface IIntercomService
    {
        void SetContext(Object obj);
        /// <summary>
        /// Takes the Droid and iOS key and id pairs together in one call.
        /// </summary>
        void Init(string apiKeyDroid, string appIdDroid, string apiKeyiOS, string appIdiOS);
        void RegisterUnidentifiedUser();
        void SetLauncherVisibility(bool isVisible);
        void DisplayMessenger();
        void RegisterIdentifiedUser(string userId, string userName, string userEmail);
        void Logout();
    }
}
