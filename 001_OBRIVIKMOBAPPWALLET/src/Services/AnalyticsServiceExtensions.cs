/*
 * Static extension methods on IAnalyticsService that turn wallet app actions (balance checks, CVV
 * screens, login and registration steps, card management, navigation and outbound links) into
 * analytics events with fixed names and up to two string key/value parameters. Card-related
 * methods usually take the integer value of card.Product and either append it to a name prefix or
 * pass it as a parameter value, so one prefix yields a separate event per product. The LogEvent
 * overloads defined here chain one- and three-argument calls into the five-argument form. That
 * form builds the parameter dictionary, writes a serialized console record and forwards to the
 * service only while AppConstants.IS_EVENT_TRACKING_ENABLED is true. SetCurrentScreen follows the
 * same flag-gated path for screen names derived from view model types.
 */
using System;
using System.Collections.Generic;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using Newtonsoft.Json;

namespace OBRIVIK.MOB.APP.WALLET.Services
{
    /// <summary>
    /// Holds no state beyond read-only constant tables, so every method can be called from any
    /// screen in any order. C# binds a call such as service.LogEvent(name) to these extensions only
    /// when the interface has no instance member of the same shape.
    /// </summary>
    public static class AnalyticsServiceExtensions
    {
        /// <summary>
        /// OpenSpecificTutorialEvent uses the caller's index as a direct position in this array, so
        /// the order of entries is part of the contract. For example, index 2 sends
        /// "Transacciones". Inserting or reordering entries changes which label every existing
        /// index reports.
        /// </summary>
        private static readonly string[] EVENT_OPEN_TUTORIAL_PARAM_FAIL_VALUES =
        {
            "Agregar tarjeta nueva",
            "Mis tarjetas",
            "Transacciones",
            "Dónde comprar",
            "Editar mi perfil",
            "Beneficios",
            "Compras en línea",
            "Cancelar mi tarjeta",
        };

        /// <summary>
        /// Maps the screen a card landing was opened from to an event-name prefix. ShowLandingInfo
        /// appends the product number to that prefix. A ShowLandingOn value missing from this table
        /// produces no event at all.
        /// </summary>
        private static readonly Dictionary<ShowLandingOn, string> KNOW_YOUR_CARD_FROM = new Dictionary<ShowLandingOn, string>
        {
            { ShowLandingOn.Card, "Conoce_tu_tarjeta_" },
            { ShowLandingOn.Map, "Conoce_tu_tarjeta_mapa_" },
            { ShowLandingOn.Configuration, "Conoce_tu_tarjeta_engrane_" },
            { ShowLandingOn.CVV, "Conoce_tu_tarjeta_cvv_" }
        };

        /// <summary>
        /// Prefixes that end in an underscore are completed with the card's product number. For
        /// example, a product whose integer value is 3 turns this into "Consulta_saldo_success_3".
        /// </summary>
        private const string GET_CARD_BALANCE_SUCCESS = "Consulta_saldo_success_";
        private const string GET_CARD_BALANCE_FAILED = "Consulta_saldo_failed_";
        private const string GET_CARD_BALANCE_BY_SMS = "Uso_Sms_";
        private const string GENERATE_CVV_PAGE = "Pantalla_Generar_CVV";
        private const string GENERATE_CVV_BUTTON = "Clic_Botón_Generar_CVV_";
        private const string GENERATE_CVV_BUTTON_PAGE = "Clic_Botón_PANTALLA_CVV_";
        /// <summary>
        /// Parameter key used only by GoToDynamicCvvPage. It differs in case from PARAM_PRODUCT, so
        /// the two keys are distinct strings.
        /// </summary>
        private const string KEY_PRODUCT = "Producto";
        private const string WHERE_TO_BUY = "Dónde_Comprar_";
        private const string TICKET_CAR_SEE_ALL = "Dónde_comprar_TicketCar_All_";
        private const string TICKET_CAR_CLOSEST = "Dónde_comprar_TicketCar_Closest_";
        private const string TICKET_CAR_CHEAPEST = "Dónde_comprar_TicketCar_Cheapest_";
        private const string TRANSACTIONS = "Transacciones_";
        private const string NOTIFICATIONS = "Notificaciones";
        private const string ITEM_ESTABLISHMENT_TAPPED = "Click_Link_Establecimiento";
        private const string FILTER_PRODUCT_MAP = "Filtro_Producto_Dónde_comprar_";
        private const string LOGIN_WITH_APPLE_TAPPED = "Login_Con_Apple";

        /// <summary>
        /// Names for tap events sent without parameters through the one-argument LogEvent overload.
        /// </summary>
        private const string DEALS_TAPPED = "Click_Botón_Beneficios";
        private const string NOTIFICATIONS_TAPPED = "Click_Botón_Notificaciones";
        private const string NOTIFICATION_OPEN = "Notificación_Abierta";
        private const string ADD_NEW_CARD_TAPPED = "Click_Agregar_Nueva_Tarjeta";
        private const string CONTACT_US_TAPPED = "Click_Botón_Contáctanos";
        private const string TUTORIAL_TAPPED = "Click_Botón_Tutorial";
        private const string RATE_US_TAPPED = "Click_Botón_Califica_la_App";
        private const string SOCIAL_NETWORK_TAPPED = "Click_Red_Social_";
        private const string INTERCOM_LOGIN = "Intercom_Login";
        private const string INTERCOM_HELP = "Intercom_Ayuda";

