/*
 * Runs the home screen of the card wallet, showing the user's cards first from cache and then from
 * the card API, and then fetching every card's balance. Each change of a card's state goes to
 * IHomeView through UpdateCard. When another page is popped back to this one, its navigation
 * parameters, keyed by the PARAM_ constants, trigger a reload, a card refresh, a removal or a
 * balance update. The cardList field is the shared state that the deals, where-to-buy, more and
 * reorder actions read, and it is replaced after each successful load or reorder. OnViewAppearing
 * subscribes to notification changes and OnViewDisappearing unsubscribes.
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
    public class HomeViewModel : BaseViewModel
    {
        /// <summary>
        /// Has no initializer, so it is 0, and the four parameter keys are 0 to 3. Popped pages use
        /// these keys to send a CardDto back to this view model.
        /// </summary>
        public static readonly ushort PARAM_CARD_LIST_CHANGED;
        public static readonly ushort PARAM_CARD_CHANGED = 1;
        public static readonly ushort PARAM_CARD_DELETED = 2;
        public static readonly ushort PARAM_CARD_NEED_UPDATE = 3;
        /// <summary>
        /// Preference keys under which ShowLastUpdated stores the last-connection and user strings
        /// it displays.
        /// </summary>
        private const string LAST_UPDATED = "lastUptated";
        private const string USER_CONNECTION = "userConecction";
        /// <summary>
        /// Stays null until the first load. It is then set from the cache, replaced by the API
        /// result when that succeeds, and replaced again by the new order after a successful
        /// reorder.
        /// </summary>
        private List<CardDto> cardList;
        /// <summary>
        /// Lets ShowPlasticLessBanner show the banner once per instance, and lets
        /// HidePlasticLessBanner act only after it has been shown.
        /// </summary>
        private bool bannerIsShowed;

        public IHomeView View { get; set; }

        public ICommand WhereToBuyCommand { get; private set; }

        public ICommand DealsCommand { get; private set; }

        public ICommand MoreCommand { get; private set; }

        public ICommand RefreshCommand { get; private set; }

        public ICommand GoToAddCardCommand { get; private set; }

        public ICommand GoToCardDetailCommand { get; private set; }

        public ICommand BalanceWithSmsCommand { get; private set; }

        public ICommand UpdateCardCommand { get; private set; }

        public ICommand ActivateCardCommand { get; private set; }

        public ICommand ReorderCardsCommand { get; private set; }

        public ICommand LockCardCommand { get; private set; }

        public ICommand GoToNotificationsCommand { get; private set; }

        public ICommand LandingInfoCommand { get; private set; }

        public ICommand HidePlasticLessBannerCommand { get; private set; }

        public ICommand LongPressCardCommand { get; private set; }

        public HomeViewModel()
        {
            // Commands created with IsNoReordering as their can-execute check are blocked while
            // the view is in reorder mode. WhereTo Buy, More, Refresh, reorder, landing info,
            // banner hiding and long press have no such check.
            WhereToBuyCommand = new Command(async () => await GoToWhereToBuyAsync());
            DealsCommand = new Command(async () => await OnDealsClickedAsync(), IsNoReordering);
            // Passes cardList as it stands, which can be null before the first load finishes.
            MoreCommand = new Command(async () => await NavigationService.PushAsync(nameof(MoreViewModel), MoreViewModel.PARAM_CARD_LIST, cardList));
            RefreshCommand = new Command(async () => await LoadCardListAsync());
            GoToAddCardCommand = new Command(async () => await GoToAddCardAsync(), IsNoReordering);
            GoToCardDetailCommand = new Command<CardDto>(async (x) => await OnCardClickedAsync(x), IsNoReordering);
            BalanceWithSmsCommand = new Command<CardDto>(async (x) => await OnBalanceWithSmsAsync(x), IsNoReordering);
            UpdateCardCommand = new Command<CardDto>(async (x) => await GetCardBalanceAsync(x), IsNoReordering);
            // Sends the order currently shown by the view (View.CardList), not cardList, because
            // the user changes that order on screen.
            ReorderCardsCommand = new Command(async () => await ReorderCardAsync(View.CardList));
            LockCardCommand = new Command<CardDto>(async (x) => await OnLockSwitchClickedAsync(x), IsNoReordering);
            GoToNotificationsCommand = new Command(async () => await OnNotificationsButtonClickedAsync(), IsNoReordering);
            // Shows the card's landing content, then asks for an in-app review only when an
            // internet connection is detected.
            LandingInfoCommand = new Command<CardDto>(async (x) =>
            {
                await x.ShowLandingAsync(Enums.ShowLandingOn.Card);
                if (await GeneralService.CheckInternetConnectionAsync())
                {
                    ServiceLocator.Get<IAppStoreService>().RequestReviewInApp();
                }
            });
            ActivateCardCommand = new Command<CardDto>(async (x) => await GoToPlasticLessCardActivationViewAsync(x), IsNoReordering);
            HidePlasticLessBannerCommand = new Command(HidePlasticLessBanner);
            LongPressCardCommand = new Command<CardDto>(async (x) => await LongPressCardAsync(x));
        }

        public override void OnViewLoaded()
        {
            base.OnViewLoaded();
            // When the stored rated version differs from the running app version, the rated flag
            // and the stored version are cleared.
            if (SessionService.VersionRated != GeneralService.AppVersion)
            {
                SessionService.CurrentVersionIsRated = false;
                SessionService.VersionRated = string.Empty;
            }
            View.MarketPlaceVisibility = false;
            View.WhereBuyVisibility = false;
            // Neither task is awaited, so loading the cards and fetching the product groups run
            // alongside the rest of this method. ConfigureAwait(false) only produces an awaitable
            // that nobody awaits.
            LoadCardListAsync().ConfigureAwait(false);
            ProductApiService.GetProductGroupListAsync(cancellationTokenSource).ConfigureAwait(false);
            SessionService.StartCountdown();
            ShowLastUpdated();
        }

        public override void OnViewAppearing()
        {
            base.OnViewAppearing();
            ShowLastUpdated();
            // Calls the handler directly so the icon is right at once, before the subscription on
            // the next line takes effect.
            UpdateNotificationsIcon(null, EventArgs.Empty);
            // Paired with the unsubscribe in OnViewDisappearing, so the handler stays attached
            // only while the view is visible.
            NotificationService.HasNewChanged += UpdateNotificationsIcon;
            if (NotificationService.ShowNotificationsView)
            {
                NavigationService.Push(nameof(NotificationsViewModel));
            }
        }

        public override void OnViewDisappearing()
        {
            base.OnViewDisappearing();
            NotificationService.HasNewChanged -= UpdateNotificationsIcon;
        }

        private void UpdateNotificationsIcon(object o, EventArgs args)
        {
            if (NotificationService.HasNew)
            {
                View.ShowNewNotificationsIcon();
            }
            else
            {
                View.ShowNotificationsIcon();
            }
        }

        public override void Navigated(NavigationParameters navParams)
        {
            base.Navigated(navParams);
            // Parameters are checked only when returning to this page, not when it is pushed. The
            // checks are independent, so one pop can trigger several of them.
            if (!navParams.IsPushed())
            {
                CheckIfCardListChanged(navParams);
                CheckIfCardChanged(navParams);
                CheckIfCardDeleted(navParams);
                CheckIfCardNeedUpdate(navParams);
                CheckIfAskReview(navParams);
            }
        }

        private void CheckIfCardListChanged(NavigationParameters navParams)
        {
            // This is the only check that tolerates a null navParams; the checks that follow
            // dereference it directly.
            var card = navParams?.GetValue<CardDto>(PARAM_CARD_LIST_CHANGED);
            if (card != null)
            {
                LoadCardListAsync().ConfigureAwait(false);
            }
        }

        private void CheckIfCardChanged(NavigationParameters navParams)
        {
            CardDto card = navParams.GetValue<CardDto>(PARAM_CARD_CHANGED);
            if (card != null)
            {
                // Clears progress, error and last-update text so the returned card is drawn as a
                // fresh, successful card.
                card.ShowProgress = false;
                card.Error = string.Empty;
                card.ErrorType = ApiResponseType.Success;
                card.LastUpdate = string.Empty;
                View.UpdateCard(card);
            }
        }

        private void CheckIfCardDeleted(NavigationParameters navParams)
        {
            CardDto card = navParams.GetValue<CardDto>(PARAM_CARD_DELETED);
            if (card != null)
            {
                RemoveDeletedCardFromView(card);
            }
        }

        /// <summary>
        /// Removes the card from the view, from cardList (matched by Number, not by reference) and
        /// from the cache. If no cards remain, ShowCardList gets the empty list. The marketplace
        /// and where-to-buy buttons are then re-evaluated, so deleting the last card leaves them
        /// disabled.
        /// </summary>
        private void RemoveDeletedCardFromView(CardDto deletedCard)
        {
            View.RemoveCard(deletedCard);
            cardList.DoIfExistAny(p => p.Number == deletedCard.Number, p => cardList.Remove(p));
            Cache.RemoveCard(deletedCard.Number);
            if (!cardList.Any())
            {
                View.ShowCardList(cardList);
            }
            ValidateMarketPlaceAsync();
            View.MarketPlaceVisibility = true;
            View.WhereBuyVisibility = true;
        }

        private void CheckIfCardNeedUpdate(NavigationParameters navParams)
        {
            CardDto card = navParams.GetValue<CardDto>(PARAM_CARD_NEED_UPDATE);
            if (card != null)
            {
                GetCardBalanceAsync(card).ConfigureAwait(false);
                // After the balance refresh starts, the banner is hidden if no inactive
                // plastic-less card is left in cardList.
                if (!cardList.Any(x => x.IsInactivePlasticLessCard()))
                {
                    HidePlasticLessBanner();
                }
            }
        }

        private async Task OnDealsClickedAsync()
        {
            // Comparing with true treats both a null list and an empty list as having no cards.
            if (cardList?.Any() == true)
            {
                AnalyticsService.DealsTapped();
                var param = new Dictionary<ushort, object>
                {
                    { WebViewViewModel.PARAM_TITLE, ServiceLocator.Get<IStringsService>().HomeViewItemDeals },
                    { WebViewViewModel.PARAM_CARDS_FOR_MARKET_PLACE, cardList }
                };
                await BaseViewModel.NavigationService.PushAsync(nameof(WebViewViewModel), param);
            }
            else if (await BaseViewModel.HudService.ShowQuestionAsync(BaseViewModel.Strings.ErrorGoDealsWithoutCardsTitle, BaseViewModel.Strings.ErrorGoDealsWithoutCards, BaseViewModel.Strings.AddCardViewButton, BaseViewModel.Strings.AlertDefaultCancelButtonText))
            {
                // When the user confirms the prompt, they are sent to the add-card flow instead of
                // deals.
                GoToAddCardCommand.Execute();
            }
        }

        private async Task LoadCardListAsync()
        {
            // Two-stage load. The cache is shown at once with a spinner on each card. The API then
            // replaces the list and every balance is fetched concurrently. An API error shows an
            // error variant, and a canceled request shows nothing new.
            Cache<List<CardDto>> cardListCache = await BaseViewModel.Cache.GetCachedCardsAsync();
            cardList = cardListCache?.Value;
            var taskList = new List<Task<bool>>();
            // A null cache and an empty cache both lead to the first-time layout. The || stops
            // Value from being read when the cache is null.
            if (cardListCache == null || !cardListCache.Value.Any())
            {
                View.ShowCardListFirstTime();
            }
            else
            {
                View.ShowCardListFromCache(cardListCache.Value);
                // Each cached card is redrawn with its progress indicator on while the API call is
                // pending.
                cardListCache.Value.ForEach(card => ShowUpdateCard(card));
            }
            ApiResponse<IList<CardDto>> response = await BaseViewModel.CardApiService.GetListAsync(cancellationTokenSource);
            // Clears the refresh indicator whatever the API outcome, including cancellation.
            View.IsRegreshing = false;
            if (response.IsSuccess())
            {
                cardList = response.Result.ToList();
                if (cardList.Any(x => x.IsInactivePlasticLessCard()))
                {
                    // The banner appears as soon as any card in the fresh list is an inactive
                    // plastic-less card.
                    ShowPlasticLessBanner();
                }
                View.ShowCardList(response.Result.ToList());
                // Starts one balance request per card without awaiting it. The tasks are collected
                // and awaited together below.
                response.Result.ToList().ForEach(card => taskList.Add(GetCardBalanceAsync(card)));
            }
            else if (response.Type != ApiResponseType.Canceled)
            {
                await response.HandleErrorToken();
                var message = BaseViewModel.Strings.HomeViewCardsNoServerError;
                var imageError = "error_no_server";
                var backgroundColor = BaseViewModel.ColorsService.Base;
                // The default is the no-server message, image and base colour. A NoInternet
                // response switches all three to the no-network variants.
                if (response.Type == ApiResponseType.NoInternet)
                {
                    message = BaseViewModel.Strings.HomeViewCardsNoNetworkError;
                    imageError = "error_no_internet";
                    backgroundColor = BaseViewModel.ColorsService.ComplementaryLighten40;
                }
                if (cardListCache == null || !cardListCache.Value.Any())
                {
                    View.ShowCardListError(message, imageError);
                }
                else
                {
                    View.ShowCardListFromCacheWithError(cardListCache.Value, message, imageError, backgroundColor);
                    // With a cached list to show, balances are still requested for the cached
                    // cards, so each card can show its own error or cached value.
                    cardListCache.Value.ToList().ForEach(card => taskList.Add(GetCardBalanceAsync(card)));
                }
            }
            // Waits for all balance requests. Their bool results are ignored, and
            // GetCardBalanceAsync reports failure through the view instead of throwing.
            await Task.WhenAll(taskList);
            ValidateMarketPlaceAsync();
            View.MarketPlaceVisibility = true;
            View.WhereBuyVisibility = true;
        }

        private void ShowLastUpdated()
        {
            View.LastConnection = string.Empty;
            View.UserConnection = string.Empty;
            IPreferencesService preferencesService = ServiceLocator.Get<IPreferencesService>();

            // AccessPlatform falls back to "app" when the session user has none.
            View.LastConnection = BaseViewModel.SessionService.User.LastAccessDate.GetLastUpdateString(BaseViewModel.SessionService.User.AccessPlatform ?? "app");
            View.UserConnection = string.Format(BaseViewModel.Strings.UserConnectionFormat, BaseViewModel.SessionService.User.Name, BaseViewModel.SessionService.User.SurNameFather);

            // In these calls the displayed value comes first and the key constant second.
            preferencesService.Set(View.LastConnection, LAST_UPDATED);
            preferencesService.Set(View.UserConnection, USER_CONNECTION);
        }

        private void ShowUpdateCard(CardDto card)
        {
            CardDto tmp;
            // Uses a clone of the cached card when one exists. Otherwise the passed card itself is
            // marked with progress and has its error fields cleared.
            Cache<CardDto> cardCache = BaseViewModel.Cache.GetCard(card.Number);
            tmp = cardCache != null ? cardCache.Value.Clone() : card;
            tmp.ShowProgress = true;
            tmp.Error = string.Empty;
            tmp.ErrorType = ApiResponseType.Success;
            tmp.LastUpdate = string.Empty;
            View.UpdateCard(tmp);
        }

        private async Task<bool> GetCardBalanceAsync(CardDto card)
        {
            // Inactive plastic-less cards are drawn as they are, without a balance call, and count
            // as a success.
            if (card.IsInactivePlasticLessCard())
            {
                View.UpdateCard(card);
                return true;
            }
            bool result = false;
            ShowUpdateCard(card);
            // Each balance call gets a new token source instead of the shared
            // cancellationTokenSource field, so these requests are not tied to that field.
            ApiResponse<CardDto> getCardResponse = await BaseViewModel.CardApiService.GetCardBalanceAsync(card, new System.Threading.CancellationTokenSource());
            if (getCardResponse.IsSuccess())
            {
                AnalyticsService.GetCardBalanceSuccess(card);
                CardDto tmp = await getCardResponse.Result.CloneAsync();
                // The lock message from the response is set explicitly on the clone before it is
                // drawn.
                tmp.LockMessage = getCardResponse.Result.LockMessage;
                tmp.ShowProgress = false;
                tmp.Error = string.Empty;
                tmp.ErrorType = ApiResponseType.Success;
                tmp.LastUpdate = string.Empty;

                View.UpdateCard(tmp);
                result = true;
            }
            else
            {
                AnalyticsService.GetCardBalanceFailed(card);
                // On failure the cached copy is preferred, with its cache timestamp formatted as
                // the last-update text. Without a cache entry, a clone of the passed card is used
                // with no last-update text.
                Cache<CardDto> cardCache = await BaseViewModel.Cache.GetCardAsync(card.Number);
                CardDto tmp;
                if (cardCache != null)
                {
                    tmp = await cardCache.Value.CloneAsync();
                    tmp.LastUpdate = cardCache.DateTime.GetDateTimeFromHome();
                }
                else
                {
                    tmp = await card.CloneAsync();
                    tmp.LastUpdate = string.Empty;
                }
                // With no internet the card suggests checking the balance by SMS (ic_sms). Any
                // other failure suggests a refresh (ic_refresh).
                if (getCardResponse.Type == ApiResponseType.NoInternet)
                {
                    tmp.Error = BaseViewModel.Strings.CardErrorNoInternet;
                    tmp.ErrorImageName = "ic_sms";
                    tmp.ErrorInstruction = BaseViewModel.Strings.CardErrorNoInternetInstruction;
                }
                else
                {
                    tmp.Error = BaseViewModel.Strings.CardErrorServer;
                    tmp.ErrorImageName = "ic_refresh";
                    tmp.ErrorInstruction = BaseViewModel.Strings.CardErrorServerInstruction;
                }

                tmp.ShowProgress = false;
                // The response type is stored on the card so the view can tell the two kinds of
                // failure apart.
                tmp.ErrorType = getCardResponse.Type;

                await getCardResponse?.HandleErrorToken();
                View.UpdateCard(tmp);
            }
            return result;
        }

        private async Task GoToWhereToBuyAsync()
        {
            if (cardList?.Any() == true)
            {
                await GoToWhereToBuyWithAnyCardAsync();
            }
            else
            {
                await BaseViewModel.HudService.ShowAlertAsync(BaseViewModel.Strings.ErrorGoMapsWithoutCards);
            }
        }

        private async Task GoToWhereToBuyWithAnyCardAsync()
        {
            // With exactly one card, its own map opens directly. With more cards, the two-or-more
            // logic below chooses the target.
            if (cardList.Count == 1)
            {
                await cardList.First().GoToMapAsync(true);
            }
            else
            {
                AnalyticsService.GoToWhereToBuyFromHomeEvent();
                await GoToWhereToBuyWithTwoOrMoreCardsAsync();
            }
        }

        private async Task GoToWhereToBuyWithTwoOrMoreCardsAsync()
        {
            // Only map-capable cards are sent to the map page. If none qualify but every card has
            // the same product, the first card's map opens. Otherwise an alert is shown. For
            // example, three cards with no map support and two products end in the
            // WhereToBuyNotAvailable alert.
            List<CardDto> cardsMapAvailable = cardList.Where(x => x.CanShowInMap()).ToList();
            if (cardsMapAvailable.Any())
            {
                await NavigationService.PushAsync(nameof(MapViewModel), MapViewModel.PARAM_CARDS, cardsMapAvailable);
            }
            else if (cardList.GroupBy(x => x.Product).Count() == 1)
            {
                await cardList.First().GoToMapAsync(true);
            }
            else
            {
                await HudService.ShowAlertAsync(Strings.WhereToBuyNotAvailable);
            }
        }

        private async Task ReorderCardAsync(IList<CardDto> reorderList)
        {
            // Does nothing with one card or none. The first call turns reorder mode on; the next
            // call turns it off and sends the new order to the server.
            if (cardList.Count > 1)
            {
                View.IsReordering = !View.IsReordering;
                if (View.IsReordering)
                {
                    View.HideAddButtonAndShowReorderDoneButton();
                }
                else
                {
                    AnalyticsService.ReorderCardsReadyButtonTapEvent();
                    View.HideReorderDoneButtonAndShowAddButton();

                    await CallReorderCardAsync(reorderList);
                }
            }
        }

        private async Task CallReorderCardAsync(IList<CardDto> reorderList)
        {
            View.IsRegreshing = true;
            ApiResponse response = await BaseViewModel.CardApiService.ReorderCardsAsync(reorderList, cancellationTokenSource);
            if (response.IsSuccess())
            {
                View.IsRegreshing = false;
                // On success, cardList adopts the new order and the cached list is rebuilt in that
                // order from basic-card copies, keeping the cache's original timestamp.
                cardList = reorderList.ToList();
                Cache<List<CardDto>> auxAux = await BaseViewModel.Cache.GetCachedCardsAsync();
                Cache<List<CardDto>> aux = auxAux;
                aux.Value.Clear();
                cardList.ForEach(x => aux.Value.Add(x.ToBasicCard()));
                await BaseViewModel.Cache.SetCachedCardsAsync(aux.Value, aux.DateTime);
            }
            else
            {
                // The error handler gets a retry that calls this method again. The view is then
                // redrawn from cardList, which still holds the previous order.
                await HandleErrorAsync(response, async () => await CallReorderCardAsync(reorderList));
                View.ShowCardList(cardList);
            }
            View.IsRegreshing = false;
        }

        public static async Task OnBalanceWithSmsAsync(CardDto card)
        {
            // A null card is ignored. Otherwise the SMS app opens with the configured balance
            // number and the card number.
            if (card == null)
            {
                return;
            }
            AnalyticsService.OpenSmsAppToRequestBalanceTapped(card);
            await BaseViewModel.GeneralService.OpenSmsAppAsync(BaseViewModel.Environment.GetBalanceWithSmsNumber, card.Number);
        }

        private async Task OnLockSwitchClickedAsync(CardDto card)
        {
            await BaseViewModel.HudService.ShowProgressAsync();
            // Both the message and the API call depend on whether the status is Active. For
            // example, an Active card calls LockAsync, shows LockCardAlert, and with isLocked
            // false logs the lock-success event.
            bool isLocked = card.Status != CardStatus.Active;
            string successMessage = (card.Status == CardStatus.Active
                                                        ? BaseViewModel.Strings.LockCardAlert
                                                        : BaseViewModel.Strings.UnlokCardAlert);
            ApiResponse response = await (card.Status != CardStatus.Active
                                                    ? UnlockCardAsync(card)
                                                    : LockCardAsync(card));
            if (response.IsSuccess())
            {
                // Refreshes the card without awaiting, so the new lock status appears while the
                // success alert is shown.
                GetCardBalanceAsync(card).ConfigureAwait(false);
                await BaseViewModel.HudService.HideProgressAsync();
                await BaseViewModel.HudService.ShowAlertAsync(successMessage);
                if (isLocked)
                {
                    AnalyticsService.OnUnlockCardSuccessAlertContinueEvent(card);
                }
                else
                {
                    AnalyticsService.OnLockCardSuccessAlertContinueEvent(card);
                }
            }
            else
            {
                await HandleErrorAsync(response, async () => await OnLockSwitchClickedAsync(card));
            }
            // Runs on both paths, so the progress indicator is hidden after the error handler too.
            // After success it is a second hide.
            await BaseViewModel.HudService.HideProgressAsync();
        }

        private async Task<ApiResponse> UnlockCardAsync(CardDto card)
        {
            return await BaseViewModel.CardApiService.UnlockAsync(card, cancellationTokenSource);
        }

        private async Task<ApiResponse> LockCardAsync(CardDto card)
        {
            return await BaseViewModel.CardApiService.LockAsync(card, cancellationTokenSource);
        }

        private void ValidateMarketPlaceAsync()
        {
            // Both buttons are enabled when at least one card has a product other than
            // ValeDespensaRedPremiumChip. A null list, or a list of only that product, disables
            // them.
            bool enable = cardList != null && cardList.Any(x => x.Product != CardProduct.ValeDespensaRedPremiumChip);
            View.MarketPlaceBtnState = enable;
            View.WhereBuyBtnState = enable;
        }

        private bool IsNoReordering(object obj)
        {
            // A null view counts as not reordering, so commands can run before the view is
            // attached.
            return !(View?.IsReordering ?? false);
        }

        private static async Task OnNotificationsButtonClickedAsync()
        {
            AnalyticsService.NotificationButtonTapped();
            await BaseViewModel.NavigationService.PushAsync(nameof(NotificationsViewModel));
        }

        private static async Task OnCardClickedAsync(CardDto card)
        {
            await BaseViewModel.NavigationService.PushAsync(nameof(CardDetailViewModel), CardDetailViewModel.PARAM_CARD, card);
        }

        private static async Task GoToPlasticLessCardActivationViewAsync(CardDto card)
        {
            // Activation requires a password. Without one, the user is offered the set-password
            // page, and nothing happens if they decline.
            if (BaseViewModel.SessionService.User.HasPassword)
            {
                await NavigationService.PushAsync(nameof(PlasticLessActivationViewModel), PlasticLessActivationViewModel.PARAM_CARD, card);
            }
            else if (await BaseViewModel.HudService.ShowQuestionAsync(BaseViewModel.Strings.AppName, BaseViewModel.Strings.PlasticLessActivationPasswordAlert, BaseViewModel.Strings.PlasticLessActivationPasswordAlertButton, BaseViewModel.Strings.AlertDefaultCancelButtonText))
            {
                await NavigationService.PushAsync(nameof(SetPasswordViewModel));
            }
        }

        private void ShowPlasticLessBanner()
        {
            if (!bannerIsShowed)
            {
                View.ShowPlasticLessBanner(Strings.PlasticLessCardBanner);
                bannerIsShowed = true;
            }
        }

        private void HidePlasticLessBanner()
        {
            if (bannerIsShowed)
            {
                View.HidePlasticLessBanner();
            }
        }

        private async Task LongPressCardAsync(CardDto card)
        {
            IStringsService strings = ServiceLocator.Get<IStringsService>();
            var itemList = new ItemList
            {
                Text = strings.CardOptionsPopupTitle,
                ImageName = card.GetProductImageName(),
                SubList = new List<ItemList>()
            };
            // The reorder option is offered only when the view shows more than one card, which
            // matches the check in ReorderCardAsync.
            if (View.CardList.Count > 1)
            {
                itemList.SubList.Add(new ItemList
                {
                    Text = strings.CardOptionsPopupOrder,
                    Command = ReorderCardsCommand,
                });
            }
            if (card.CanRemove())
            {
                itemList.SubList.Add(new ItemList
                {
                    Text = strings.CardOptionsPopupRemove,
                    Command = new Command(async () => await RemoveCardQuestionAsync(card, () => RemoveDeletedCardFromView(card)))
                });
            }
            // The options popup opens only when at least one option was added, so a card that
            // cannot be removed, shown alone, opens nothing.
            if (itemList.SubList.Any())
            {
                await View.ShowCardOptionsAsync(card, itemList);
            }
        }

        private static async Task GoToAddCardAsync()
        {
            AnalyticsService.GoToAddCardFromHomeEvent();
            await BaseViewModel.NavigationService.PushAsync(nameof(AddCardViewModel));
        }
    }
}
