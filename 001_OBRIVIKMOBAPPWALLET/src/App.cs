/*
 * Starts the app. It registers the shared service implementations in ServiceLocator, then runs the
 * caller's own registrations. Next it makes sure the environment service is set up for the
 * environment fixed in AppConstants. Last, it starts App Center crash reporting and Intercom using
 * keys read from that environment service. The order matters: every registration has to happen
 * before the first ServiceLocator.Get, and the environment has to be initialized before its
 * secrets and keys are read.
 */
using System;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Services;



namespace OBRIVIK.MOB.APP.WALLET
{
    public static class App
    {
        /// <summary>
        /// Resolved through ServiceLocator on every access, so it works only after RegisterServices
        /// has run.
        /// </summary>
        static IEnvironmentService EnvironmentService => ServiceLocator.Get<IEnvironmentService>();

        public static void Init(Action registerServices)
        {
            RegisterServices();
            // Caller-supplied registrations run after the shared ones, so they are in place before
            // any lookup below.
            registerServices?.Invoke();

            // Initializes only when the service is not ready yet or is set to a different
            // environment than AppConstants.ENVIRONMENT.
            if (!EnvironmentService.IsInitialized || EnvironmentService.Environment != AppConstants.ENVIRONMENT)
            {
                EnvironmentService.Init(AppConstants.ENVIRONMENT);
            }

            Microsoft.AppCenter.AppCenter.Start(EnvironmentService.AppCenterAppSecret,
                   typeof(Microsoft.AppCenter.Crashes.Crashes));

            Microsoft.AppCenter.AppCenter.SetEnabledAsync(true).GetAwaiter();
            // AlwaysSend makes App Center send crash reports without asking the user for
            // confirmation.
            Microsoft.AppCenter.Crashes.Crashes.NotifyUserConfirmation(Microsoft.AppCenter.Crashes.UserConfirmation.AlwaysSend);

            ServiceLocator.Get<IIntercomService>().Init(EnvironmentService.IntercomAppKeyAndroid, EnvironmentService.IntercomAppIdAndroid, EnvironmentService.IntercomAppKeyiOS, EnvironmentService.IntercomAppIdiOS);
            // Intercom has to be initialized with the platform keys before a user can be
            // registered with it.
            ServiceLocator.Get<IIntercomService>().RegisterUnidentifiedUser();
        }

        static void RegisterServices()
        {
            ServiceLocator.Register<IStringsService, StringsService>();
            ServiceLocator.Register<IColorsService, UxColorsService>();
            ServiceLocator.Register<IUserApiService, UserApiService>();
            ServiceLocator.Register<ISessionService, SessionService>();
            ServiceLocator.Register<IEnvironmentService, EnvironmentService>();
            ServiceLocator.Register<IWalletApiService, WalletApiService>();
            ServiceLocator.Register<IRateAppApiService, RatingApiService>();
            ServiceLocator.Register<ICardApiService, CardApiService>();
            ServiceLocator.Register<ICacheService, CacheService>();
            ServiceLocator.Register<IProductApiService, ProductApiService>();
            ServiceLocator.Register<IEstablishmentApiService, EstablishmentApiService>();
            ServiceLocator.Register<IEnrollmentApiService, EnrollmentApiService>();
            ServiceLocator.Register<INotificationApiService, NotificationApiService>();
            ServiceLocator.Register<IRemoteNotificationService, RemoteNotificationService>();
            ServiceLocator.Register<ILegalApiService, LegalApiService>();
            ServiceLocator.Register<IEncryptionService, EncryptionService>();
        }
    }
}