        /// <summary>
        /// Event names come with their parameter keys and values. Many events pass the same
        /// constant as both key and value, so the event carries a "Success": "Success" pair.
        /// </summary>
        private const string EVENT_GO_TO_LOGIN_FROM_LAUNCHER = "entrar_login";
        private const string EVENT_GO_TO_LOGIN_FROM_LAUNCHER_PARAM_SUCCESS = "Success";
        private const string EVENT_GO_TO_REGISTER_FROM_LAUNCHER = "new_register";
        private const string EVENT_GO_TO_REGISTER_FROM_LAUNCHER_PARAM_SUCCESS = "Success";
        /// <summary>
        /// All four classic login outcomes share this event name. They are told apart only by the
        /// key (Success or Fail) and by the value: the text for success, or the codes "01", "02"
        /// and "03" for the three failure methods.
        /// </summary>
        private const string EVENT_LOGIN_RESULT = "Login";
        private const string EVENT_LOGIN_RESULT_PARAM_SUCCESS = "Success";
        private const string EVENT_LOGIN_RESULT_PARAM_SUCCESS_VALUE = "Acceso correcto";
        private const string EVENT_LOGIN_RESULT_PARAM_FAIL = "Fail";
        private const string EVENT_LOGIN_RESULT_PARAM_FAIL_VALUE_01 = "01";
        private const string EVENT_LOGIN_RESULT_PARAM_FAIL_VALUE_02 = "02";
        private const string EVENT_LOGIN_RESULT_PARAM_FAIL_VALUE_03 = "03";
        private const string EVENT_LOGIN_FACE_ID_POPUP = "Face_ID";
        private const string EVENT_LOGIN_FACE_ID_POPUP_PARAM_SUCCESS = "Success";
        private const string EVENT_LOGIN_FACE_ID_POPUP_PARAM_SUCCESS_VALUE = "Aceptar";
        private const string EVENT_LOGIN_FACE_ID_POPUP_PARAM_FAIL = "Fail";
        private const string EVENT_LOGIN_FACE_ID_POPUP_PARAM_FAIL_VALUE = "Cancelar";
        private const string EVENT_VALIDATE_EMAIL_BEFORE_REGISTER = "Mail_registro";
        private const string EVENT_VALIDATE_EMAIL_BEFORE_REGISTER_PARAM_SUCCESS = "Success";
        private const string EVENT_VALIDATE_EMAIL_BEFORE_REGISTER_PARAM_SUCCESS_VALUE = "Registro correcto";
        private const string EVENT_VALIDATE_EMAIL_BEFORE_REGISTER_PARAM_FAIL = "Fail";
        private const string EVENT_REGISTER_REQUEST = "End_registro";
        private const string EVENT_REGISTER_REQUEST_PARAM_SUCCESS = "Success";

        private const string EVENT_GO_TO_ADD_CARD_FROM_HOME = "Add_card";
        private const string EVENT_GO_TO_ADD_CARD_FROM_HOME_PARAM_SUCCESS = "Success";
        private const string EVENT_GO_TO_WHERE_TO_BUY = "Clic_dondecomprar";
        private const string EVENT_GO_TO_WHERE_TO_BUY_PARAM_FROM_HOME = "General";
        private const string EVENT_GO_TO_WHERE_TO_BUY_PARAM_FROM_CARD_DETAIL = "Productos";

