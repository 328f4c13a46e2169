/*
 * Holds the signed-in user's session state by reading and writing each property straight through
 * the registered IPreferencesService, mostly under a key equal to the property name. The only
 * state kept in the object itself is the inactivity deadline. Init moves values saved in an
 * earlier data layout into the current keys. StartCountdown runs a background loop that logs the
 * user out and opens the login screen in lock mode after 300 seconds without activity, and
 * OnUserInteraction pushes that deadline forward while the loop runs. CloseSession wipes the
 * preferences but keeps the notification token, the environment and the cancellation folios.
 */
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.ViewModels;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace OBRIVIK.MOB.APP.WALLET.Services
{
    public class SessionService : ISessionService
    {
        /// <summary>
        /// Length of the inactivity window in seconds; both the first deadline and every reset in
        /// OnUserInteraction use it.
        /// </summary>
        const double INACTIVITY_SECONDS = 300;
        /// <summary>
        /// Inactivity deadline shared by the countdown task and OnUserInteraction; null means no
        /// countdown is running or that CloseSession cancelled it.
        /// </summary>
        DateTime? expTime = null;

        /// <summary>
        /// Acts only when PreviousVersionData reports old data. It copies the user fields from
        /// their old keys (the identifier from "Identification") and the biometrics flag from
        /// "HasActiveLoginWithFingerPrint", then clears the old data so the migration does not run
        /// again. A missing DateOfBirth falls back to the current time.
        /// </summary>
        public void Init()
        {
            if (ServiceLocator.Get<IPreferencesService>().PreviousVersionData())
            {
                User = new UserDto()
                {
                    Identifier = ServiceLocator.Get<IPreferencesService>().Get(string.Empty, "Identification"),
                    Email = ServiceLocator.Get<IPreferencesService>().Get(string.Empty, nameof(UserDto.Email)),
                    Name = ServiceLocator.Get<IPreferencesService>().Get(string.Empty, nameof(UserDto.Name)),
                    SurNameFather = ServiceLocator.Get<IPreferencesService>().Get(string.Empty, nameof(UserDto.SurNameFather)),
                    DateOfBirth = ServiceLocator.Get<IPreferencesService>().Get(DateTime.Now, nameof(UserDto.DateOfBirth)),
                };

                UseBiometrics = ServiceLocator.Get<IPreferencesService>().Get(false, "HasActiveLoginWithFingerPrint");
                ServiceLocator.Get<IPreferencesService>().ClearPreviousVersionData();
            }
        }

        public bool UseBiometrics
        {
            get => ServiceLocator.Get<IPreferencesService>().Get(false, nameof(ISessionService.UseBiometrics));
            set => ServiceLocator.Get<IPreferencesService>().Set(value, nameof(ISessionService.UseBiometrics));
        }

        /// <summary>
        /// Stored and read back as a whole object under the "User" key; null when nothing is
        /// stored, which is the condition IsOpen tests.
        /// </summary>
        public UserDto User
        {
            get => ServiceLocator.Get<IPreferencesService>().Get<UserDto>(null, nameof(ISessionService.User));
            set => ServiceLocator.Get<IPreferencesService>().Set(value, nameof(ISessionService.User));
        }

        public bool ForwardPaymentIsGranted
        {
            get => ServiceLocator.Get<IPreferencesService>().Get(false, nameof(ISessionService.ForwardPaymentIsGranted));
            set => ServiceLocator.Get<IPreferencesService>().Set(value, nameof(ISessionService.ForwardPaymentIsGranted));
        }

        public bool LoggedIn
        {
            get => ServiceLocator.Get<IPreferencesService>().Get(false, nameof(ISessionService.LoggedIn));
            set => ServiceLocator.Get<IPreferencesService>().Set(value, nameof(ISessionService.LoggedIn));
        }

        public bool Confirmed
        {
            get => ServiceLocator.Get<IPreferencesService>().Get(false, nameof(ISessionService.Confirmed));
            set => ServiceLocator.Get<IPreferencesService>().Set(value, nameof(ISessionService.Confirmed));
        }

        public bool SmartTicketIsGranted
        {
            get => ServiceLocator.Get<IPreferencesService>().Get(false, nameof(ISessionService.SmartTicketIsGranted));
            set => ServiceLocator.Get<IPreferencesService>().Set(value, nameof(ISessionService.SmartTicketIsGranted));
        }

        public bool PurchaseTelephoneServiceIsGranted
        {
            get => ServiceLocator.Get<IPreferencesService>().Get(false, nameof(ISessionService.PurchaseTelephoneServiceIsGranted));
            set => ServiceLocator.Get<IPreferencesService>().Set(value, nameof(ISessionService.PurchaseTelephoneServiceIsGranted));
        }

        public bool CurrentVersionIsRated
        {
            get => ServiceLocator.Get<IPreferencesService>().Get(false, nameof(ISessionService.CurrentVersionIsRated));
            set => ServiceLocator.Get<IPreferencesService>().Set(value, nameof(ISessionService.CurrentVersionIsRated));
        }

        public string VersionRated
        {
            get => ServiceLocator.Get<IPreferencesService>().Get(string.Empty, nameof(ISessionService.VersionRated));
            set => ServiceLocator.Get<IPreferencesService>().Set(value, nameof(ISessionService.VersionRated));
        }

        public string NotificationToken
        {
            get => ServiceLocator.Get<IPreferencesService>().Get(string.Empty, nameof(ISessionService.NotificationToken));
            set => ServiceLocator.Get<IPreferencesService>().Set(value, nameof(ISessionService.NotificationToken));
        }

        public string TokenSession
        {
            get => ServiceLocator.Get<IPreferencesService>().Get(string.Empty, nameof(ISessionService.TokenSession));
            set => ServiceLocator.Get<IPreferencesService>().Set(value, nameof(ISessionService.TokenSession));
        }

        public bool ExpiredSession
        {
            get => ServiceLocator.Get<IPreferencesService>().Get(false, nameof(ISessionService.ExpiredSession));
            set => ServiceLocator.Get<IPreferencesService>().Set(value, nameof(ISessionService.ExpiredSession));
        }

        public LegalContainerDto FintechLegalInfo
        {
            get => ServiceLocator.Get<IPreferencesService>().Get<LegalContainerDto>(null, nameof(ISessionService.FintechLegalInfo));
            set => ServiceLocator.Get<IPreferencesService>().Set(value, nameof(ISessionService.FintechLegalInfo));
        }

        /// <summary>
        /// Order matters: the notification token and the cancellation folios are read before Clear
        /// wipes every preference, then written back together with the current environment so that
        /// they survive a logout. Setting expTime to null first makes a running countdown exit
        /// without logging out a second time. The server logout is started but not awaited, so this
        /// method returns before the request finishes.
        /// </summary>
        public void CloseSession()
        {
            expTime = null;
            string token = this.NotificationToken;
            var cancellationFolios = ServiceLocator.Get<ICacheService>().GetCancellationFolios();
            if (User != null)
            {
                CloseSessionFromService(User?.Identifier).ConfigureAwait(false);
            }
            ServiceLocator.Get<IPreferencesService>().Clear();
            var environmentService = ServiceLocator.Get<IEnvironmentService>();
            ServiceLocator.Get<IPreferencesService>().Set((int)environmentService.Environment, "Environment");
            this.NotificationToken = token;
            ServiceLocator.Get<ICacheService>().SaveCancellationFolios(cancellationFolios);
        }

        /// <summary>
        /// Clears the stored session token before calling the logout endpoint, passing a new
        /// cancellation source that is not cancelled here.
        /// </summary>
        public async Task CloseSessionFromService(string userIdentifier)
        {
            var tokenSource = new CancellationTokenSource();
            var userApiService = ServiceLocator.Get<IUserApiService>();
            TokenSession = string.Empty;
            await userApiService.LogOut(new UserDto { Identifier = userIdentifier }, tokenSource);
        }

        /// <summary>
        /// A session counts as open whenever a user object is stored, whatever the LoggedIn flag
        /// says.
        /// </summary>
        public bool IsOpen()
        {
            return User != null;
        }

        /// <summary>
        /// Worked example: the deadline is set to now plus 300 s. Each second the loop recomputes
        /// the remaining whole seconds, rounding up, so 0.4 s left gives 1 and one more pass. The
        /// loop ends when the count reaches 0 or expTime has become null.
        /// </summary>
        public void StartCountdown()
        {
            double countdown = INACTIVITY_SECONDS;
            System.Threading.Tasks.Task.Run(async () =>
            {
                    expTime = DateTime.Now.AddSeconds(countdown);
                    do
                    {
                        await Task.Delay(1000);
                        countdown = expTime == null ? 0 : Math.Ceiling((expTime.Value - DateTime.Now).TotalSeconds);

                } while (countdown > 0);

                // A null deadline here means CloseSession cleared it, so the session is already
                // closed and the task just ends.
                if (!expTime.HasValue)
                {
                    return;
                }
                // Cleared before the wait so OnUserInteraction cannot extend the deadline while
                // the logout is pending.
                expTime = null;
                // Polls every 100 ms until the app is in the foreground, so the logout and the
                // navigation happen only while the app is visible.
                while (ServiceLocator.Get<IGeneralService>().CurrentAppStatus != AppStatus.InForeground)
                {
                    await Task.Delay(100);
                }
                // Failures from the Intercom logout or the server call are only tracked, and the
                // login screen is pushed in either case.
                try
                {
                    ServiceLocator.Get<Plugin.IntercomService.IIntercomService>().Logout();
                    await CloseSessionFromService(User?.Identifier).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    ex.Track();
                }
                // Opens the login page with PARAM_IS_LOCK so that the user has to authenticate
                // again.
                await ServiceLocator.Get<INavigationService>().PushAsync(nameof(LoginViewModel), LoginViewModel.PARAM_IS_LOCK, string.Empty);
            });
        }

        /// <summary>
        /// Only extends a deadline that already exists; with no countdown running it does nothing,
        /// so interactions never start one.
        /// </summary>
        public void OnUserInteraction()
        {
            if (expTime != null)
            {
                expTime = DateTime.Now.AddSeconds(INACTIVITY_SECONDS);
            }
        }
    }
}
