/*
 * Holds session state: the signed-in user, login and confirmation flags, a session token, an
 * expiry flag, feature grants, rating status and fintech legal info. Beyond that state, it offers
 * Init, a countdown start, a user-interaction hook and an IsOpen check. It also has two ways to
 * close the session: one immediate, and one asynchronous that takes a user identifier.
 */
using OBRIVIK.MOB.APP.WALLET.Models;
using System.Threading.Tasks;

namespace OBRIVIK.MOB.APP.WALLET.Services
{
    public interface ISessionService
    {
        bool UseBiometrics { get; set; }

        UserDto User { get; set; }

        bool ForwardPaymentIsGranted { get; set; }

        bool SmartTicketIsGranted { get; set; }

        bool PurchaseTelephoneServiceIsGranted { get; set; }

        bool CurrentVersionIsRated { get; set; }

        string VersionRated { get; set; }

        string NotificationToken { get; set; }

        bool LoggedIn { get; set; }

        bool Confirmed { get; set; }

        string TokenSession { get; set; }

        bool ExpiredSession { get; set; }

        LegalContainerDto FintechLegalInfo { get; set; }

        bool IsOpen();

        void CloseSession();

        void Init();

        void StartCountdown();

        void OnUserInteraction();

        Task CloseSessionFromService(string userIdentifier);
    }
}