        private const string EVENT_RATE_APP_REQUEST = "rate_app";
        private const string EVENT_RATE_APP_REQUEST_PARAM_SUCCESS = "Success";
        private const string EVENT_LOGOUT_POPUP_CONFIRM_BUTTON_TAP = "Logout";
        private const string EVENT_OPEN_TUTORIAL = "see_tutorials";
        private const string EVENT_OPEN_TUTORIAL_PARAM_TUTORIAL = "Tutoriales";
        private const string EVENT_LOCK_CARD = "bloquear_tarjeta";
        private const string EVENT_LOCK_CARD_PARAM_ON = "Encendido";
        private const string EVENT_LOCK_CARD_PARAM_OFF = "Apagado";
        private const string EVENT_CANCEL_CARD = "cancelar_tarjeta";
        private const string EVENT_CANCEL_CARD_PARAM_SUCCESS = "Success";
        private const string EVENT_CANCEL_CARD_PARAM_FAIL = "Fail";
        private const string EVENT_REMOVE_CARD = "quitar_tarjeta";
        private const string EVENT_REMOVEL_CARD_PARAM_SUCCESS = "Success";
        private const string EVENT_REMOVE_CARD_PARAM_FAIL = "Fail";
        private const string EVENT_ADD_CARD_RESULT = "Agregar_tarjeta";
        private const string EVENT_ADD_CARD_RESULT_PARAM_SUCCESS = "Success";
        private const string EVENT_ADD_CARD_RESULT_PARAM_FAIL = "Fail";
        private const string EVENT_ADD_CARD_DATE_EXPIRATION_ERROR = "Error_expiracion_tarjeta";
        private const string EVENT_ADD_CARD_DATE_EXPIRATION_ERROR_PARAM_SUCCESS = "Success";
        private const string EVENT_ADD_CARD_DATE_EXPIRATION_ERROR_PARAM_FAIL = "Fail";
        private const string EVENT_REORDER_CARDS_READY_BUTTON_TAP = "ordenar_tarjeta";
        private const string EVENT_REORDER_CARDS_READY_BUTTON_TAP_PARAM_SUCCESS = "Success";
        private const string EVENT_GET_TRANSACTIONS_RESULT = "Check_movimientos";
        private const string EVENT_GET_TRANSACTIONS_RESULT_PARAM_SUCCESS = "Success";
        private const string EVENT_GET_TRANSACTIONS_RESULT_PARAM_FAIL = "Fail";
        private const string EVENT_GENERATE_CVVD_RESULT = "generar_cvv";
        private const string EVENT_GENERATE_CVVD_RESULT_PARAM_SUCCESS = "Success";
        private const string EVENT_ACTIVATE_CVVD_CVV_INFO_BUTTON_TAP = "info_cvv";
        private const string EVENT_ACTIVATE_CVVD_CVV_INFO_BUTTON_TAP_PARAM_INFO = "Info";
        private const string EVENT_ACTIVATE_CVVD_FAILED_BY_INCORRECT_DATA = "fail_cvv";
        private const string EVENT_ACTIVATE_CVVD_FAILED_BY_INCORRECT_DATA_PARAM_FAIL = "Fail";
        private const string EVENT_ACTIVATE_CVVD_RESULT = "alta_cvv";
        private const string EVENT_ACTIVATE_CVVD_RESULT_PARAM_SUCCESS = "Success";
        private const string EVENT_CHANGE_EMAIL_RESULT = "change_email";
        private const string EVENT_CHANGE_EMAIL_RESULT_PARAM_SUCCESS = "Success";
        private const string EVENT_CHANGE_FIELD_RESULT = "change_password";
        private const string EVENT_CHANGE_FIELD_RESULT_PARAM_SUCCESS = "Success";
        /// <summary>
        /// This event name and EVENT_CANCEL_ACCOUNT_RESULT hold the same text. Popup cancellation
        /// and a completed cancellation therefore arrive as one event, distinguished by the Fail or
        /// Success parameter key.
        /// </summary>
        private const string EVENT_CANCEL_ACCOUNT_POPUP_CANCEL_BUTTON_TAP = "cancelar_cuenta";
        private const string EVENT_CANCEL_ACCOUNT_POPUP_CANCEL_BUTTON_TAP_PARAM_FAIL = "Fail";
        private const string EVENT_CANCEL_ACCOUNT_RESULT = "cancelar_cuenta";
        private const string EVENT_CANCEL_ACCOUNT_RESULT_PARAM_SUCCESS = "Success";

        /// <summary>
        /// Forms parameter values of the shape "producto N", with a space before the product
        /// number. This is the format used by the CVV, transactions, add, cancel and remove card
        /// events.
        /// </summary>
        private const string PARAM_PRODUCT = "producto";

        //------------------------------------------------------------------
        //	PASSWORD RECOVERY
        //------------------------------------------------------------------

        private const string EVENT_GO_TO_RECOVERY_FROM_LOGIN = "Contraseña_login";
        /// <summary>
        /// Sent as both the key and the value of the password recovery event.
        /// </summary>
        private const string EVENT_GO_TO_RECOVERY_FROM_LOGIN_PARAM_SUCCESS = "Success";

        //------------------------------------------------------------------
        //	HELP AND CONTACT
        //------------------------------------------------------------------
        private const string EVENT_OPEN_EXTERNAL_LINK = "Exit_Veltalix";
        /// <summary>
        /// Parameter key for outbound links. Its value is the host of the opened link.
        /// </summary>
        private const string EVENT_OPEN_EXTERNAL_LINK_PARAM_SUCCESS = "continue";

        /// <summary>
        /// Appends the product number to the prefix rather than sending it as a parameter, so each
        /// product appears as its own event name. A null service or card sends nothing.
        /// </summary>
        public static void GetCardBalanceSuccess(this IAnalyticsService service, CardDto card)
        {
            if (service == null || card == null)
            {
                return;
            }

            // The enum is cast to int so the suffix is its number, not its name.
            service.LogEvent($"{GET_CARD_BALANCE_SUCCESS}{(int)card.Product}");
        }

        public static void GetCardBalanceFailed(this IAnalyticsService service, CardDto card)
        {
            if (service == null || card == null)
            {
                return;
            }

            service.LogEvent($"{GET_CARD_BALANCE_FAILED}{(int)card.Product}");
        }

        public static void OpenSmsAppToRequestBalanceTapped(this IAnalyticsService service, CardDto card)
        {
            if (service == null || card == null)
            {
                return;
            }

            service.LogEvent($"{GET_CARD_BALANCE_BY_SMS}{(int)card.Product}");
        }

        /// <summary>
        /// Unlike the neighbouring CVV methods, this one keeps a fixed event name and carries the
        /// product number in a "Producto" parameter.
        /// </summary>
        public static void GoToDynamicCvvPage(this IAnalyticsService service, CardDto card)
        {
            if (service == null || card == null)
            {
                return;
            }

            service.LogEvent(GENERATE_CVV_PAGE, KEY_PRODUCT, $"{(int)card.Product}");
        }

        public static void GenerateCVVDynamicTapped(this IAnalyticsService service, CardDto card)
        {
            if (service == null || card == null)
            {
                return;
            }

            service.LogEvent($"{GENERATE_CVV_BUTTON}{(int)card.Product}");
        }

