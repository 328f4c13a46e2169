/*
 * Shows a confirmation screen after a card's CVV is enrolled, setting the view's image, texts and
 * buttons once it loads. The card comes in through navigation parameters when the screen is
 * pushed, and both buttons act on it. One button opens the card's landing page or lists enrolled
 * stores for its product. The other pops back with the card under the card-detail screen's CVV
 * key.
 */
namespace OBRIVIK.MOB.APP.WALLET.ViewModels
{
    using System.Threading.Tasks;
    using System.Windows.Input;

    using OBRIVIK.MOB.APP.WALLET.Helpers;
    using OBRIVIK.MOB.APP.WALLET.Models;
    using OBRIVIK.MOB.APP.WALLET.Services;
    using OBRIVIK.MOB.APP.WALLET.Views;

    public class FinishedCvvViewModel : BaseViewModel
    {
        public static readonly ushort PARAM_CARD;

        public IFinishedCvvView View { get; set; }

        private CardDto Card;

        public ICommand EnrolledStoresCommand { get => new Command(async () => await GetAndShowEnrolledStoresAsync()); }

        public ICommand CvvCommand { get => new Command(async () => await NavigationService.PopAsync(CardDetailViewModel.PARAM_GO_TO_CVV, Card)); }

        public FinishedCvvViewModel() =>
            OnBackCommand = new Command(() => NavigationService.Pop(ActivateCvvViewModel.PARAM_BACK, null));

        public override void Navigated(NavigationParameters navParams)
        {
            base.Navigated(navParams);

            // The card is read only when this screen is pushed, so returning to it from a later
            // screen keeps the card it already holds.
            if (navParams != null && navParams.IsPushed())
            {
                Card = navParams.GetValue<CardDto>(PARAM_CARD);

                // Without a card neither button has anything to act on, so the screen closes
                // itself.
                if (Card is null)
                    NavigationService.Pop();
            }
        }

        public override void OnViewLoaded()
        {
            base.OnViewLoaded();

            View.ImageName = "alert_shopping_cart";
            View.Subtitle = Strings.AlertCvvEnrolledTitle;
            View.Message = Strings.AlertCvvEnrolledDescription;
            View.EnrolledStoresButtonText = Strings.ErolledStoresButton;
            View.CvvButtonText = Strings.CvvButton;
            View.CvvButtonIcon = "ic_cvv";
        }

        async Task GetAndShowEnrolledStoresAsync()
        {
            if (Card is null)
                return;

            // A card with a landing URL shows that page instead and never calls the
            // enrolled-stores service.
            if (Card.LandingUrl != null)
            {
                await Card.ShowLandingAsync(Enums.ShowLandingOn.CVV);
                return;
            }

            await HudService.ShowProgressAsync();

            var response = await EnrollmentApiService.GetEnrolledStoresAsync((int)Card.Product, cancellationTokenSource);

            if (response.IsSuccess())
            {
                await HudService.HideProgressAsync();
                await NavigationService.PushAsync(nameof(EnrolledStoresViewModel), EnrolledStoresViewModel.PARAM_ENROLLED_STORES, response.Result);
                return;
            }

            // On failure the error handler gets this same method as its retry action, so a retry
            // runs the whole flow again, including the landing check.
            await HandleErrorAsync(response, async () => await GetAndShowEnrolledStoresAsync());
        }
    }
}
