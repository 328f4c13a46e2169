/*
 * Gathers device and app facts, such as operating system, model, identifier, language, theme, app
 * status, version and IP address. It also launches outside actions (email, call, SMS, store page,
 * a location in another app, related apps), plus clipboard copy and vibration.
 */
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Models;
using System.Threading.Tasks;

namespace OBRIVIK.MOB.APP.WALLET.Services
{
    public interface IGeneralService
    {
        /// <summary>
        /// Without a System import, OperatingSystem here resolves to the app's own type from the
        /// imported Enums or Models namespaces, not System.OperatingSystem.
        /// </summary>
        OperatingSystem OperatingSystem { get; }

        string OperatingSystemVersion { get; }

        string DeviceModel { get; }

        string DeviceIdentifier { get; }

        string CurrentLanguage { get; }

        ThemeMode CurrentThemeMode { get; }

        AppStatus CurrentAppStatus { get; }

        Task<bool> CheckInternetConnectionAsync();

        string AppVersion { get; }

        string AppVersionCode { get; }

        string DeviceIpAddress { get; }

        Task OpenEmailAppAsync(string email, string subject);

        Task OpenCallAppAsync(string number);

        Task OpenSmsAppAsync(string number, string message);

        Task ShowAppInStoreAsync();

        void CopyToClipboard(string text);

        void OpenLocationWithExternalApp(LocationDto location);

        Task OpenRelatedAppAsync(RelatedApp app);

        void Vibrate(int ms);
    }
}