        public static void GotoCVVDynamicTapped(this IAnalyticsService service, CardDto card)
        {
            if (service == null || card == null)
            {
                return;
            }

            service.LogEvent($"{GENERATE_CVV_BUTTON_PAGE}{(int)card.Product}");
        }

        /// <summary>
        /// Uses the product group's Identifier as the suffix instead of a product enum number.
        /// </summary>
        public static void FilterProductMap(this IAnalyticsService service, ProductGroupDto product)
        {
            if (service == null || product == null)
            {
                return;
            }

            service.LogEvent($"{FILTER_PRODUCT_MAP}{product.Identifier}");
        }

        /// <summary>
        /// Combines the Ticket Car filter choice with the product number in one event name. The
        /// prefix comes from GetEventName.
        /// </summary>
        public static void WhereToBuyTicketCarTapped(this IAnalyticsService service, CardDto card, bool cheapest, bool closest)
        {
            if (service == null || card == null)
            {
                return;
            }

            service.LogEvent($"{GetEventName(cheapest, closest)}{(int)card.Product}");
        }

        /// <summary>
        /// The cheapest flag takes priority over closest. cheapest=true gives the Cheapest prefix
        /// whatever closest is. cheapest=false with closest=true gives Closest. Both false gives
        /// the see-all prefix.
        /// </summary>
        private static string GetEventName(bool cheapest, bool closest)
        {
            return cheapest ? TICKET_CAR_CHEAPEST : GetTicketCarClosestOrSeeAll(closest);
        }

        private static string GetTicketCarClosestOrSeeAll(bool closest)
        {
            return closest ? TICKET_CAR_CLOSEST : TICKET_CAR_SEE_ALL;
        }

        public static void NavigatedToWhereToBuy(this IAnalyticsService service, CardDto card)
        {
            if (service == null || card == null)
            {
                return;
            }

            service.LogEvent($"{WHERE_TO_BUY}{(int)card.Product}");
        }

        public static void Transactions(this IAnalyticsService service, CardDto card)
        {
            if (service == null || card == null)
            {
                return;
            }

            service.LogEvent($"{TRANSACTIONS}{(int)card.Product}");
        }

        public static void NotificationsTapped(this IAnalyticsService service)
        {
            service?.LogEvent(NOTIFICATIONS);
        }

        public static void NotificationButtonTapped(this IAnalyticsService service)
        {
            service?.LogEvent(NOTIFICATIONS_TAPPED);
        }

        public static void ContactUsButtonTapped(this IAnalyticsService service)
        {
            service?.LogEvent(CONTACT_US_TAPPED);
        }

        /// <summary>
        /// The network name is concatenated into the event name, so each distinct string becomes a
        /// separate event. A null or empty name sends nothing.
        /// </summary>
        public static void SocialNetworkTapped(this IAnalyticsService service, string socialNetwork)
        {
            if (service == null || string.IsNullOrEmpty(socialNetwork))
            {
                return;
            }

            service.LogEvent(SOCIAL_NETWORK_TAPPED + socialNetwork);
        }

        public static void RateUsButtonTapped(this IAnalyticsService service)
        {
            service?.LogEvent(RATE_US_TAPPED);
        }

        public static void TutorialButtonTapped(this IAnalyticsService service)
        {
            service?.LogEvent(TUTORIAL_TAPPED);
        }

        public static void EstablismentItemTapped(this IAnalyticsService service)
        {
            service?.LogEvent(ITEM_ESTABLISHMENT_TAPPED);
        }

        public static void LoginWithAppleTapped(this IAnalyticsService service)
        {
            service?.LogEvent(LOGIN_WITH_APPLE_TAPPED);
        }

        public static void DealsTapped(this IAnalyticsService service)
        {
            service?.LogEvent(DEALS_TAPPED);
        }

        public static void AddNewCardTapped(this IAnalyticsService service)
        {
            service?.LogEvent(ADD_NEW_CARD_TAPPED);
        }

        /// <summary>
        /// A null notification or null title still sends the event, with an empty string as the
        /// value. The key comes from nameof and is the text "Title".
        /// </summary>
        public static void OpenNotification(this IAnalyticsService service, NotificationDto notif)
        {
            var title = notif?.Title ?? string.Empty;
            service?.LogEvent(NOTIFICATION_OPEN, nameof(NotificationDto.Title), title);
        }

        /// <summary>
        /// Fills the unused key/value slots with null and delegates to the five-argument overload.
        /// </summary>
        public static void LogEvent(this IAnalyticsService service, string eventName)
        {
            service?.LogEvent(eventName, null, null, null, null);
        }

        /// <summary>
        /// Adds a single parameter pair and leaves the second pair null.
        /// </summary>
        public static void LogEvent(this IAnalyticsService service, string eventName, string parameterKey, string parameterValue)
        {
            service?.LogEvent(eventName, parameterKey, parameterValue, null, null);
        }

