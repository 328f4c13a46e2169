/*
 * Runs the detail screen for one card. When the screen is pushed, it reads the card from the
 * navigation parameters and fills the view from it. When the screen is shown again after another
 * page pops, it reacts to keys that page passed back. ConfigureView is the central step: it resets
 * shared labels, runs a status-specific setup taken from a dictionary, then sets the lock switch,
 * balance, status colour and card options. Transactions are shown from cache first, then replaced
 * or marked with an error once the API answers. On back, the pop parameters tell the home screen
 * whether the card changed or needs an update.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Views;
using OBRIVIK.MOB.APP.WALLET.Services;
using System;
using OBRIVIK.MOB.APP.WALLET.Enums;
using System.Threading.Tasks;

namespace OBRIVIK.MOB.APP.WALLET.ViewModels
{
    public class CardDetailViewModel : BaseViewModel
    {
        #region Constants

        /// <summary>
        /// Has no initializer, so its value is 0; the keys below use 3, 4 and 5.
        /// </summary>
        public static readonly ushort PARAM_CARD;
        public static readonly ushort PARAM_GO_TO_FINISHED_CVV = 3;
        public static readonly ushort PARAM_GO_TO_CVV = 4;
        public static readonly ushort PARAM_CANCELED_CARD = 5;

        private const string IC_ECOMPONENT = "ic_ecomponent";
        private const string ERROR_NO_INTERNET = "error_no_internet";
        private const string ERROR_NO_SERVER = "error_no_server";

        #endregion

        #region Attributes

        /// <summary>
        /// Set in Navigated on push and later replaced with fresh copies from the cache. Most
        /// members dereference it without a null check, so they depend on Navigated having stored a
        /// card first.
        /// </summary>
        private CardDto card;
        /// <summary>
        /// Set after a successful lock toggle; BackNavigationAsync then passes the card to the home
        /// screen under the changed key.
        /// </summary>
        private bool hasCardChanged;
        /// <summary>
        /// Set by the CVV and cancellation checks; BackNavigationAsync then passes the card under
        /// the need-update key.
        /// </summary>
        private bool cardNeedUpdate;
        /// <summary>
        /// Built once in the constructor and reused each time ManageCardOptions adds the CVV
        /// option.
        /// </summary>
        private readonly ItemList cvvOption;
        /// <summary>
        /// Maps a card status to its view setup. Any status missing here, such as Canceled, goes to
        /// the canceled-card branch in ConfigureView.
        /// </summary>
        private readonly Dictionary<CardStatus, Action> actionByCardStatus;

        #endregion

        #region Properties

        public ICardDetailView View { get; set; }
        /// <summary>
        /// Reads the card directly, so it must not be bound before Navigated stores one.
        /// </summary>
        public bool IsCardFleetVeltalix { get => card.IsFleetVeltalix(); }

        #endregion

        #region Commands

        /// <summary>
        /// Each read of these getter-backed commands creates a new Command that uses whatever card
        /// is current at execution time.
        /// </summary>
        public ICommand GoToMapCommand { get => new Command(async () => await card.GoToMapAsync()); }
        public ICommand CallCommand { get; private set; }
        public ICommand EmailCommand { get; private set; }
        public ICommand GoToSettingsCommand { get => new Command(async () => await NavigationService.PushAsync(typeof(CardConfigurationViewModel).Name, CardConfigurationViewModel.PARAM_CARD, card)); }
        public ICommand LockSwitchCommand { get => new Command(async () => await OnLockSwitchClickedAsync()); }
        public ICommand LandingPageCommand { get; private set; }
        public ICommand RefreshTransactionsCommand { get => new Command(async () => await LoadTransactionsAsync()); }

        #endregion

        #region Constructors

        public CardDetailViewModel()
        {
            cvvOption = new ItemList { Text = Strings.CvvButton, ImageName = "ic_cvv", Command = new Command(async () => await OnCvvOptionClickedAsync()) };

            actionByCardStatus = new Dictionary<CardStatus, Action>
            {
                { CardStatus.Active, ConfigureViewAsCadActiveOrLocked },
                { CardStatus.Locked, ConfigureViewAsCadActiveOrLocked },
                { CardStatus.LockedByFraudPrevention, ConfigureViewAsCardLockedByFraudPrevention },
                { CardStatus.LockedByAdministrator, ConfigureViewAsCardLockedByAdministrator },
                { CardStatus.MasterLocked, ConfigureViewAsCardLockedByAdministrator },
                { CardStatus.CanceledFleet, ConfigureViewAsCardCanceledByAdministrator }
            };

            // Calls the lock message number when it is present, otherwise the fraud-prevention
            // phone from Environment. Whitespace is stripped, so "55 1234 5678" is dialled as
            // "5512345678".
            CallCommand = new Command(async () =>
                          {
                              string phone = Environment.FraudPreventionPhoneContact;

                              if (!string.IsNullOrWhiteSpace(card.LockMessage?.Number))
                              {
                                  phone = new string(card.LockMessage.Number.Where(c => !char.IsWhiteSpace(c)).ToArray());
                              }

                              await GeneralService.OpenCallAppAsync(phone);
                          });

            // Falls back to the default email only when LockMessage or its Email is null; an empty
            // but non-null Email is passed through as is.
            EmailCommand = new Command(async () => await GeneralService.OpenEmailAppAsync(card.LockMessage?.Email ?? Environment.FraudPreventionEmailContact, Strings.FraudPreventionEmailSubject));
            LandingPageCommand = new Command(async () => await card.ShowLandingAsync(ShowLandingOn.Card));
        }

        #endregion

        #region Inherited Methods

        /// <summary>
        /// A push loads and configures the card. Any other navigation type means a page popped back
        /// to this one, so its returned keys are checked instead.
        /// </summary>
        public override void Navigated(NavigationParameters navParams)
        {
            base.Navigated(navParams);

            if (navParams != null)
            {
                if (navParams.IsPushed())
                {
                    // Replaces the back command only on push, so that leaving the screen always
                    // goes through BackNavigationAsync and reports its flags.
                    OnBackCommand = new Command(async () => await BackNavigationAsync());
                    card = navParams.GetValue<CardDto>(PARAM_CARD);

                    if (card == null)
                    {
                        // The pop is started but not awaited; the return skips ConfigureView,
                        // which would dereference the null card.
                        NavigationService.PopAsync().GetAwaiter();

                        return;
                    }

                    ConfigureView();
                }
                else
                {
                    // All five checks run on every return, and each one acts only if its own key
                    // is present. The two CVV checks and the cancel check read or change the card
                    // field.
                    CheckIfACardWasRemoved(navParams);
                    CheckIfGoToFinishedCvv(navParams);
                    CheckIfGoToCvv(navParams);
                    CheckIfCardWasCanceled(navParams);
                    CheckIfAskReview(navParams);
                }
            }
        }

        #endregion

        #region Help Methods

        #region Back

        private async Task BackNavigationAsync()
        {
            // Collects the flags for the home screen into a single pop so it receives them
            // together.
            NavigationParameters navParams = new NavigationParameters(NavigationType.Pop);

            if (hasCardChanged)
            {
                navParams.Add(HomeViewModel.PARAM_CARD_CHANGED, card);
            }

            if (cardNeedUpdate)
            {
                navParams.Add(HomeViewModel.PARAM_CARD_NEED_UPDATE, card);
            }

            // Added on every back navigation, whatever the flags are.
            navParams.Add(PARAM_ASK_FOR_REVIEW, true);

            await NavigationService.PopAsync(navParams);
        }

        #endregion

        #region View as

        private void ConfigureView()
        {
            // Every other step also reads the card, so this method assumes the card field is set.
            View.Title = card.GetFixedProductName();
            View.SetColorAndTransparency(card.GetProductColorString(), card.GetProductColorTransparency());

            if (card.IsPlasticLessCard())
            {
                View.ShowPlasticlessIcon(card.GetProductColorString(), card.GetProductColorTransparency());
            }

            View.TextColorString = card.GetCardNumberColorString();

            // Only the two TicketEmpresarial products show the user's name and last connection;
            // for all others the section is hidden.
            var isNomina = card.Product == CardProduct.TicketEmpresarial
                        || card.Product == CardProduct.TicketEmpresarialMasterCardChip;
            if (isNomina)
            {
                View.UserConnection = $"{SessionService.User.Name} {SessionService.User.SurNameFather}";
                View.LastConnection = SessionService.User.LastAccessDate.GetLastUpdateString(SessionService.User.AccessPlatform ?? "app");
            }

            View.ShowLastConnection = isNomina;

            View.CardNumber = card.GetMask();

            // When the balance is null, all five amount parts are set to empty strings instead of
            // dereferencing it.
            bool isAmountNull = card.Balance == null;
            View.AmountSymbol = isAmountNull ? string.Empty : card.Balance.GetAmountSymbol();
            View.AmountIntegers = isAmountNull ? string.Empty : card.Balance.GetAmountInteger();
            View.AmountIntegerSeparator = isAmountNull ? string.Empty : card.Balance.GetAmountDecimalSeparator();
            View.AmountDecimals = isAmountNull ? string.Empty : card.Balance.GetAmountDecimal();
            View.AmountCurrency = isAmountNull ? string.Empty : card.Balance.GetAmountCurrency();

            // Cleared on every call so text from an earlier status does not stay after a
            // reconfigure. Only the active/locked setup fills these labels again.
            View.LastUpdateLabel = string.Empty;
            View.LastUpdateDate = string.Empty;
            View.LockedText = string.Empty;

            // For example, after CheckIfCardWasCanceled sets Canceled, no entry matches, so the
            // else branch shows the canceled view with the folio cached for this card number.
            if (actionByCardStatus.ContainsKey(card.Status))
            {
                actionByCardStatus[card.Status].Invoke();
            }
            else
            {
                var cancellationFolio = Cache.GetCancellationFolio(card.Number);
                View.ShowCanceledCardView(cancellationFolio);
            }

            if (card.IsFleetVeltalix())
            {
                View.ShowNectarStyle(card.GetCardImageFleet());
            }

            View.ShowLockSwitch(card.CanLock());
            // The balance is visible only for Active or Locked cards. The status colour below is
            // Success only for Active, and red for every other status.
            View.ShowBalance(card.Status == CardStatus.Active || card.Status == CardStatus.Locked);

            var cardStatusColor = card.Status == CardStatus.Active ? ColorsService.Success : ColorsService.Red;
            View.SetCardStatus(cardStatusColor, card.StatusText);

            View.SetIsFintech(card.IsFintech);

            // Runs last so the options are rebuilt after the status-specific setup.
            ManageCardOptions();
        }

        /// <summary>
        /// Shared by Active and Locked cards. An Active card starts loading transactions without
        /// awaiting them; a Locked card shows the canceled view with its cached folio instead.
        /// </summary>
        private void ConfigureViewAsCadActiveOrLocked()
        {
            if (card.Status == CardStatus.Active)
            {
                LoadTransactionsAsync().ConfigureAwait(false);
            }
            else
            {
                var cancellationFolio = Cache.GetCancellationFolio(card.Number);
                View.ShowCanceledCardView(cancellationFolio);
            }

            // Plasticless cards get the landing page button. Other cards get the map button unless
            // the product is ValeDespensaRedPremiumChip, which gets neither.
            if (card.IsPlasticLessCard())
            {
                View.ShowLandingPageButton();
            }
            else if (card.Product != CardProduct.ValeDespensaRedPremiumChip)
            {
                View.ShowMapButton();
            }

            // Reads the cached card list on a pool thread without awaiting it. The update label
            // and the list's cache time are filled in whenever that read finishes, after this
            // method has returned.
            Task.Run(async () =>
            {
                Cache<List<CardDto>> cachedCards = await Cache.GetCachedCardsAsync();

                View.LastUpdateLabel = Strings.UpdateLabel;
                View.LastUpdateDate = cachedCards.DateTime.GetDateTime12Hrs();
            }).GetAwaiter();

            // Any status other than Active counts as locked, and the locked or unlocked text is
            // chosen from that.
            var isLocked = IsLockedCard();
            View.IsLockedCard = !isLocked;
            View.LockedText = isLocked ? Strings.CardLocked : Strings.CardUnlocked;
        }

        /// <summary>
        /// Uses the server's lock message title and text when they are present. Otherwise it falls
        /// back to the card's status text and the default fraud explanation.
        /// </summary>
        private void ConfigureViewAsCardLockedByFraudPrevention()
        {
            var title = card.LockMessage?.Title ?? card.StatusText;
            var explanation = card.LockMessage?.Message ?? Strings.LockedByFraudPreventionExplanation;
            View.ShowLockedView(title, explanation);
        }

        /// <summary>
        /// Fleet cards get their own administrator-lock explanation. MasterLocked also maps to this
        /// method.
        /// </summary>
        private void ConfigureViewAsCardLockedByAdministrator()
        {
            var title = card.StatusText;
            var explanation = card.IsFleetVeltalix() ? Strings.FleetLockedByAdministratorExplanation : Strings.LockedByAdministratorExplanation;
            View.ShowLockedByAdministratorView(title, explanation);
        }

        /// <summary>
        /// Reuses the administrator-lock view, with the canceled explanation.
        /// </summary>
        private void ConfigureViewAsCardCanceledByAdministrator()
        {
            var title = card.StatusText;
            var explanation = Strings.CanceledByAdministratorExplanation;
            View.ShowLockedByAdministratorView(title, explanation);
        }

        /// <summary>
        /// The options are hidden first because ConfigureView runs again after locks and returns;
        /// without this, options would be added twice.
        /// </summary>
        private void ManageCardOptions()
        {
            View.HideCardOptions();

            if (card.ShowCvvOption())
            {
                View.ShowCardOption(cvvOption);
            }

            if (card.CanShowEcomponentOption())
            {
                // A new command is created on each call, capturing the card as it is at this call.
                var goToEcomponentCommand = new Command(async () => await OnEComponentOptionClickedAsync(card));
                View.ShowCardOption(new ItemList(Strings.EcomponentButton, IC_ECOMPONENT, goToEcomponentCommand));
            }
        }

        #endregion

        #region Load transactions

        /// <summary>
        /// Shows cached data at once, then awaits the API. When there is no cache entry or its list
        /// is empty, the first-time view is shown instead.
        /// </summary>
        private async Task LoadTransactionsAsync()
        {
            AnalyticsService.Transactions(card);

            Cache<List<TransactionDto>> cachedTransactions = Cache.GetCardTransactions(card.Number);

            var hasCachedTransactions = cachedTransactions != null && cachedTransactions.Value.Any();
            if (!hasCachedTransactions)
            {
                View.ShowTransactionListFirstTime();
            }
            else
            {
                var lastUpdate = cachedTransactions.DateTime.GetLastUpdateStringForTransacionList();
                var transactionList = ToTransactionGroup(cachedTransactions.Value);

                View.ShowTransactionListFromCache(lastUpdate, transactionList);
            }

            // The shared cancellationTokenSource lets the request be canceled; a Canceled result
            // falls through both branches without showing an error.
            var apiResponse = await CardApiService.GetTransactionListAsync(card, cancellationTokenSource);

            if (apiResponse.IsSuccess())
            {
                AnalyticsService.GetTransactionsResultSuccessfulEvent(card);

                // The update time shown is the current clock time, not a server timestamp.
                var lastUpdate = DateTime.Now.GetLastUpdateStringForTransacionList();
                var transactionList = ToTransactionGroup(apiResponse.Result);

                View.ShowTransactionList(lastUpdate, transactionList);
            }
            else if (apiResponse != null
                  && apiResponse.Type != ApiResponseType.Canceled)
            {
                AnalyticsService.GetTransactionsResultFailedEvent(card);

                // NoInternet selects the network message and tag; every other failure type gets
                // the server message and tag.
                var errorMessage = apiResponse.Type == ApiResponseType.NoInternet ? Strings.ErrorViewNoNetworkError : Strings.ErrorViewNoServerError;
                var errorTag = apiResponse.Type == ApiResponseType.NoInternet ? ERROR_NO_INTERNET : ERROR_NO_SERVER;

                // Only a missing cache entry shows the plain error. An entry with an empty list
                // still goes to the cached-with-error view, with no groups.
                if (cachedTransactions == null)
                {
                    View.ShowTransactionListError(errorMessage, errorTag);
                }
                else
                {
                    var lastUpdate = cachedTransactions.DateTime.GetLastUpdateStringForTransacionList();
                    var transactionList = ToTransactionGroup(cachedTransactions.Value);

                    View.ShowTransactionListFromCacheWithError(lastUpdate, transactionList, errorMessage, errorTag);
                }

                // Runs after the view is updated, for failures only.
                await apiResponse?.HandleErrorToken();
            }
        }

        /// <summary>
        /// Sorts newest first and groups by month and year, with the month name taken from the
        /// app's current language. For example, a date in March 2024 under en-US gives "march",
        /// then "March", then "March 2024". Because groups are created on first sight and the input
        /// is sorted, groups and the items inside them both stay newest first. An empty list
        /// returns an empty result.
        /// </summary>
        private static IList<TransactionGroup> ToTransactionGroup(List<TransactionDto> list)
        {
            var result = new List<TransactionGroup>();
            var ci = System.Globalization.CultureInfo.CreateSpecificCulture(GeneralService.CurrentLanguage);

            list.OrderByDescending(x => x.Date)
                .ToList()
                .ForEach(x =>
                {
                    var header = x.Date.ToString("MMMM", ci).ToLower(ci);
                    header = string.Format("{0}{1}", header.ToUpperInvariant()[0], header.Substring(1));
                    header += string.Format(" {0}", x.Date.Year);
                    TransactionGroup item = result.FirstOrDefault(y => y.Header == header);

                    if (item != null)
                    {
                        item.Transactions.Add(x);
                    }
                    else
                    {
                        result.Add(new TransactionGroup(header, new List<TransactionDto>
                        {
                            x
                        }));
                    }
                });

            return result;
        }

        #endregion

        #region Lock

        /// <summary>
        /// Any status other than Active counts as locked, including the administrator and fraud
        /// locks.
        /// </summary>
        private bool IsLockedCard() => card.Status != CardStatus.Active;

        private async Task OnLockSwitchClickedAsync()
        {
            await HudService.ShowProgressAsync();

            // True when the card is not Active, and then the card is unlocked. For example, an
            // Active card gives false, so LockCardAsync runs, the status becomes Locked and
            // LockCardAlert is shown.
            var toLocked = IsLockedCard();
            var successMessage = card.Status == CardStatus.Active ? Strings.LockCardAlert : Strings.UnlokCardAlert;

            var apiResponse = await (toLocked ? UnlockCardAsync() : LockCardAsync());

            if (apiResponse.IsSuccess())
            {
                hasCardChanged = true;
                card.StatusNullable = toLocked ? CardStatus.Active : CardStatus.Locked;
                // The new status is written to the cache before the balance call, so the GetCard
                // read below returns at least this status.
                await Cache.SetCardAsync(new Cache<CardDto>(card));

                var balanceResponse = await CardApiService.GetCardBalanceAsync(card, cancellationTokenSource);
                if (balanceResponse.IsSuccess())
                {
                    // Replaces the card with the cached copy only when the balance call succeeds;
                    // otherwise the locally updated card is kept.
                    card = Cache.GetCard(card.Number).Value;
                }

                ConfigureView();

                await HudService.HideProgressAsync();
                await HudService.ShowAlertAsync(successMessage);

                if (toLocked)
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
                // Passes a retry callback that runs this whole method again, including the
                // progress HUD and the API call.
                await HandleErrorAsync(apiResponse, async () => await OnLockSwitchClickedAsync());
            }

            // Runs on both the success and failure paths, so the progress HUD is closed either
            // way.
            await HudService.HideProgressAsync();
        }

        private async Task<ApiResponse> UnlockCardAsync() => await CardApiService.UnlockAsync(card, cancellationTokenSource);
        private async Task<ApiResponse> LockCardAsync() => await CardApiService.LockAsync(card, cancellationTokenSource);

        #endregion

        #region Options

        /// <summary>
        /// Enrolled cards open the CVV screen; any other enrollment status opens the activation
        /// screen. Both screens receive the card under CvvViewModel.PARAM_CARD.
        /// </summary>
        private async Task OnCvvOptionClickedAsync()
        {
            if (card.GetEnrollmentStatus() == EnrollmentStatus.Enrolled)
            {
                AnalyticsService.GotoCVVDynamicTapped(card);

                await NavigationService.PushAsync(typeof(CvvViewModel).Name, CvvViewModel.PARAM_CARD, card);
            }
            else
            {
                await NavigationService.PushAsync(typeof(ActivateCvvViewModel).Name, CvvViewModel.PARAM_CARD, card);
            }
        }

        #endregion

        #region Check

        /// <summary>
        /// Pops this screen as well, without awaiting, so the deleted card reaches the home screen
        /// under the same key.
        /// </summary>
        private static void CheckIfACardWasRemoved(NavigationParameters navParams)
        {
            var cardRemoved = navParams.GetValue<CardDto>(HomeViewModel.PARAM_CARD_DELETED);

            if (cardRemoved != null)
            {
                NavigationService.PopAsync(HomeViewModel.PARAM_CARD_DELETED, cardRemoved).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Reloads the card from the cache and redraws before pushing the finished screen, so this
        /// page is current when the user comes back.
        /// </summary>
        private void CheckIfGoToFinishedCvv(NavigationParameters navParams)
        {
            if (navParams.GetValue<CardDto>(PARAM_GO_TO_FINISHED_CVV) != null)
            {
                cardNeedUpdate = true;

                card = Cache.GetCard(card.Number).Value;
                ConfigureView();

                NavigationService.Push(typeof(FinishedCvvViewModel).Name, FinishedCvvViewModel.PARAM_CARD, card);
            }
        }

        /// <summary>
        /// Opens the CVV flow again through the same enrollment check, without awaiting it.
        /// </summary>
        private void CheckIfGoToCvv(NavigationParameters navParams)
        {
            if (navParams.GetValue<CardDto>(PARAM_GO_TO_CVV) != null)
            {
                cardNeedUpdate = true;

                OnCvvOptionClickedAsync().GetAwaiter();
            }
        }

        /// <summary>
        /// Changes the status only in memory and redraws. Because Canceled has no entry in the
        /// status dictionary, the canceled view is shown.
        /// </summary>
        private void CheckIfCardWasCanceled(NavigationParameters navParams)
        {
            if (navParams.GetValue<CardDto>(PARAM_CANCELED_CARD) != null)
            {
                cardNeedUpdate = true;

                card.StatusNullable = CardStatus.Canceled;
                ConfigureView();
            }
        }

        #endregion

        #endregion
    }
}
