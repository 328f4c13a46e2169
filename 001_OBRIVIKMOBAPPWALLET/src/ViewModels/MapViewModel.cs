/*
 * Drives a map screen that finds establishments near a location for the products of the cards
 * passed in on navigation. On a push it builds productGroups from the cached map product groups
 * that match those cards and sets the action-bar buttons. It also starts a background check that
 * decides whether the ticket-car filter (distance slider, fuel and card-technology checkboxes) is
 * shown. When the map is ready it centres on a default point, or on the device location if
 * allowed, and searches. Later searches come from the search-in-area button, from removing a
 * filter chip, or from returning from the product-group filter page. Each search waits for the
 * pending ticket-car check, queries the establishment API and builds pins on a background thread,
 * and almost every step goes through View.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.ViewModels
{
    public class MapViewModel : BaseViewModel
    {
        /// <summary>
        /// Upper bound in meters for the map-derived search radius in GetDistance, used when the
        /// ticket-car filter is hidden.
        /// </summary>
        private const int MAX_DISTANCE = 4000;
        /// <summary>
        /// Converts the slider's kilometre value to meters; a slider value of 5 becomes 5000.
        /// </summary>
        private const int METERS_KM = 1000;
        /// <summary>
        /// Range and starting value of the distance slider, applied in OnViewLoaded and used only
        /// when the ticket-car filter is visible.
        /// </summary>
        private const int TC_FILTER_KM_MIN = 1;
        private const int TC_FILTER_KM_MAX = 10;
        private const int TC_FILTER_KM_DEFAULT = 5;

        /// <summary>
        /// Map centre used first in OnMapReadyAsync, and the search centre as well when location
        /// cannot be read.
        /// </summary>
        public static readonly double DEFAULT_LATITUDE = 19.4325424;
        public static readonly double DEFAULT_LONGITUDE = -99.1333212;
        public static readonly ushort PARAM_CARDS;

        /// <summary>
        /// Groups built from the cache that contain at least one card's product; only
        /// AddMapProductGroup adds to it and nothing here removes from it.
        /// </summary>
        private readonly IList<ProductGroupDto> productGroups;
        /// <summary>
        /// The user's selection of groups; an empty list means searches use every group in
        /// productGroups.
        /// </summary>
        private readonly IList<ProductGroupDto> filteredProductGroups;

        private IList<CardDto> cards;

        private bool isGpsListening;
        private bool isTicketCarFilterIsVisible;
        private bool isSearchingInThisArea;
        /// <summary>
        /// Starts completed so a search that runs before any ShowFilter call does not wait.
        /// </summary>
        private Task ticketCarFilterTask = Task.CompletedTask;

        /// <summary>
        /// Set true while OnMapReadyAsync and GotoCurrentLocationAsync move the map themselves, and
        /// false once they finish.
        /// </summary>
        public bool isFirstLoad;
        /// <summary>
        /// False while the first search runs from OnMapReadyAsync, and true for searches started
        /// through the parameterless SearchInThisAreaAsync.
        /// </summary>
        public bool animartedCamera;

        public MapViewModel()
        {
            productGroups = new List<ProductGroupDto>();
            filteredProductGroups = new List<ProductGroupDto>();

            // Shows an alert with an empty message; no search is run.
            SearchCommand = new Command(async () => await HudService.ShowAlertAsync(string.Empty));

            // Opens the establishment's address location in an external app.
            GoToEstablishmentCommand = new Command<EstablishmentDto>((establishment) => GeneralService.OpenLocationWithExternalApp(establishment.Address.Location));
        }

        public IMapView View { get; set; }

        public ICommand SearchCommand { get; private set; }

        /// <summary>
        /// Expression-bodied commands build a new Command on each read; this one binds View's
        /// method when the property is read, so View must already be set.
        /// </summary>
        public ICommand TickerCardFilterCommand => new Command(View.ShowTicketCardFilter);

        /// <summary>
        /// Hands both lists to the filter page; the new selection comes back through
        /// PARAM_SELECTED_LIST in the non-push branch of Navigated.
        /// </summary>
        public ICommand ShowFilterCommand => new Command(async () => await NavigationService.PushAsync(nameof(ProductGroupFilterViewModel),
                                                                                                       ProductGroupFilterViewModel.PARAM_LIST, productGroups,
                                                                                                       ProductGroupFilterViewModel.PARAM_SELECTED_LIST, filteredProductGroups));

        public ICommand SearchInThisAreaCommand => new Command(async () => await SearchInThisAreaAsync());

        public ICommand OnMapReadyCommand => new Command(async () => await OnMapReadyAsync());

        public ICommand RemoveProductGroupCommand => new Command<ProductGroupDto>(async (productGroup) => await OnRemoveProductGroupAsync(productGroup));

        public ICommand GetCurrentLocationCommand => new Command(async () => await GetCurrentLocationAsync());

        public ICommand OnGpsStatusChangedCommand => new Command(OnGpsStatusChanged);

        public ICommand GoToEstablishmentCommand { get; private set; }

        public ICommand OnCameraChangedCommand => new Command(OnCameraChanged);

        public bool IsFleetVeltalix { get; set; }

        /// <summary>
        /// Acts only on the first card.
        /// </summary>
        public ICommand LandingCardCommand => new Command(async () => await (cards?.FirstOrDefault().ShowLandingAsync(ShowLandingOn.Map)));

        /// <summary>
        /// A push sets the screen up from the cards; any other navigation is treated as a possible
        /// return from the product-group filter page.
        /// </summary>
        public override void Navigated(NavigationParameters navParams)
        {
            base.Navigated(navParams);

            if (navParams != null)
            {
                if (navParams.IsPushed())
                {
                    cards = navParams.GetValue<List<CardDto>>(PARAM_CARDS);

                    // With no cards the screen pops itself; GetAwaiter does not wait for the pop,
                    // so the return is what stops the setup.
                    if (cards == null)
                    {
                        NavigationService.PopAsync().GetAwaiter();
                        return;
                    }

                    cards.ToList().ForEach(x => AnalyticsService.NavigatedToWhereToBuy(x));

                    LoadProductGroups(cards);

                    SetActionBarButtons();

                    // The selection is still empty here, so the ticket-car check runs over every
                    // loaded group.
                    ShowFilter(filteredProductGroups);

                    // Keeps camera moves from showing the search-in-area button until the first
                    // search finishes and clears the flag.
                    isSearchingInThisArea = true;
                    View.SearchInThisAreaButtonVisibility = false;

                    // Back navigation from this screen pops with the ask-for-review parameter set.
                    OnBackCommand = new Command(async () => await BackNavigationAsync());
                }
                else
                {
                    // Null when the screen reappears without a selection from the filter page, in
                    // which case nothing changes.
                    List<ProductGroupDto> productGroupsNavigated = navParams.GetValue<List<ProductGroupDto>>(ProductGroupFilterViewModel.PARAM_SELECTED_LIST);
                    if (productGroupsNavigated != null)
                    {
                        // The field is readonly, so the selection is replaced in place rather than
                        // by assigning a new list.
                        filteredProductGroups.Clear();
                        productGroupsNavigated.ForEach(x => filteredProductGroups.Add(x));
                        ShowFilter(filteredProductGroups);
                        // Starts the search without waiting for it; Navigated itself stays
                        // synchronous.
                        SearchInThisAreaAsync().GetAwaiter();
                    }
                }
            }
        }

        /// <summary>
        /// Shows the filter button when the cards map to two or more distinct products, otherwise
        /// the landing button when the first card has a LandingUrl. It never hides either one;
        /// searches and location lookups hide both first and then call this to restore them.
        /// </summary>
        private void SetActionBarButtons()
        {
            if (TwoOrMoreProducts())
            {
                View.FilterButtonVisible = true;
            }
            else
            {
                View.LandingButtonVisible = cards?.FirstOrDefault()?.LandingUrl != null;
            }
        }

        public override void OnViewLoaded()
        {
            base.OnViewLoaded();

            View.DistanceSliderControl.MinValue = TC_FILTER_KM_MIN;
            View.DistanceSliderControl.MaxValue = TC_FILTER_KM_MAX;
            // The handler is attached before the default is set, so setting the default can
            // refresh the label through the handler.
            View.DistanceSliderControl.ValueChanged += (s, e) => View.SetDistanceLabel(View.DistanceSliderControl.Value.ToDistanceString());
            View.DistanceSliderControl.Value = TC_FILTER_KM_DEFAULT;
        }

        public override void OnViewAppearing()
        {
            base.OnViewAppearing();

            // GPS listening starts only when location is available, while OnViewDisappearing
            // always stops it; isGpsListening mirrors that state for GetCurrentLocationAsync.
            if (CanGetLocation())
            {
                View.StartListenGps();
                isGpsListening = true;
            }
        }

        public override void OnViewDisappearing()
        {
            base.OnViewDisappearing();

            View.StopListenGps();
            isGpsListening = false;
        }

        /// <summary>
        /// Centres on the default point, runs the permission flow, then replaces the location with
        /// the device's when allowed, moves the map and searches there. Without permission the
        /// search runs around the default point.
        /// </summary>
        private async Task OnMapReadyAsync()
        {
            animartedCamera = false;
            LocationDto location = new LocationDto(DEFAULT_LATITUDE, DEFAULT_LONGITUDE);
            isFirstLoad = true;
            View.MoveMap(location);

            await RunLocationPermisionFlowAsync();

            if (CanGetLocation())
            {
                View.ShowProgress();
                View.FilterButtonVisible = false;
                View.LandingButtonVisible = false;

                location = await DeviceSensorService.GetDeviceLocationAsync();

                View.SetMyLocationButtonState(true);
                View.StartListenGps();
                isGpsListening = true;
            }

            await View.MoveMapAsync(location);
            // The location is passed explicitly, so the search uses it rather than reading
            // View.Latitude and View.Longitude.
            await SearchInThisAreaAsync(location);
            isFirstLoad = false;
        }

        /// <summary>
        /// Searches around the map's current centre.
        /// </summary>
        public async Task SearchInThisAreaAsync()
        {
            animartedCamera = true;
            await SearchInThisAreaAsync(null);
        }

        /// <summary>
        /// Hides the search button and the action-bar buttons, and shows progress for the length of
        /// the request.
        /// </summary>
        public async Task SearchInThisAreaAsync(LocationDto location)
        {
            isSearchingInThisArea = true;
            View.SearchInThisAreaButtonVisibility = false;
            View.ShowProgress();
            View.FilterButtonVisible = false;
            View.LandingButtonVisible = false;

            double latitude = View.Latitude;
            double longitude = View.Longitude;

            if (location != null)
            {
                // LocationDto holds coordinates as strings; double.Parse reads them with the
                // current culture.
                latitude = double.Parse(location.Latitude);
                longitude = double.Parse(location.Longitude);
            }


            // Keeps the objects and order of productGroups, filtered by Identifier. With groups A,
            // B, C and a selection of C, A, the request gets A, C.
            IList<ProductGroupDto> productGroupsSelected = productGroups;
            if (filteredProductGroups.Any())
            {
                productGroupsSelected = new List<ProductGroupDto>();
                productGroups.ToList().ForEach(x =>
                {
                    if (filteredProductGroups.ToList().Exists(y => y.Identifier == x.Identifier))
                    {
                        productGroupsSelected.Add(x);
                    }
                });
            }

            // GetDistance, GetFuels and GetCardTechnologies all read isTicketCarFilterIsVisible,
            // which the pending check sets.
            await ticketCarFilterTask;

            var filter = new TicketCarFilter()
            {
                Fuels = GetFuels(),
                CardTechnologies = GetCardTechnologies(),
                Cheapest = false,
                Closest = false
            };

            var response = await ServiceLocator.Get<IEstablishmentApiService>().GetListAsync(productGroupsSelected,
                                                                                             new LocationDto(latitude, longitude),
                                                                                             GetDistance(),
                                                                                             filter,
                                                                                             cancellationTokenSource);

            if (response.IsSuccess())
            {
                // An empty result shows an alert, and the empty pin list below still replaces the
                // old pins.
                if (!response.Result.Any())
                {
                    await HudService.ShowAlertAsync(Strings.DescriptionErrorEstablismentMap);
                }

                View.Establishments = await SetupPinsAsync(response.Result);
            }
            else
            {
                // A failed response goes to HandleErrorToken, and the pins are left as they were.
                await response?.HandleErrorToken();
            }

            // Runs after either outcome: it re-enables the search button through OnCameraChanged
            // and restores the action-bar buttons.
            View.HideProgress();
            isSearchingInThisArea = false;
            SetActionBarButtons();
        }

        /// <summary>
        /// With the ticket-car filter, a slider value of 3 gives 3000 meters. Otherwise the visible
        /// map distance is used, capped at 4000, so 6500 becomes 4000.
        /// </summary>
        private double GetDistance()
        {
            if (isTicketCarFilterIsVisible)
            {
                return View.DistanceSliderControl.Value * METERS_KM;
            }
            else
            {
                return View.Distance < MAX_DISTANCE ? View.Distance : MAX_DISTANCE;
            }
        }

        /// <summary>
        /// Returns null when the ticket-car filter is hidden; otherwise a list with one code per
        /// checked fuel box, which is empty when none is checked.
        /// </summary>
        private IList<int> GetFuels()
        {
            IList<int> fuels = null;

            if (!isTicketCarFilterIsVisible)
            {
                return fuels;
            }

            fuels = new List<int>();

            fuels.AddIf(101, () => View.IsLowOntaneChecked);

            fuels.AddIf(102, () => View.IsHighOctaneChecked);

            fuels.AddIf(103, () => View.IsDieselChecked);

            return fuels;
        }

        /// <summary>
        /// Same shape as GetFuels: null when the filter is hidden, otherwise one entry per checked
        /// technology box, possibly none.
        /// </summary>
        private IList<CardTechnologyDto> GetCardTechnologies()
        {
            IList<CardTechnologyDto> cardTechnologies = null;

            if (!isTicketCarFilterIsVisible)
            {
                return cardTechnologies;
            }

            cardTechnologies = new List<CardTechnologyDto>();

            cardTechnologies.AddIf(new CardTechnologyDto(CardTechnology.SmartPhysical), () => View.IsPresentCardChecked);

            cardTechnologies.AddIf(new CardTechnologyDto(CardTechnology.NoCard), () => View.IsCardNotPresentChecked);

            cardTechnologies.AddIf(new CardTechnologyDto(CardTechnology.LitersShipped), () => View.IsPerLiterChecked);

            return cardTechnologies;
        }

        /// <summary>
        /// Finds the selected entry by Identifier; First throws if the group is not in the
        /// selection. Then it refreshes the chips and ticket-car check and searches again.
        /// </summary>
        public async Task OnRemoveProductGroupAsync(ProductGroupDto productGroup)
        {
            filteredProductGroups.Remove(filteredProductGroups.First(x => x.Identifier == productGroup.Identifier));
            ShowFilter(filteredProductGroups);

            await SearchInThisAreaAsync();
        }

        /// <summary>
        /// For each card, every product of every cached group is passed to AddMapProductGroup. A
        /// missing cache gives an empty list, so nothing is added.
        /// </summary>
        public void LoadProductGroups(IList<CardDto> cardList)
        {
            var cachedMapProductGroups = Cache.CachedMapProductGroups?.Value?.ToList() ?? new List<ProductGroupDto>();
            if (cardList != null)
            {
                cardList.ToList().ForEach(card =>
                {
                    cachedMapProductGroups.ForEach(mapProductGroup =>
                    {
                        mapProductGroup.ProductList.ToList().ForEach(mapProduct =>
                        {
                            AddMapProductGroup(mapProductGroup, mapProduct, card);
                        });
                    });
                });
            }
        }

        /// <summary>
        /// Adds the card's product to the group when the cached product's Identifier equals the
        /// card's product, deduplicated on Identifier plus Factory. Two cards with the same product
        /// and factories 7 and 8 produce one group holding two ProductDto entries. A null card is
        /// ignored.
        /// </summary>
        public void AddMapProductGroup(ProductGroupDto mapProductGroup, ProductDto mapProduct, CardDto card)
        {
            if (card == null)
            {
                return;
            }

            var cardProduct = (int)card.Product;
            var cardFactory = (int?)card.FactoryNullable;

            if (mapProduct != null && mapProduct.Identifier == cardProduct)
            {
                var productgroup = productGroups.FirstOrDefault(a => a.Identifier == mapProductGroup.Identifier);
                if (productgroup != null)
                {
                    if (!productgroup.ProductList.ToList().Exists(b => b.Identifier == cardProduct && b.Factory == cardFactory))
                    {
                        productgroup.ProductList.Add(new ProductDto(cardProduct, cardFactory));
                    }
                }
                else
                {
                    productGroups.Add(new ProductGroupDto
                    {
                        Identifier = mapProductGroup.Identifier,
                        ProductName = mapProductGroup.ProductName,
                        ProductList = new List<ProductDto>
                        {
                            new ProductDto(cardProduct, cardFactory)
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Asks for permission, then moves the map to the device location and starts GPS if it is
        /// not already listening. It does not search, and the my-location button shows whether
        /// location was available.
        /// </summary>
        public async Task GetCurrentLocationAsync()
        {
            await RunLocationPermisionFlowAsync();

            if (CanGetLocation())
            {
                View.ShowProgress();
                View.FilterButtonVisible = false;
                View.LandingButtonVisible = false;
                LocationDto location = await DeviceSensorService.GetDeviceLocationAsync();
                SetActionBarButtons();
                await View.MoveMapAsync(location);
                View.HideProgress();

                if (!isGpsListening)
                {
                    View.StartListenGps();
                    isGpsListening = true;
                }

                View.SetMyLocationButtonState(true);
            }
            else
            {
                View.SetMyLocationButtonState(false);
            }
        }

        /// <summary>
        /// Does not run the permission flow, and does nothing when location is unavailable.
        /// </summary>
        public async Task GotoCurrentLocationAsync()
        {
            if (CanGetLocation())
            {
                isFirstLoad = true;
                LocationDto location = await DeviceSensorService.GetDeviceLocationAsync();
                await View.MoveMapAsync(location);
                isFirstLoad = false;
            }
        }

        public void OnGpsStatusChanged()
        {
            View.SetMyLocationButtonState(CanGetLocation());
        }

        /// <summary>
        /// Builds the pins on the thread pool. Any exception gives an empty list, so the search
        /// clears the pins instead of failing.
        /// </summary>
        private static async Task<IList<EstablishmentDto>> SetupPinsAsync(IEnumerable<EstablishmentDto> establishments)
        {
            var tcs = new TaskCompletionSource<IList<EstablishmentDto>>();

            _ = Task.Run(() =>
            {
                try
                {
                    tcs.SetResult(SetupPins(establishments));
                }
                catch (Exception)
                {
                    tcs.SetResult(new List<EstablishmentDto>());
                }
            });

            return await tcs.Task;
        }

        /// <summary>
        /// Each establishment with exactly one group gets the tinted single pin, coloured by the
        /// first product of the matching cached group, or Inactivo when none matches.
        /// Establishments with none or several groups get the multiple pin and no tint.
        /// </summary>
        private static IList<EstablishmentDto> SetupPins(IEnumerable<EstablishmentDto> establishments)
        {
            var productgroups = Cache.CachedMapProductGroups.Clone();
            List<EstablishmentDto> result = new List<EstablishmentDto>();

            establishments.ToList().ForEach(x =>
            {
                x.IsNeedApplyTintToPin = x.ProductGroups?.Count == 1;
                x.PinImageName = x.IsNeedApplyTintToPin ? "ic_pin" : "ic_pin_multiple";

                if (x.IsNeedApplyTintToPin)
                {
                    var product = productgroups.Value.FirstOrDefault(y => y.Identifier == x.ProductGroups.First().Identifier)?.ProductList?.FirstOrDefault();
                    x.PinTintColorString = product == null ? ColorsService.Inactivo : ((CardProduct)product.Identifier).GetPinColorString();
                }

                result.Add(x);
            });
            return result;
        }

        /// <summary>
        /// Updates the chips and logs analytics, then replaces ticketCarFilterTask with a new check
        /// over the current selection.
        /// </summary>
        private void ShowFilter(IList<ProductGroupDto> filter)
        {
            View.ShowFilter(filter);
            ServiceLocator.Get<IAnalyticsService>().EstablismentItemTapped();
            // The ticket-car check runs on a background task over copies of the lists, and a
            // search waits for it before reading isTicketCarFilterIsVisible.
            var allGroups = productGroups.ToList();
            var selectedGroups = filteredProductGroups.ToList();
            ticketCarFilterTask = Task.Run(() =>
               {
                   IList<ProductGroupDto> aux = allGroups;
                   if (selectedGroups.Any())
                   {
                       aux = new List<ProductGroupDto>();

                       allGroups.ForEach(x =>
                        {
                            // Filter analytics run once per loaded group, and only when a
                            // selection exists.
                            AnalyticsService.FilterProductMap(x);
                            if (selectedGroups.Exists(y => y.Identifier == x.Identifier))
                            {
                                aux.Add(x);
                            }
                        });
                   }

                   // Runs on the background task, so the View call happens off the calling thread.
                   View.SetTicketCarFilterButtonVisibility(ShowTicketCarFilter(aux));
               });
        }

        /// <summary>
        /// Resets the flag, then takes it from the cached first product of the first group that
        /// resolves to one. It holds only if there is one card or one group in the list. For
        /// example, two cards and three unselected groups give false even when the first group is
        /// ticket-car.
        /// </summary>
        private bool ShowTicketCarFilter(IList<ProductGroupDto> list)
        {
            isTicketCarFilterIsVisible = false;

            var productgroups = Cache.CachedMapProductGroups.Clone();

            // Only the first group that resolves to a product decides the flags. Once
            // isTicketCarFilterIsVisible is true the remaining groups are skipped, so
            // IsFleetVeltalix reflects that same group.
            list.ToList().ForEach(x =>
            {
                if (!isTicketCarFilterIsVisible)
                {
                    var productgroup = productgroups.Value.FirstOrDefault(y => y.Identifier == x.Identifier);

                    if (productgroup != null)
                    {
                        var product = productgroup.ProductList.FirstOrDefault();

                        if (product != null)
                        {
                            var card = new CardDto
                            {
                                ProductNullable = (CardProduct)product.Identifier
                            };

                            isTicketCarFilterIsVisible = card.IsTicketCar();
                            IsFleetVeltalix = card.IsFleetVeltalix();
                        }
                    }
                }
            });

            isTicketCarFilterIsVisible = isTicketCarFilterIsVisible && (cards.Count == 1 || list.Count == 1);

            // The checkboxes are cleared each time the filter is shown, so every change of
            // selection resets the fuel and technology choices.
            if (isTicketCarFilterIsVisible)
            {
                View.IsLowOntaneChecked = false;
                View.IsHighOctaneChecked = false;
                View.IsDieselChecked = false;
                View.IsPresentCardChecked = false;
                View.IsCardNotPresentChecked = false;
                View.IsPerLiterChecked = false;
            }

            return isTicketCarFilterIsVisible;
        }

        /// <summary>
        /// Camera moves show the search button only while no search is running.
        /// </summary>
        private void OnCameraChanged()
        {
            if (!isSearchingInThisArea)
            {
                View.SearchInThisAreaButtonVisibility = true;
            }
        }

        /// <summary>
        /// Counts distinct card products that appear in some loaded group. Cards with products 4, 4
        /// and 9, all present, give {4, 9} and return true.
        /// </summary>
        private bool TwoOrMoreProducts()
        {
            List<int> allProducts = new List<int>();
            cards?.ToList().ForEach(x =>
            {
                productGroups.ToList().ForEach(y =>
                {
                    y.ProductList.ToList().ForEach(z =>
                    {
                        var product = (int)x.Product;
                        if (product == z.Identifier && !allProducts.Contains(product))
                        {
                            allProducts.Add(product);
                        }
                    });
                });
            });
            return allProducts.Count > 1;
        }

        /// <summary>
        /// Pops with PARAM_ASK_FOR_REVIEW set to true, so the previous screen receives that
        /// request.
        /// </summary>
        private static async Task BackNavigationAsync()
        {
            NavigationParameters navigationParams = new NavigationParameters(NavigationType.Pop);
            navigationParams.Add(PARAM_ASK_FOR_REVIEW, true);
            await NavigationService.PopAsync(navigationParams);
        }
    }
}