        /// <summary>
        /// Central path for the overloads above. It builds the parameter dictionary, writes the
        /// console record, then sends to the service. The shorter overloads pass null for unused
        /// pairs; what lands in the dictionary for those depends on AddFixed from the helpers
        /// namespace.
        /// </summary>
        public static void LogEvent(this IAnalyticsService service, string eventName, string firstParameterKey, string firstParameterValue, string secondParameterKey, string secondParameterValue)
        {
            var parameters = new Dictionary<string, string>();
            parameters.AddFixed(firstParameterKey, firstParameterValue);
            parameters.AddFixed(secondParameterKey, secondParameterValue);

            // Runs before the tracking flag is checked and without a null test on service, so the
            // console record is produced even when nothing is sent.
            LogEventOnConsole(eventName, parameters);
            // While IS_EVENT_TRACKING_ENABLED is false, the service never receives an event from
            // this path.
            if (AppConstants.IS_EVENT_TRACKING_ENABLED)
            {
                // The argument is a Dictionary rather than strings, so this call does not bind to
                // the string overloads here and recurse into them.
                service?.LogEvent(eventName, parameters);
            }
        }

        /// <summary>
        /// Reports the current screen under a page name built from the view model's runtime type. A
        /// null service or view model reports nothing.
        /// </summary>
        public static void SetCurrentScreen(this IAnalyticsService service, object viewModel)
        {
            if (service == null || viewModel == null)
            {
                return;
            }

            // Replace is ordinal and case-sensitive and replaces every occurrence.
            // "LoginViewModel" becomes "LoginPage". A type name without "ViewModel" is sent
            // unchanged.
            var pageName = $"{viewModel.GetType().Name.Replace("ViewModel", "Page", StringComparison.Ordinal)}";

            SetCurrentScreenOnConsole(pageName);
            if (AppConstants.IS_EVENT_TRACKING_ENABLED)
            {
                service.SetCurrentScreen(pageName);
            }
        }

        /// <summary>
        /// Wraps the event name and its parameters in one object keyed by the parameter names
        /// ("eventName", "eventParameters") and serializes it with Json.NET.
        /// </summary>
        private static void LogEventOnConsole(string eventName, IDictionary<string, string> eventParameters)
        {
            var log = new Dictionary<string, object>
            {
                {
                    nameof(eventName), eventName
                },
                {
                    nameof(eventParameters), eventParameters
                }
            };

            JsonConvert.SerializeObject(log);
        }

        private static void SetCurrentScreenOnConsole(string pageName)
        {
        }

        /// <summary>
        /// Looks up the prefix for the landing source and appends the product number. The card is
        /// checked before the lookup, so a null card returns before the dictionary is read.
        /// </summary>
        public static void ShowLandingInfo(this IAnalyticsService service, CardDto card, ShowLandingOn source)
        {
            if (service == null || card == null || !KNOW_YOUR_CARD_FROM.TryGetValue(source, out var from))
            {
                return;
            }

            service.LogEvent($"{from}{(int)card.Product}");
        }

        public static void IntercomLoginTapped(this IAnalyticsService service)
        {
            service?.LogEvent(INTERCOM_LOGIN);
        }

        public static void IntercomHelpTapped(this IAnalyticsService service)
        {
            service?.LogEvent(INTERCOM_HELP);
        }

        /// <summary>
        /// The index is not range-checked. A value outside 0 to 7 throws IndexOutOfRangeException
        /// here rather than being ignored, so callers must pass a position that exists in
        /// EVENT_OPEN_TUTORIAL_PARAM_FAIL_VALUES.
        /// </summary>
        public static void OpenSpecificTutorialEvent(this IAnalyticsService service, int index)
        {
            service?.LogEvent(EVENT_OPEN_TUTORIAL, EVENT_OPEN_TUTORIAL_PARAM_TUTORIAL, EVENT_OPEN_TUTORIAL_PARAM_FAIL_VALUES[index]);
        }

        public static void SendRateAppRequestEvent(this IAnalyticsService service)
        {
            service?.LogEvent(EVENT_RATE_APP_REQUEST, EVENT_RATE_APP_REQUEST_PARAM_SUCCESS, EVENT_RATE_APP_REQUEST_PARAM_SUCCESS);
        }

        public static void GoToLoginFromLauncherEvent(this IAnalyticsService service)
        {
            service?.LogEvent(EVENT_GO_TO_LOGIN_FROM_LAUNCHER, EVENT_GO_TO_LOGIN_FROM_LAUNCHER_PARAM_SUCCESS, EVENT_GO_TO_LOGIN_FROM_LAUNCHER_PARAM_SUCCESS);
        }

        public static void GoToRegisterFromLauncherEvent(this IAnalyticsService service)
        {
            service?.LogEvent(EVENT_GO_TO_REGISTER_FROM_LAUNCHER, EVENT_GO_TO_REGISTER_FROM_LAUNCHER_PARAM_SUCCESS, EVENT_GO_TO_REGISTER_FROM_LAUNCHER_PARAM_SUCCESS);
        }

        public static void ClassicLoginSuccessfulEvent(this IAnalyticsService service)
        {
            service?.LogEvent(EVENT_LOGIN_RESULT, EVENT_LOGIN_RESULT_PARAM_SUCCESS, EVENT_LOGIN_RESULT_PARAM_SUCCESS_VALUE);
        }

        public static void ClassicLoginFailedByInvalidCredentialsEvent(this IAnalyticsService service)
        {
            service?.LogEvent(EVENT_LOGIN_RESULT, EVENT_LOGIN_RESULT_PARAM_FAIL, EVENT_LOGIN_RESULT_PARAM_FAIL_VALUE_01);
        }

