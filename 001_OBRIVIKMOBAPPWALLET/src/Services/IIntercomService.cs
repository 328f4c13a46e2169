/*
 * Wraps an in-app messaging service. Init takes separate key and ID pairs for Android and iOS;
 * users are then registered as identified or unidentified, and the messenger and its launcher can
 * be shown.
 */
namespace OBRIVIK.MOB.APP.WALLET.Services
{
    public interface IIntercomService
    {
        void Init(string AppKeyAndroid, string AppIdAndroid, string AppKeyiOS, string AppIdiOS);

        void SetLauncherVisibility(bool isVisible);

        void RegisterIdentifiedUser(string userId, string userName, string userEmail);

        void Logout();

        void RegisterUnidentifiedUser();

        void DisplayMessenger();
    }
}
