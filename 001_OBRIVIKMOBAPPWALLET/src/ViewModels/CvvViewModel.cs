/*
 * Shows a card's dynamic CVV. A push with a CardDto configures the card header and requests a CVV
 * right away, and the page pops if no card was passed. A successful request shows the CVV and
 * starts a countdown; when the time runs out, the Done button switches to generating a new CVV.
 * ShowStoreCommand opens a landing page or the enrolled-stores list, and when that list pops back
 * with a selected store, the store's URL is opened. Leaving through PopAsync cancels the countdown
 * and asks the previous page for a review if a CVV was generated.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Models.Dtos;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.ViewModels
{
    public class CvvViewModel : BaseViewModel
    {
        /// <summary>
        /// This key has no initializer, so its value is 0.
        /// </summary>
        public static readonly ushort PARAM_CARD;

        CardDto card;

        /// <summary>
        /// Shared by every countdown started here; PopAsync cancels it and Dispose releases it.
        /// </summary>
        CancellationTokenSource tokenSource = new CancellationTokenSource();

        /// <summary>
        /// isExpiredCvv makes DoneCommand regenerate instead of leaving, and cvvSuccess records
        /// that a CVV was generated at least once.
        /// </summary>
        bool isExpiredCvv = false;
        bool cvvSuccess = false;

        public ICvvView View { get; set; }

        #region Commands

        public ICommand ShowStoreCommand { get; private set; }

        public ICommand DoneCommand { get; private set; }

        public ICommand CopyCvvCommand { get; private set; }

        #endregion

        #region Constructor

        public CvvViewModel()
        {
            OnBackCommand = new Command(async () => await PopAsync());
            // While the CVV is expired, Done requests a new one; otherwise it leaves like the back
            // button.
            DoneCommand = new Command(async () =>
                await (isExpiredCvv ? GenerateCvvAsync() : PopAsync()));

            ShowStoreCommand = new Command(async () => await GetAndShowEnrolledStoresAsync());

            CopyCvvCommand = new Command(CopyCvv);
        }

        #endregion

        public override void Navigated(NavigationParameters navParams)
        {
            base.Navigated(navParams);

            // A push loads the card; any other navigation here is a return from the
            // enrolled-stores list.
            if (navParams != null)
            {
                if (navParams.IsPushed())
                {
                    card = navParams.GetValue<CardDto>(PARAM_CARD);

                    if (card == null)
                    {
                        NavigationService.PopAsync();
                        return;
                    }

                    AnalyticsService.GoToDynamicCvvPage(card);

                    ConfigureView();
                    // Started without awaiting, so Navigated returns while the request runs.
                    GenerateCvvAsync().GetAwaiter();
                }
                else
                {
                    CheckIfStoreSelected(navParams);
                }
            }
        }

        /// <summary>
        /// Opens the URL of the store that EnrolledStoresViewModel passed back under
        /// PARAM_STORE_SELECTED, if there is one.
        /// </summary>
        private static void CheckIfStoreSelected(NavigationParameters navParams)
        {
            var store = navParams.GetValue<EnrolledStoreDto>(EnrolledStoresViewModel.PARAM_STORE_SELECTED);
            if (store != null)
            {
                ServiceLocator.Get<IUrlService>().OpenUrlAsync(store.Url).GetAwaiter();
            }
        }

        #region Private Actions

        /// <summary>
        /// Sets the title, colors, masked number and balance parts. Tags take the tag color and
        /// other cards their product color. PRIVARIA cards then switch to their own card color with
        /// white text, TorraVel cards change only the card color, and all other cards use primary
        /// text.
        /// </summary>
        void ConfigureView()
        {
            View.Title = card.GetFixedProductName();
            View.CardColorString = card.IsTag() ? ColorsService.TAG_TC_4 : card.GetProductColorString();

            if (card.Factory == CardFactory.PRIVARIA)
            {
                View.CardColorString = ColorsService.Maquila_G500;
                View.TextColorString = ColorsService.White;
            }
            else
            {
                View.TextColorString = ColorsService.Primary;
            }

            if (card.Factory == CardFactory.TorraVel)
            {
                View.CardColorString = ColorsService.Maquila_Servifacil;
            }

            View.CardNumber = card.GetMask();
            View.AmountSymbol = card.Balance.GetAmountSymbol();
            View.AmountIntegers = card.Balance.GetAmountInteger();
            View.AmountIntegerSeparator = card.Balance.GetAmountDecimalSeparator();
            View.AmountDecimals = card.Balance.GetAmountDecimal();
            View.AmountCurrency = card.Balance.GetAmountCurrency();

            // The cache date is read on a background task, so ConfigureView does not wait for it.
            Task.Run(async () =>
            {
                var cache = await Cache.GetCachedCardsAsync();
                View.LastUpdateLabel = Strings.UpdateLabel;
                View.LastUpdateDate = cache.DateTime.GetDateTime12Hrs();
            }).GetAwaiter();
        }

        /// <summary>
        /// A card with a LandingUrl shows that landing page instead of the store list. Otherwise,
        /// the stores for the card's product are fetched and pushed under PARAM_ENROLLED_STORES,
        /// and a failed request goes to HandleErrorAsync with this method as the retry.
        /// </summary>
        async Task GetAndShowEnrolledStoresAsync()
        {
            if (card.LandingUrl != null)
            {
                await card.ShowLandingAsync(ShowLandingOn.CVV);
                return;
            }
            
            await HudService.ShowProgressAsync();

            var response = await EnrollmentApiService
                                        .GetEnrolledStoresAsync((int)card.Product, cancellationTokenSource);

            if (response.IsSuccess())
            {
                await HudService.HideProgressAsync();

                await NavigationService
                        .PushAsync(nameof(EnrolledStoresViewModel), 
                                   EnrolledStoresViewModel.PARAM_ENROLLED_STORES, 
                                   response.Result);
                return;
            }

            await HandleErrorAsync(response, async () => await GetAndShowEnrolledStoresAsync());
        }

        /// <summary>
        /// Clears the old CVV, shows the loading section and requests a new CVV for the card number
        /// and product.
        /// </summary>
        async Task GenerateCvvAsync()
        {
            AnalyticsService.GenerateCVVDynamicTapped(card);

            View.Cvv = string.Empty;
            View.ShowLoadingSection();

            await HudService.ShowProgressAsync();

            var resp = await EnrollmentApiService.GenerateCvvAsync(card.Number, (int)card.Product, cancellationTokenSource);

            if (resp.IsSuccess())
            {
                AnalyticsService.GenerateCvvdResultSuccessfulEvent(card);

                cvvSuccess = true;

                isExpiredCvv = false;
                View.Cvv = resp.Result.DynamicCvv;
                View.DoneButtonText = Strings.CvvViewDoneButton;

                // ExpireTimeCvv is in seconds, and integer division gives whole minutes for the
                // caption; 300 gives 5 and 90 gives 1.
                var time = resp.Result.ExpireTimeCvv / 60;
                View.CvvCaducity = string.Format(Strings.CvvCaducityFormat, time);

                View.ShowCvvSection();

                StartTimeCountdownAsync(resp.Result.ExpireTimeCvv).GetAwaiter();

                await HudService.HideProgressAsync();
            }
            else
            {
                // Every failure except a missing connection is reported as an internal server
                // error.
                if (resp != null && resp.Type != ApiResponseType.NoInternet)
                {
                    resp.Type = ApiResponseType.InternalServerError;
                }

                await HandleErrorAsync(resp, async () => await GenerateCvvAsync());
            }
        }

        /// <summary>
        /// Updates the remaining time and a progress fraction once a second; 150 s left of 300
        /// gives 0.5. The loop ends when the minutes and seconds parts reach zero or cancellation
        /// is requested. Only an uncancelled run marks the CVV expired, shows the expired section
        /// and relabels Done.
        /// </summary>
        async Task StartTimeCountdownAsync(int seconds)
        {
            var exp = DateTime.Now.AddSeconds(seconds);
            var time = exp.Subtract(DateTime.Now);

            View.ProgressCountdown = (float)(time.TotalSeconds / seconds);
            View.TimeCountdown = time.ToMmSs();

            await Task.Delay(100);

            while (!tokenSource.Token.IsCancellationRequested && (time.Minutes > 0 || time.Seconds > 0))
            {
                time = exp.Subtract(DateTime.Now);
                View.ProgressCountdown = (float)(time.TotalSeconds / seconds);
                View.TimeCountdown = time.ToMmSs();

                await Task.Delay(1000);
            }

            if (!tokenSource.Token.IsCancellationRequested)
            {
                View.ProgressCountdown = 0f;
                View.TimeCountdown = time.ToMmSs();

                isExpiredCvv = true;
                View.DoneButtonText = Strings.CvvViewGenerateCvvButton;

                View.ShowExpiredCvvSection();
            }
        }

        async Task PopAsync()
        {
            // Stops the countdown so it cannot mark the CVV expired after the page is left.
            tokenSource.Cancel();

            var navParams = new NavigationParameters(Enums.NavigationType.Pop);

            // PARAM_ASK_FOR_REVIEW is sent only when at least one CVV was generated.
            if (cvvSuccess)
            {
                navParams.Add(PARAM_ASK_FOR_REVIEW, true);
            }

            await NavigationService.PopAsync(navParams);
        }

        void CopyCvv()
        {
            GeneralService.CopyToClipboard(View.Cvv);
            HudService.ShowToast(Strings.CvvViewCopiedCvv);
        }

#endregion

        /// <summary>
        /// Releases the countdown token source and clears the field.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            if (tokenSource != null)
            {
                tokenSource.Dispose();
                tokenSource = null;
            }
        }
    }
}