        public static void ClassicLoginFailedByBlackListEmailEvent(this IAnalyticsService service)
        {
            service?.LogEvent(EVENT_LOGIN_RESULT, EVENT_LOGIN_RESULT_PARAM_FAIL, EVENT_LOGIN_RESULT_PARAM_FAIL_VALUE_02);
        }

        public static void ClassicLoginFailedByUnregisterUserEvent(this IAnalyticsService service)
        {
            service?.LogEvent(EVENT_LOGIN_RESULT, EVENT_LOGIN_RESULT_PARAM_FAIL, EVENT_LOGIN_RESULT_PARAM_FAIL_VALUE_03);
        }

        /// <summary>
        /// One event name for both answers. accept=true sends key "Success" with value "Aceptar";
        /// false sends key "Fail" with value "Cancelar".
        /// </summary>
        public static void LoginWithFaceIdPopUpFirstTimeEvent(this IAnalyticsService service, bool accept)
        {
            service?.LogEvent(EVENT_LOGIN_FACE_ID_POPUP, accept ? EVENT_LOGIN_FACE_ID_POPUP_PARAM_SUCCESS : EVENT_LOGIN_FACE_ID_POPUP_PARAM_FAIL, accept ? EVENT_LOGIN_FACE_ID_POPUP_PARAM_SUCCESS_VALUE : EVENT_LOGIN_FACE_ID_POPUP_PARAM_FAIL_VALUE);
        }

        public static void ValidateEmailBeforeRegisterSuccessfulEvent(this IAnalyticsService service)
        {
            service?.LogEvent(EVENT_VALIDATE_EMAIL_BEFORE_REGISTER, EVENT_VALIDATE_EMAIL_BEFORE_REGISTER_PARAM_SUCCESS, EVENT_VALIDATE_EMAIL_BEFORE_REGISTER_PARAM_SUCCESS_VALUE);
        }

        /// <summary>
        /// The failure reason from the caller is sent as the value unchanged, including null or
        /// empty strings.
        /// </summary>
        public static void ValidateEmailBeforeRegisterFailedEvent(this IAnalyticsService service, string fail)
        {
            service?.LogEvent(EVENT_VALIDATE_EMAIL_BEFORE_REGISTER, EVENT_VALIDATE_EMAIL_BEFORE_REGISTER_PARAM_FAIL, fail);
        }

        public static void SendRegisterRequestEvent(this IAnalyticsService service)
        {
            service?.LogEvent(EVENT_REGISTER_REQUEST, EVENT_REGISTER_REQUEST_PARAM_SUCCESS, EVENT_REGISTER_REQUEST_PARAM_SUCCESS);
        }

        public static void GoToAddCardFromHomeEvent(this IAnalyticsService service)
        {
            service?.LogEvent(EVENT_GO_TO_ADD_CARD_FROM_HOME, EVENT_GO_TO_ADD_CARD_FROM_HOME_PARAM_SUCCESS, EVENT_GO_TO_ADD_CARD_FROM_HOME_PARAM_SUCCESS);
        }

        /// <summary>
        /// The from-home and from-card-detail variants share the event name. The source appears as
        /// both key and value ("General" or "Productos").
        /// </summary>
        public static void GoToWhereToBuyFromHomeEvent(this IAnalyticsService service)
        {
            service?.LogEvent(EVENT_GO_TO_WHERE_TO_BUY, EVENT_GO_TO_WHERE_TO_BUY_PARAM_FROM_HOME, EVENT_GO_TO_WHERE_TO_BUY_PARAM_FROM_HOME);
        }

        public static void GoToWhereToBuyFromCardDetailEvent(this IAnalyticsService service)
        {
            service?.LogEvent(EVENT_GO_TO_WHERE_TO_BUY, EVENT_GO_TO_WHERE_TO_BUY_PARAM_FROM_CARD_DETAIL, EVENT_GO_TO_WHERE_TO_BUY_PARAM_FROM_CARD_DETAIL);
        }

        public static void LogoutPopUpConfirmButtonTapEvent(this IAnalyticsService service)
        {
            service?.LogEvent(EVENT_LOGOUT_POPUP_CONFIRM_BUTTON_TAP);
        }

        /// <summary>
        /// A null answer reports identifier 0, so a missing answer cannot be told apart from an
        /// answer whose identifier is 0.
        /// </summary>
        public static void CancelAccountResultSuccessfulEvent(this IAnalyticsService service, QuestionDto answer)
        {
            var answerIdentifier = answer?.Identifier ?? 0;
            service?.LogEvent(EVENT_CANCEL_ACCOUNT_RESULT, EVENT_CANCEL_ACCOUNT_RESULT_PARAM_SUCCESS, $"{answerIdentifier}");
        }

        public static void CancelAccountPopUpCancelButtonTapEvent(this IAnalyticsService service)
        {
            service?.LogEvent(EVENT_CANCEL_ACCOUNT_POPUP_CANCEL_BUTTON_TAP, EVENT_CANCEL_ACCOUNT_POPUP_CANCEL_BUTTON_TAP_PARAM_FAIL, EVENT_CANCEL_ACCOUNT_POPUP_CANCEL_BUTTON_TAP_PARAM_FAIL);
        }

        public static void ChangeEmailResultSuccessfulEvent(this IAnalyticsService service)
        {
            service?.LogEvent(EVENT_CHANGE_EMAIL_RESULT, EVENT_CHANGE_EMAIL_RESULT_PARAM_SUCCESS, EVENT_CHANGE_EMAIL_RESULT_PARAM_SUCCESS);
        }

