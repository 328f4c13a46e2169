/*
 * Runs sign-in with Apple inside a web view: Navigated builds and loads the authorization URL, and
 * EvaluateLink screens every link the view asks to open. OnViewLoaded has to run before any link
 * check, because it installs EvaluateLink as the view's CanNavigateAction and sets the back
 * command.
 */
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.Views;
using System;
using System.Threading.Tasks;
using System.Web;

namespace OBRIVIK.MOB.APP.WALLET.ViewModels
{
    public class LoginAppleViewModel : BaseViewModel
    {
        public static readonly ushort PARAM_URL;

        /// <summary>
        /// These values are already percent-encoded, with %20 standing for a space, so they go into
        /// the URL as they are.
        /// </summary>
        private const string SCOPE = "name%20email";
        private const string RESPONSE_TYPE = "code%20id_token";
        private const string RESPONSE_MODE = "form_post";

        private const string PATH_SUCCESS = "/Account/AppleSuccessRedirect";
        private const string QUERY_PARAM = "data";

        public ILoginAppleView View { get; set; }

        public override void OnViewLoaded()
        {
            base.OnViewLoaded();

            OnBackCommand = new Command(async () => await OnBackButtonPressedAsync());

            View.CanNavigateAction = (url) => EvaluateLink(url);
        }

        public override void Navigated(NavigationParameters navParams)
        {
            base.Navigated(navParams);

            LoadLoginApple();
        }

        /// <summary>
        /// Back steps through the web view's own history first and leaves the screen only when that
        /// history is empty.
        /// </summary>
        private async Task OnBackButtonPressedAsync()
        {
            if (View.CanGoBack())
            {
                View.GoBack();
            }
            else
            {
                await NavigationService.PopAsync();
            }
        }

        private void LoadLoginApple()
        {
            // Each load makes a fresh GUID as the state value; the format string receives client
            // id, redirect URL, response type, scope, mode and state as arguments 0 to 5.
            var state = Guid.NewGuid().ToString();
            var appleUrl = string.Format(Environment.LoginAppleFormatBase,
                                   Environment.LoginAppleClientId,
                                   Environment.LoginAppleRedirectUrl,
                                   RESPONSE_TYPE,
                                   SCOPE,
                                   RESPONSE_MODE,
                                   state);

            View.LoadAppleLogin(appleUrl);
        }

        private bool EvaluateLink(string link)
        {
            var uri = new Uri(link, UriKind.Absolute);

            // The path match is case-insensitive and counts only in the path of a link on the
            // redirect host. The "data" query value is decrypted with the marketplace key and IV,
            // then handed to the view to close the sign-in.
            if (uri.Host == Environment.LoginAppleRedirectUrl.Host
                && uri.AbsolutePath.Contains(PATH_SUCCESS, StringComparison.OrdinalIgnoreCase))
            {
                var url = HttpUtility.ParseQueryString(uri.Query).Get(QUERY_PARAM);
                var token = ServiceLocator.Get<IEncryptionService>().Decrypt(url, Environment.MarketPlaceKey, Environment.MarketPlaceIv);
                View.CloseAppleLogin(token);
            }

            // The result is true only when the link's host equals the host of the format base URL,
            // so a success link on a different redirect host still gets false after the token has
            // been handed over.
            return uri.Host == new Uri(Environment.LoginAppleFormatBase).Host;
        }
    }
}
