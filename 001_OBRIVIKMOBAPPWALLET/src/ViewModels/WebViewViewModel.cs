using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.Views;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace OBRIVIK.MOB.APP.WALLET.ViewModels
{
    /// <summary>
    /// Web view view model.
    /// </summary>
    public class WebViewViewModel : BaseViewModel
    {
        /// <summary>
        /// The URI parameter.
        /// </summary>
        public static readonly ushort PARAM_URI = 0;

        /// <summary>
        /// The title parameter.
        /// </summary>
        public static readonly ushort PARAM_TITLE = 1;

        /// <summary>
        /// The cards for market place parameter.
        /// </summary>
        public static readonly ushort PARAM_CARDS_FOR_MARKET_PLACE = 2;

        /// <summary>
        /// The can go back parameter.
        /// </summary>
        public static readonly ushort PARAM_CAN_GO_BACK = 3;

        private Uri uri;
        private bool canGoBack;

        /// <summary>
        /// Gets or sets the view.
        /// </summary>
        /// <remarks>
        /// The view.
        /// </remarks>
        public IWebViewView View { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:OBRIVIK.MOB.APP.WALLET.ViewModels.WebViewViewModel"/> class.
        /// </summary>
        public WebViewViewModel()
        {
            OnBackCommand = new Command(async () => await OnBackButtonPressedAsync());
        }

        /// <summary>
        /// Ons the view loaded.
        /// </summary>
        public override void OnViewLoaded()
        {
            base.OnViewLoaded();
            View.CanNavigateAction = url => EvaluateLink(url);
        }

        /// <summary>
        /// Called when the ViewModel is navigated.
        /// </summary>
        public override void Navigated(NavigationParameters navParams)
        {
            base.Navigated(navParams);
            if (navParams != null && navParams.IsPushed())
            {
                View.Title = navParams.GetValue<string>(PARAM_TITLE, string.Empty);
                var cards = navParams.GetValue<List<CardDto>>(PARAM_CARDS_FOR_MARKET_PLACE);

                if (cards != null)
                {
                    // Not awaited: the location lookup and loading run while navigation continues,
                    // and an error there is not seen here.
                    LoadMarketPlaceAsync(cards).GetAwaiter();
                }
                else
                {
                    uri = navParams.GetValue<Uri>(PARAM_URI);
                    View.LoadUrl(uri);
                }

                // Defaults to true; false gives a close icon and makes back leave the screen
                // instead of going back through page history.
                canGoBack = navParams.GetBool(PARAM_CAN_GO_BACK, true);
                if (!canGoBack)
                {
                    View.ChangeBackButtonIcon("ic_close");
                }
            }
        }

        /// <summary>
        /// Executed when the back button is pressed.
        /// </summary>
        /// <returns>The task the operations.</returns>
        protected async Task OnBackButtonPressedAsync()
        {
            // Steps back in the page history while there is one; otherwise the screen is popped.
            if (canGoBack && View.CanGoBack())
            {
                View.GoBack();
            }
            else
            {
                await NavigationService.PopAsync();
            }
        }

        private async Task LoadMarketPlaceAsync(ICollection<CardDto> cards)
        {
            await RunLocationPermisionFlowAsync();

            // Falls back to the fixed map centre when location cannot be read, so the marketplace
            // still opens.
            var location =  CanGetLocation() ?
                            await ServiceLocator.Get<IDeviceSensorService>().GetDeviceLocationAsync() :
                            new LocationDto(MapViewModel.DEFAULT_LATITUDE, MapViewModel.DEFAULT_LONGITUDE);

            uri = cards.GenerateMarketPlaceUrl(location);
            View.LoadUrl(uri);
        }

        /// <summary>
        /// Returns whether the web view should follow the link; links to other hosts open outside
        /// the app.
        /// </summary>
        private bool EvaluateLink(string link)
        {
            if (string.IsNullOrEmpty(link))
            {
                return false;
            }

            // Only an exact host match stays inside; a subdomain of the loaded site counts as
            // external.
            bool keepWebViewOpened = (new Uri(link)).Host == uri.Host;

            if (!keepWebViewOpened)
            {
                // A link that holds a location opens in an external map app instead of the
                // browser.
                LocationDto location = link.GetLocation();

                if (location != null)
                {
                    ServiceLocator.Get<IGeneralService>().OpenLocationWithExternalApp(location);
                    return keepWebViewOpened;
                }

                // Not awaited, so the web view gets its answer at once while the browser opens.
                ServiceLocator.Get<IUrlService>().OpenUrlAsync(link).ConfigureAwait(false);
            }

            return keepWebViewOpened;
        }
    }
}
