/*
 * App-wide fixed settings: the environment that App.Init initializes, the event-tracking switch,
 * the web view user agent, the delay before another code can be requested, and a URL used for
 * connectivity checks.
 */
using OBRIVIK.MOB.APP.WALLET.Enums;

namespace OBRIVIK.MOB.APP.WALLET
{
    public static class AppConstants
    {
        public static readonly EnvironmentType ENVIRONMENT = EnvironmentType.Prod;

        public static readonly bool IS_EVENT_TRACKING_ENABLED = true;
        public static readonly string ECOMPONENT_WEBVIEW_USER_AGENT = "EComponentMobile VeltalixWallet";
        public static readonly ushort SEND_ANOTHER_CODE_DELAY_SECONDS = 90;
        public static readonly string ENDPOINT_TO_CHECK_INTERNET = "https://www.google.com";
    }
}
