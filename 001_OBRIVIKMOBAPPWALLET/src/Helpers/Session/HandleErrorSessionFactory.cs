/*
 * Maps login error codes from the API to the IHandleErrorSession object that reacts to them. It
 * also holds a table of reactions keyed by ApiResponseType for general request failures. Create
 * fills its handler map on first use and afterwards only looks codes up, falling back to the
 * general-error handler for null, empty or unknown codes. Handler objects are reused across calls,
 * so any state one keeps lives on between errors.
 */
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.ViewModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace OBRIVIK.MOB.APP.WALLET.Helpers.Session
{
    public static class HandleErrorSessionFactory
    {
        /// <summary>
        /// The private codes are used only inside Create; the public ones are also visible to other
        /// code.
        /// </summary>
        private const string CODE_UNREGISTER_USER = "404";
        private const string CODE_WRONG_CREDENTIALS = "3";
        private const string CODE_LOCKED_USER = "7";
        private const string CODE_ANOTHER_TOKEN = "550";

        public static readonly string CODE_GENERAL_ERROR = "1";
        public static readonly string CODE_WRONG_TOKEN = "552";
        public static readonly string CODE_EXPIRED_TOKEN = "551";
        public static readonly string CODE_REQUIRE_MFA = "454";
        public static readonly string CODE_MFA_EXPIRED = "453";
        public static readonly string CODE_APP_UPDATE_REQUIRED = "666";
        public static readonly string CODE_ACCOUNT_INACTIVE = "10007";
        public static readonly string CODE_ACCOUNT_LOCKED_GENERAL = "10005";
        public static readonly string CODE_ACCOUNT_LOCKED_FRAUD_PREVENTION = "10006";
        public static readonly string CODE_ACCOUNT_DISABLED_FRAUD_PREVENTION = "2209";


        /// <summary>
        /// Filled lazily by Create; keys are the string codes above, and each value is reused for
        /// every call that maps to it.
        /// </summary>
        private static readonly Dictionary<string, IHandleErrorSession> handlers = new Dictionary<string, IHandleErrorSession>();
        /// <summary>
        /// Each entry receives the failed response and a retry action. The three screen entries
        /// hand that action to ErrorViewModel as its retry parameter, while the Error entry ignores
        /// it and shows only the message.
        /// </summary>
        public static Dictionary<ApiResponseType, Func<ApiResponse, Action, Task>> ErrorHandledDictionary { get; private set; } = new Dictionary<ApiResponseType, Func<ApiResponse, Action, Task>>()
        {
            { ApiResponseType.Error, ( async (response, action) => await ServiceLocator.Get<IHudService>().ShowAlertAsync(response.ErrorMessage) ) },
            { ApiResponseType.NoInternet, async (response, action) =>
                {
                    // ErrorViewModel parameters are keyed by its ushort constants; only the image
                    // name and text differ between the screen entries.
                    await ServiceLocator.Get<INavigationService>().PushAsync(nameof(ErrorViewModel),
                        new Dictionary<ushort, object>()
                        {
                                { ErrorViewModel.PARAM_IMAGE_NAME, "error_no_internet" },
                                { ErrorViewModel.PARAM_TEXT, ServiceLocator.Get<IStringsService>().ErrorViewNoNetworkError },
                                { ErrorViewModel.PARAM_RETRY, action }
                        });
                }
            },
            { ApiResponseType.InternalServerError, async (response, action) =>
                {
                    await ServiceLocator.Get<INavigationService>().PushAsync(nameof(ErrorViewModel),
                        new Dictionary<ushort, object>()
                        {
                                { ErrorViewModel.PARAM_IMAGE_NAME, "error_no_server" },
                                { ErrorViewModel.PARAM_TEXT, ServiceLocator.Get<IStringsService>().ErrorViewNoServerError },
                                { ErrorViewModel.PARAM_RETRY, action }
                        });
                }
            },{ ApiResponseType.IncorrectDataError, async (response, action) =>
                {
                    await ServiceLocator.Get<INavigationService>().PushAsync(nameof(ErrorViewModel),
                        new Dictionary<ushort, object>()
                        {
                                { ErrorViewModel.PARAM_IMAGE_NAME, "error_invalid_data" },
                                { ErrorViewModel.PARAM_TEXT, ServiceLocator.Get<IStringsService>().ErrorViewInvalidData },
                                { ErrorViewModel.PARAM_RETRY, action }
                        });
                }
            }
        };

        public static IHandleErrorSession Create(string handler)
        {
            // The count check makes this block run once. Dictionary.Add throws on a repeated key,
            // so every code listed here must be distinct.
            if (handlers.Count == 0)
            {
                // Several codes share a handler type. Wrong and expired tokens both get
                // HandleExpiredToken, wrong credentials and the locked code get HandleLocked, 454
                // and 453 get HandleRequireMfa, and three lock or disable codes get
                // HandleLockedFraudPrevention.
                handlers.Add(CODE_WRONG_TOKEN, new HandleExpiredToken());
                handlers.Add(CODE_UNREGISTER_USER, new HandleUnregister());
                handlers.Add(CODE_GENERAL_ERROR, new HandleGeneralError());
                handlers.Add(CODE_LOCKED_USER, new HandleLocked());
                handlers.Add(CODE_EXPIRED_TOKEN, new HandleExpiredToken());
                handlers.Add(CODE_ANOTHER_TOKEN, new HandleAnotherSession());
                handlers.Add(CODE_WRONG_CREDENTIALS, new HandleLocked());
                handlers.Add(CODE_REQUIRE_MFA, new HandleRequireMfa());
                handlers.Add(CODE_MFA_EXPIRED, new HandleRequireMfa());
                handlers.Add(CODE_ACCOUNT_INACTIVE, new HandleAccountInactive());
                handlers.Add(CODE_APP_UPDATE_REQUIRED, new HandleAppUpdateRequired());
                handlers.Add(CODE_ACCOUNT_LOCKED_FRAUD_PREVENTION, new HandleLockedFraudPrevention());
                handlers.Add(CODE_ACCOUNT_LOCKED_GENERAL, new HandleLockedFraudPrevention());
                handlers.Add(CODE_ACCOUNT_DISABLED_FRAUD_PREVENTION, new HandleLockedFraudPrevention());
            }

            // Null or empty codes go straight to the general handler, since TryGetValue throws on
            // a null key.
            if (string.IsNullOrEmpty(handler))
            {
                return handlers.GetValueOrDefault(CODE_GENERAL_ERROR);
            }
            // Example: Create("3") returns the HandleLocked instance, while Create("999") finds
            // nothing and returns HandleGeneralError.
            handlers.TryGetValue(handler, out IHandleErrorSession value);
            return value ?? handlers.GetValueOrDefault(CODE_GENERAL_ERROR);
        }
    }
}
