/*
 * Forwards each call to the Intercom plugin through CrossIntercomService.Current. When users
 * change, the previous registration is cleared first: RegisterIdentifiedUser logs out before
 * registering, and Logout re-registers an unidentified user so a session still exists afterwards.
 */
using Plugin.IntercomService;

namespace OBRIVIK.MOB.APP.WALLET.Services
{
    public class IntercomService : IIntercomService
    {
        public void Init(string AppKeyAndroid, string AppIdAndroid, string AppKeyiOS, string AppIdiOS) => CrossIntercomService.Current.Init(AppKeyAndroid, AppIdAndroid, AppKeyiOS, AppIdiOS);

        public void SetLauncherVisibility(bool isVisible) => CrossIntercomService.Current.SetLauncherVisibility(isVisible);

        public void RegisterIdentifiedUser(string userId, string userName, string userEmail)
        {
            // Logging out first keeps the earlier user's identity from carrying over to the new
            // one.
            CrossIntercomService.Current.Logout();
            CrossIntercomService.Current.RegisterIdentifiedUser(userId, userName, userEmail);
        }

        public void Logout()
        {
            CrossIntercomService.Current.Logout();
            CrossIntercomService.Current.RegisterUnidentifiedUser();
        }

        public void RegisterUnidentifiedUser() => CrossIntercomService.Current.RegisterUnidentifiedUser();

        public void DisplayMessenger() => CrossIntercomService.Current.DisplayMessenger();
    }
}