        public static void ChangePasswordResultSuccessfulEvent(this IAnalyticsService service)
        {
            service?.LogEvent(EVENT_CHANGE_FIELD_RESULT, EVENT_CHANGE_FIELD_RESULT_PARAM_SUCCESS, EVENT_CHANGE_FIELD_RESULT_PARAM_SUCCESS);
        }

        public static void ActivateCvvdResultSuccessfulEvent(this IAnalyticsService service)
        {
            service?.LogEvent(EVENT_ACTIVATE_CVVD_RESULT, EVENT_ACTIVATE_CVVD_RESULT_PARAM_SUCCESS, EVENT_ACTIVATE_CVVD_RESULT_PARAM_SUCCESS);
        }

        public static void ActivateCvvdFailedByIncorrectDataEvent(this IAnalyticsService service)
        {
            service?.LogEvent(EVENT_ACTIVATE_CVVD_FAILED_BY_INCORRECT_DATA, EVENT_ACTIVATE_CVVD_FAILED_BY_INCORRECT_DATA_PARAM_FAIL, EVENT_ACTIVATE_CVVD_FAILED_BY_INCORRECT_DATA_PARAM_FAIL);
        }

        public static void ActivateCvvdCvvInfoButtonTapEvent(this IAnalyticsService service)
        {
            service?.LogEvent(EVENT_ACTIVATE_CVVD_CVV_INFO_BUTTON_TAP, EVENT_ACTIVATE_CVVD_CVV_INFO_BUTTON_TAP_PARAM_INFO, EVENT_ACTIVATE_CVVD_CVV_INFO_BUTTON_TAP_PARAM_INFO);
        }

        /// <summary>
        /// Only the card is checked here. A null service is handled by the null-conditional call,
        /// which makes the method a no-op.
        /// </summary>
        public static void GenerateCvvdResultSuccessfulEvent(this IAnalyticsService service, CardDto card)
        {
            if (card == null)
            {
                return;
            }

            service?.LogEvent(EVENT_GENERATE_CVVD_RESULT, EVENT_GENERATE_CVVD_RESULT_PARAM_SUCCESS, $"{PARAM_PRODUCT} {(int)card.Product}");
        }

        public static void ReorderCardsReadyButtonTapEvent(this IAnalyticsService service)
        {
            service?.LogEvent(EVENT_REORDER_CARDS_READY_BUTTON_TAP, EVENT_REORDER_CARDS_READY_BUTTON_TAP_PARAM_SUCCESS, EVENT_REORDER_CARDS_READY_BUTTON_TAP_PARAM_SUCCESS);
        }

        /// <summary>
        /// Success and failure share the event name and differ only in the Success or Fail key. The
        /// value is "producto N" in both cases.
        /// </summary>
        public static void GetTransactionsResultSuccessfulEvent(this IAnalyticsService service, CardDto card)
        {
            if (card == null)
            {
                return;
            }

            service?.LogEvent(EVENT_GET_TRANSACTIONS_RESULT, EVENT_GET_TRANSACTIONS_RESULT_PARAM_SUCCESS, $"{PARAM_PRODUCT} {(int)card.Product}");
        }

        public static void GetTransactionsResultFailedEvent(this IAnalyticsService service, CardDto card)
        {
            if (card == null)
            {
                return;
            }

            service?.LogEvent(EVENT_GET_TRANSACTIONS_RESULT, EVENT_GET_TRANSACTIONS_RESULT_PARAM_FAIL, $"{PARAM_PRODUCT} {(int)card.Product}");
        }

        public static void AddCardResultSuccessfulEvent(this IAnalyticsService service, CardDto card)
        {
            if (card == null)
            {
                return;
            }

            service?.LogEvent(EVENT_ADD_CARD_RESULT, EVENT_ADD_CARD_RESULT_PARAM_SUCCESS, $"{PARAM_PRODUCT} {(int)card.Product}");
        }

        public static void AddCardResultFailedEvent(this IAnalyticsService service, CardDto card)
        {
            if (card == null)
            {
                return;
            }

            service?.LogEvent(EVENT_ADD_CARD_RESULT, EVENT_ADD_CARD_RESULT_PARAM_FAIL, $"{PARAM_PRODUCT} {(int)card.Product}");
        }

        /// <summary>
        /// The nullable product must have a value. With it, the explicit int conversion cannot
        /// throw. Both this method and the error variant use the expiration-error event name, with
        /// Success here and Fail there.
        /// </summary>
        public static void AddCardDateExpírationOkEvent(this IAnalyticsService service, CardProduct? product)
        {
            if (!product.HasValue)
            {
                return;
            }

            service?.LogEvent(EVENT_ADD_CARD_DATE_EXPIRATION_ERROR, EVENT_ADD_CARD_DATE_EXPIRATION_ERROR_PARAM_SUCCESS, $"{PARAM_PRODUCT} {(int)product}");
        }

        public static void AddCardDateExpírationErrorEvent(this IAnalyticsService service, CardProduct? product)
        {
            if (!product.HasValue)
            {
                return;
            }

            service?.LogEvent(EVENT_ADD_CARD_DATE_EXPIRATION_ERROR, EVENT_ADD_CARD_DATE_EXPIRATION_ERROR_PARAM_FAIL, $"{PARAM_PRODUCT} {(int)product}");
        }

