/*
 * Holds per-environment settings read from a file named "environments" and chooses which API
 * service implementations the service locator hands out. The chosen environment is stored in
 * preferences under "Environment", and IsInitialized restores it lazily, calling Init when a value
 * was stored. Init switches environments, closes the session when the stored choice changes, and
 * registers either mock or real services. Each setting property uses its own name as a key into
 * the current environment's section through GetValue, which throws until initialization has
 * happened.
 */
using System;
using System.Runtime.CompilerServices;

using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Helpers;

using Newtonsoft.Json.Linq;

namespace OBRIVIK.MOB.APP.WALLET.Services
{
    public class EnvironmentService : IEnvironmentService
    {
        /// <summary>
        /// The preference lookup returns this sentinel when no environment was ever stored.
        /// </summary>
        public static readonly int ENVIRONMENT_NOT_SET = -1;

        /// <summary>
        /// Holds the parsed environments file, indexed first by environment name and then by
        /// setting name.
        /// </summary>
        private JObject data;
        private bool isInitialized;

        public EnvironmentType Environment { get; private set; }

        public bool IsInitialized
        {
            get
            {
                // While uninitialized, every read reloads the file and the stored preference. If
                // nothing was stored, the property stays false and GetValue throws.
                if (!isInitialized)
                {
                    data = "environments".FileTo<JObject>();

                    int lastSetEnvironment = ServiceLocator.Get<IPreferencesService>().Get(ENVIRONMENT_NOT_SET, "Environment");

                    if (lastSetEnvironment != ENVIRONMENT_NOT_SET)
                    {
                        Environment = (EnvironmentType)lastSetEnvironment;
                        // Init saves the same value again, registers the services and sets the
                        // flag to true through the private setter.
                        Init(Environment);
                    }
                }

                return isInitialized;
            }
            private set => isInitialized = value;
        }

        public string Key => GetValue();

        public string Iv => GetValue();

        public string WalletApiEndpoint => GetValue();

        public string TermsAndConditions => GetValue();

        public string LegalReference => GetValue();

        public string Faq => GetValue();

        public string NoticeOfPrivacy => GetValue();

        public string Tutorial => GetValue();

        public string ContactEmail => GetValue();

        public string FraudPreventionEmailContact => GetValue();

        public string FraudPreventionPhoneContact => GetValue();

        public string GetBalanceWithSmsNumber => GetValue();

        /// <summary>
        /// The Uri is built from the raw setting, so a missing key (the empty string) makes the Uri
        /// constructor throw UriFormatException. LoginAppleRedirectUrl behaves the same way.
        /// </summary>
        public Uri MarketPlaceUrl => new Uri(GetValue());

        public string MarketPlaceKey => GetValue();

        public string MarketPlaceIv => GetValue();

        public string AppCenterAppSecret => GetValue();

        public Uri LoginAppleRedirectUrl => new Uri(GetValue());

        public string LoginAppleClientId => GetValue();

        public string NoticeOfFintech => GetValue();

        public string LoginAppleFormatBase => GetValue();

        public string IntercomAppKeyAndroid => GetValue();

        public string IntercomAppKeyiOS => GetValue();

        public string IntercomAppIdAndroid => GetValue();

        public string IntercomAppIdiOS => GetValue();

        public string FintechSite => GetValue();

        public void Init(EnvironmentType environment)
        {
            // The stored value is read before the new one is saved, so it can be compared with the
            // requested environment below.
            int lastSetEnvironment = ServiceLocator.Get<IPreferencesService>().Get(ENVIRONMENT_NOT_SET, "Environment");

            // This covers Init being called before IsInitialized was ever read. The restored
            // environment is overwritten a few lines later.
            if (data is null)
            {
                data = "environments".FileTo<JObject>();

                if (lastSetEnvironment != ENVIRONMENT_NOT_SET)
                {
                    Environment = (EnvironmentType)lastSetEnvironment;
                }
            }

            // Moving from a stored environment to a different one ends the current session. A
            // first-time choice (stored -1) or the same choice keeps the session.
            if (lastSetEnvironment != ENVIRONMENT_NOT_SET && lastSetEnvironment != (int)environment)
            {
                ServiceLocator.Get<ISessionService>().CloseSession();
            }

            // The choice is saved before registration so that IsInitialized restores it on a later
            // read.
            ServiceLocator.Get<IPreferencesService>().Set((int)environment, "Environment");
            Environment = environment;

            // The Mock branch registers seven fake implementations. The other branch registers the
            // real ones plus the legal API service.
            if (environment == EnvironmentType.Mock)
            {
                ServiceLocator.Register<IUserApiService, MockUserApiService>();
                ServiceLocator.Register<IRateAppApiService, MockRatingApiService>();
                ServiceLocator.Register<ICardApiService, MockCardApiService>();
                ServiceLocator.Register<IProductApiService, MockProductApiService>();
                ServiceLocator.Register<IEnrollmentApiService, MockEnrollmentApiService>();
                ServiceLocator.Register<IEstablishmentApiService, MockEstablishmentApiService>();
                ServiceLocator.Register<INotificationApiService, MockNotificationApiService>();
            }
            else
            {
                ServiceLocator.Register<IUserApiService, UserApiService>();
                ServiceLocator.Register<IRateAppApiService, RatingApiService>();
                ServiceLocator.Register<ICardApiService, CardApiService>();
                ServiceLocator.Register<IProductApiService, ProductApiService>();
                ServiceLocator.Register<IEnrollmentApiService, EnrollmentApiService>();
                ServiceLocator.Register<IEstablishmentApiService, EstablishmentApiService>();
                ServiceLocator.Register<INotificationApiService, NotificationApiService>();
                ServiceLocator.Register<ILegalApiService, LegalApiService>();
            }

            // The flag is set last, so if a registration above throws, the service stays
            // uninitialized and GetValue keeps throwing.
            IsInitialized = true;
        }

        /* When property names or variables are declared with ToLowerSafely() fot the selector jvalue, 
        probably do not work correctly in iOS with Newtonsoft.JSON. the solution is made the selector
        dynamic in base property name as it is done in this method. */
        public string GetValue([CallerMemberName] string propertyName = null)
        {
            // Reading IsInitialized can itself trigger the lazy restore, so a stored environment
            // lets the first lookup succeed without an explicit Init.
            if (!IsInitialized)
            {
                throw new InvalidOperationException("Environment should be initialized!");
            }

            string env = string.Empty;

            // Because the caller's member name is used, reading WalletApiEndpoint looks up the
            // section named by the environment string after ToLowerSafely, then the
            // "WalletApiEndpoint" key in it. A missing key yields null, so the empty string is
            // returned. A missing section makes the second indexer throw NullReferenceException.
            string value = (string)data[string.Format("{0}", Environment).ToLowerSafely()][propertyName];
            if (value != null)
            {
                env = value;
            }

            return env;
        }
    }
}
