/*
 * Contract exposing the store platform, whether installation is valid with its message, and an
 * in-app review request.
 */
namespace OBRIVIK.MOB.APP.WALLET.Services
{
    public interface IAppStoreService
    {
        bool IsHuawei { get; }
        bool IsiOS { get; }
        bool IsAndroid { get; }
        
        bool IsInstalledCorrectly { get; }
        string BadInstallationMessage { get; }
        void RequestReviewInApp();
    }
}