        /// <summary>
        /// Lock and unlock share EVENT_LOCK_CARD and are distinguished only by the parameter key.
        /// This method sends the Apagado key, the unlock method sends Encendido, and both send the
        /// bare product number as the value.
        /// </summary>
        public static void OnLockCardSuccessAlertContinueEvent(this IAnalyticsService service, CardDto card)
        {
            if (service == null || card == null)
            {
                return;
            }

            service.LogEvent(EVENT_LOCK_CARD, EVENT_LOCK_CARD_PARAM_OFF, $"{(int)card.Product}");
        }

        public static void OnUnlockCardSuccessAlertContinueEvent(this IAnalyticsService service, CardDto card)
        {
            if (service == null || card == null)
            {
                return;
            }

            service.LogEvent(EVENT_LOCK_CARD, EVENT_LOCK_CARD_PARAM_ON, $"{(int)card.Product}");
        }

        /// <summary>
        /// Confirming and backing out of card cancellation share one event name. Confirm sends the
        /// Success key, the cancel-button variant sends Fail, and both send a "producto N" value.
        /// </summary>
        public static void CancelCardConfirmEvent(this IAnalyticsService service, CardDto card)
        {
            if (service == null || card == null)
            {
                return;
            }

            service.LogEvent(EVENT_CANCEL_CARD, EVENT_CANCEL_CARD_PARAM_SUCCESS, $"{PARAM_PRODUCT} {(int)card.Product}");
        }

        public static void CancelCardCancelEvent(this IAnalyticsService service, CardDto card)
        {
            if (service == null || card == null)
            {
                return;
            }

            service.LogEvent(EVENT_CANCEL_CARD, EVENT_CANCEL_CARD_PARAM_FAIL, $"{PARAM_PRODUCT} {(int)card.Product}");
        }

        /// <summary>
        /// Mirrors the cancel-card pair under the remove event name. Its success key constant has a
        /// differently spelled name but holds the same "Success" text.
        /// </summary>
        public static void RemoveCardConfirmEvent(this IAnalyticsService service, CardDto card)
        {
            if (service == null || card == null)
            {
                return;
            }

            service.LogEvent(EVENT_REMOVE_CARD, EVENT_REMOVEL_CARD_PARAM_SUCCESS, $"{PARAM_PRODUCT} {(int)card.Product}");
        }

        public static void RemoveCardCancelEvent(this IAnalyticsService service, CardDto card)
        {
            if (service == null || card == null)
            {
                return;
            }

            service.LogEvent(EVENT_REMOVE_CARD, EVENT_REMOVE_CARD_PARAM_FAIL, $"{PARAM_PRODUCT} {(int)card.Product}");
        }

        /// <summary>
        /// Only the Register code type is reported. Other TwoFactorAuthCodeType values send
        /// nothing, whatever the response says.
        /// </summary>
        public static void ConfirmCodeMFAResultEvent(this IAnalyticsService service, ApiResponse response, TwoFactorAuthCodeType type)
        {
            if (service == null || response == null)
            {
                return;
            }

            if (type == TwoFactorAuthCodeType.Register)
            {
                // IsSuccess on the response chooses between the correct-code and incorrect-code
                // variants of the same event name.
                if (response.IsSuccess())
                {
                    service.LogEvent("Confirm_code", "Success", "Código correcto");
                }
                else
                {
                    service.LogEvent("Confirm_code", "Fail", "Código incorrecto");
                }
            }
        }

        /// <summary>
        /// Logs a fixed event only for Register codes. A null service is tolerated through the
        /// null-conditional call.
        /// </summary>
        public static void SendGetCodeMFARequestEvent(this IAnalyticsService service, TwoFactorAuthCodeType type)
        {
            if (type == TwoFactorAuthCodeType.Register)
            {
                service?.LogEvent("Ok_code", "Success", "Success");
            }
        }

        public static void SendReSendCodeMFARequestEvent(this IAnalyticsService service, TwoFactorAuthCodeType type)
        {
            if (type == TwoFactorAuthCodeType.Register)
            {
                service?.LogEvent("New_code", "Success", "Success");
            }
        }

        public static void PasswordRecoverySuccessEvent(this IAnalyticsService service)
        {
            service?.LogEvent(EVENT_GO_TO_RECOVERY_FROM_LOGIN, EVENT_GO_TO_RECOVERY_FROM_LOGIN_PARAM_SUCCESS, EVENT_GO_TO_RECOVERY_FROM_LOGIN_PARAM_SUCCESS);
        }

        /// <summary>
        /// Sends only the host of the link, never its path or query.
        /// </summary>
        public static void OpenExternalLinkEvent(this IAnalyticsService service, string link)
        {
            try
            {
                // The Uri constructor throws for a null, relative or malformed string. The catch
                // below turns that into a tracked exception, and no analytics event is sent.
                var uri = new Uri(link);
                service?.LogEvent(EVENT_OPEN_EXTERNAL_LINK, EVENT_OPEN_EXTERNAL_LINK_PARAM_SUCCESS, uri.Host);
            }
            catch (Exception ex)
            {
                // Track comes from the helpers namespace. The exception is reported there and not
                // rethrown, so callers never see a failure from this method.
                ex.Track();
            }
        }
    }
}
