/*
 * Adds helpers over the app's services that work when the service is null. The biometric helpers
 * pick a localized text from IStringsService by the service's BiometricType, and any type other
 * than Android fingerprint or Touch ID falls back to the Face ID text. The preference helpers
 * store class values as JSON, under a key that defaults to the calling member's name. The HUD
 * helpers fill in the app name as the title and the default button texts. WaitNavigationAsync
 * polls the navigation service until it reports it is no longer navigating.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Services;
using Newtonsoft.Json;

namespace OBRIVIK.MOB.APP.WALLET.Helpers
{
    public static class ServicesExtensions
    {
        #region IBiometricsService
        /// <summary>
        /// Only a non-null service whose Type is None gives false.
        /// </summary>
        public static bool HasBiometrics(this IBiometricsService biometricsService)
        {
            // returns true when no biometrics service is available
            return biometricsService == null || biometricsService.Type != Enums.BiometricType.None;
        }

        /// <summary>
        /// Android fingerprint and Touch ID each get their own text. Every other case falls to the
        /// Face ID text, including None and a null service, where the ?. yields null. The helpers
        /// below all keep this same order.
        /// </summary>
        public static string GetLoginDescription(this IBiometricsService biometricsService)
        {
            return biometricsService?.Type == BiometricType.AndroidFingerPrint
                       ? ServiceLocator.Get<IStringsService>()
                                       .BiometricsLoginDescriptionForAndroid
                       : biometricsService?.Type == BiometricType.TouchId
                           ? ServiceLocator.Get<IStringsService>()
                                           .BiometricsLoginDescriptionForTouchId
                           : ServiceLocator.Get<IStringsService>()
                                           .BiometricsLoginDescriptionForFaceId;
        }

        /// <summary>
        /// Picks among the three ask texts, with the Face ID text as the fallback.
        /// </summary>
        public static string GetAsk(this IBiometricsService biometricsService)
        {
            return biometricsService?.Type == BiometricType.AndroidFingerPrint
                       ? ServiceLocator.Get<IStringsService>()
                                       .BiometricsAskForAndroid
                       : biometricsService?.Type == BiometricType.TouchId
                           ? ServiceLocator.Get<IStringsService>()
                                           .BiometricsAskForTouchId
                           : ServiceLocator.Get<IStringsService>()
                                           .BiometricsAskForFaceId;
        }

        /// <summary>
        /// Picks among the three canceled texts, with the Face ID text as the fallback.
        /// </summary>
        public static string GetCanceledAsk(this IBiometricsService biometricsService)
        {
            return biometricsService?.Type == BiometricType.AndroidFingerPrint
                       ? ServiceLocator.Get<IStringsService>()
                                       .BiometricsCanceledForAndroid
                       : biometricsService?.Type == BiometricType.TouchId
                           ? ServiceLocator.Get<IStringsService>()
                                           .BiometricsCanceledForTouchId
                           : ServiceLocator.Get<IStringsService>()
                                           .BiometricsCanceledForFaceId;
        }

        /// <summary>
        /// Picks among the three locked texts, with the Face ID text as the fallback.
        /// </summary>
        public static string GetLockedAsk(this IBiometricsService biometricsService)
        {
            return biometricsService?.Type == BiometricType.AndroidFingerPrint
                       ? ServiceLocator.Get<IStringsService>()
                                       .BiometricsLockedForAndroid
                       : biometricsService?.Type == BiometricType.TouchId
                           ? ServiceLocator.Get<IStringsService>()
                                           .BiometricsLockedForTouchId
                           : ServiceLocator.Get<IStringsService>()
                                           .BiometricsLockedForFaceId;
        }

        /// <summary>
        /// Picks the canceled question for automatic login, per biometric type.
        /// </summary>
        public static string GetAutomaticLoginCanceledQuestion(this IBiometricsService biometricsService)
        {
            return biometricsService?.Type == BiometricType.AndroidFingerPrint
                       ? ServiceLocator.Get<IStringsService>()
                                       .AutomaticLoginWithBiometricsCanceledForAndroid
                       : biometricsService?.Type == BiometricType.TouchId
                           ? ServiceLocator.Get<IStringsService>()
                                           .AutomaticLoginWithBiometricsCanceledForTouchId
                           : ServiceLocator.Get<IStringsService>()
                                           .AutomaticLoginWithBiometricsCanceledForFaceId;
        }

        /// <summary>
        /// Picks the locked question for automatic login, per biometric type.
        /// </summary>
        public static string GetAutomaticLoginLockedQuestion(this IBiometricsService biometricsService)
        {
            return biometricsService?.Type == BiometricType.AndroidFingerPrint
                       ? ServiceLocator.Get<IStringsService>()
                                       .AutomaticLoginWithBiometricsLockedForAndroid
                       : biometricsService?.Type == BiometricType.TouchId
                           ? ServiceLocator.Get<IStringsService>()
                                           .AutomaticLoginWithBiometricsLockedForTouchId
                           : ServiceLocator.Get<IStringsService>()
                                           .AutomaticLoginWithBiometricsLockedForFaceId;
        }
        #endregion

        #region IPreferencesService
        /// <summary>
        /// The key comes from CallerMemberName, so a property getter named X that calls
        /// Get(default) reads the value stored under "X". A null service, or a missing or empty
        /// stored value, returns defaultValue. Otherwise the stored JSON is deserialized, which
        /// gives a new T on every call.
        /// </summary>
        public static T Get<T>(
            this IPreferencesService preferencesService,
            T defaultValue,
            [CallerMemberName] string key = null)
            where T : class
        {
            var json = preferencesService?.Get(string.Empty, key);

            return string.IsNullOrEmpty(json)
                       ? defaultValue
                       : JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// Serializes even when the service is null and then skips the write. A null value is
        /// stored as the JSON text null, which Get later reads back as null rather than as
        /// defaultValue.
        /// </summary>
        public static void Set<T>(this IPreferencesService preferencesService, T value, [CallerMemberName] string key = null)
            where T : class
        {
            var json = JsonConvert.SerializeObject(value);

            preferencesService?.Set(json, key);
        }
        #endregion

        #region IHudService
        /// <summary>
        /// With a null service nothing is shown and the task completes at once.
        /// </summary>
        public static async Task ShowAlertAsync(this IHudService hudService, string message)
        {
            if (hudService != null)
            {
                var title = ServiceLocator.Get<IStringsService>()
                                          .AppName;

                await hudService.ShowAlertAsync(title, message);
            }
        }

        /// <summary>
        /// Uses the app name as the title and delegates to the overload below.
        /// </summary>
        public static async Task<bool> ShowQuestionAsync(this IHudService hudService, string question)
        {
            var title = ServiceLocator.Get<IStringsService>()
                                      .AppName;

            return await ShowQuestionAsync(hudService, title, question);
        }

        /// <summary>
        /// Fills in the default accept and cancel texts from IStringsService and returns the HUD's
        /// bool for the user's choice.
        /// </summary>
        public static async Task<bool> ShowQuestionAsync(this IHudService hudService, string title, string question)
        {
            var strings = ServiceLocator.Get<IStringsService>();

            return await hudService?.ShowQuestionAsync(
                title,
                question,
                strings.AlertDefaultAcceptButtonText,
                strings.AlertDefaultCancelButtonText);
        }

        /// <summary>
        /// The caller names the accept button, and the cancel button keeps its default text.
        /// </summary>
        public static async Task<bool> ShowQuestionAsync(this IHudService hudService, string title, string question, string acceptTextButton)
        {
            var strings = ServiceLocator.Get<IStringsService>();

            return await hudService?.ShowQuestionAsync(
                title,
                question,
                acceptTextButton,
                strings.AlertDefaultCancelButtonText);
        }
        #endregion

        /// <summary>
        /// Checks IsNavigating every 100 ms and returns once it reads false. With a null service,
        /// or when no navigation is in progress, it returns without any delay.
        /// </summary>
        public static async Task WaitNavigationAsync(this INavigationService NavigationService)
        {
            if (NavigationService != null)
            {
                while (NavigationService.IsNavigating)
                {
                    await Task.Delay(100);
                }
            }
        }

        /// <summary>
        /// Forwards with an empty title, and a null service shows nothing.
        /// </summary>
        public static async Task ShowImageWithExplanationAsync(this IHudService hudService, string imageName, string explanation, string continueButton)
        {
            if (hudService != null)
            {
                await hudService.ShowImageWithExplanationAsync(string.Empty, imageName, explanation, continueButton);
            }
        }
    }
}
