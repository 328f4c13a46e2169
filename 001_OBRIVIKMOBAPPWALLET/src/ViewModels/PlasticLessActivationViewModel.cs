/*
 * Activates a card that has no physical plastic. The user enters a payroll number of up to 30
 * characters and ticks an acceptance check; the card itself arrives as a navigation parameter. The
 * view is configured on load, and the activate button is enabled only with a non-empty number and
 * a ticked check. Activation calls the card API. On success it shows the card's landing, marks the
 * card Active and pops back to home with it. Error code "600" shows an inline number error, and
 * "601" shows a countdown alert for the lock. Anything else goes to the shared error handler with
 * a retry.
 */
using System;
using System.Windows.Input;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.ViewModels
{
    public class PlasticLessActivationViewModel : BaseViewModel
    {
        private const ushort PAYROLL_NUMBER_MAX_LENGTH = 30;
        
        public static readonly ushort PARAM_CARD = 0;

        public static readonly string ERROR_CODE_FIELD_NUMBER = "600"; 
        public static readonly string ERROR_CODE_LOCKED = "601";

        /// <summary>
        /// Set in Navigated on push; activation and success handling both use it.
        /// </summary>
        private CardDto card;

        public IPlasticLessActivationView View { get; set; }

        public ICommand NumberChangedCommand { get; private set; }

        public ICommand ActivateCommand { get; private set; }

        public PlasticLessActivationViewModel()
        {
            NumberChangedCommand = new Command(OnFieldsChanged);
            ActivateCommand = new Command(async () => await ActivatePlasticLessCardAsync());
        }

        public override void OnViewLoaded()
        {
            base.OnViewLoaded();
            InitView();
            // Evaluated once after setup, so the button starts disabled with an empty number and
            // an unticked check.
            OnFieldsChanged();
        }

        public override void Navigated(NavigationParameters navParams)
        {
            base.Navigated(navParams);

            // Only on push. A missing card closes the screen immediately.
            if (navParams.IsPushed())
            {
                card = navParams?.GetValue<CardDto>(PARAM_CARD);

                if (card == null)
                {
                    // The pop is started but not awaited, so Navigated returns right away.
                    NavigationService.PopAsync().GetAwaiter();
                }
            }
        }

        private void InitView()
        {
            View.Title = Strings.PlasticLessActivationTitle;
            View.InstructionsLabel = Strings.PlasticLessActivationInstructions;
            View.NumberPlaceholder = Strings.PlasticLessActivationNumber;
            // Any non-empty number passes, and no error text is attached.
            View.NumberValidation = (x) => new ControlValidation(!string.IsNullOrEmpty(x), string.Empty);
            View.SetNumberMaxLength(PAYROLL_NUMBER_MAX_LENGTH);
            // Tapping the check flips it. The CheckedChanged handler subscribed next recomputes
            // the button on each change.
            View.AcceptCheck.OnTapCommand = new Command(() => View.AcceptCheck.Invert());
            View.AcceptCheck.CheckedChanged += (sender, e) => OnFieldsChanged();
            View.AcceptLabel = Strings.PlasticLessActivationAccept;
            View.ActivateButtonText = Strings.PlasticLessActivationButton;
        }

        private void OnFieldsChanged()
        {
            View.CanActivate = View.IsNumberOk && View.AcceptCheck.Checked;
        }

        public async System.Threading.Tasks.Task ActivatePlasticLessCardAsync()
        {
            await HudService.ShowProgressAsync();

            ApiResponse<ValidatePayrollNumberDto> response = await ServiceLocator.Get<ICardApiService>().ActivatePlasticLessCardAsync(card, View.Number, cancellationTokenSource);

            // Progress is hidden before branching, so success screens, alerts and error handling
            // are not covered by it.
            await HudService.HideProgressAsync();

            if (response.IsSuccess())
            {
                await OnPlasticLessCardActivationSuccessfulAsync();
            }
            
            else
            {
                await HandleErrorCodes(response);
            }

        }

        public async System.Threading.Tasks.Task OnPlasticLessCardActivationSuccessfulAsync()
        {
            // Order: landing, success message, status set to Active, then pop. The card goes back
            // under HomeViewModel's update key so home can refresh it.
            await card.ShowLandingAsync();
            await HudService.ShowSuccessAsync(Strings.PlasticlessActivationSuccessful);
            card.StatusNullable = CardStatus.Active;
            await NavigationService.PopAsync(HomeViewModel.PARAM_CARD_NEED_UPDATE, card);

        }

        public async System.Threading.Tasks.Task HandleErrorCodes(ApiResponse response)
        {
            // Code 600 shows the inline error only when the server sent a message. Code 600 with
            // an empty message falls through to the generic handler.
            if (response?.Code == ERROR_CODE_FIELD_NUMBER)
            {
                if (!string.IsNullOrEmpty(response?.ErrorMessage))
                {
                    View.ShowErrorIncorrectNumber(response.ErrorMessage);
                    return;
                }
            }

            // Code 601 is handled here only when the response carries a typed Result. Otherwise it
            // also falls through to the generic handler.
            if (response?.Code == ERROR_CODE_LOCKED)
            {
                var activate_response = response as ApiResponse<ValidatePayrollNumberDto>;

                if (activate_response != null
                    && activate_response.Result != null)
                {
                    // Time since the failed validation, measured against the server-supplied
                    // current date.
                    var elapsed_time = activate_response.Result.CurrentDate - activate_response.Result.FechaValidacionError;

                    // Example: TimeLocked 24 with 3h30m elapsed leaves 20:30:00. That TimeSpan is
                    // passed to the timer alert as the string "20:30:00".
                    var remaining_time = TimeSpan.FromHours(activate_response.Result.TimeLocked) - elapsed_time;
                                        
                    // The alert's continue button only closes the alert, returning to this screen.
                    Func<System.Threading.Tasks.Task> continue_func = () => NavigationService.PopAsync();

                    await NavigationService.PushAsync(ViewNames.AlertWithTimerViewModel, new System.Collections.Generic.Dictionary<ushort, object>
                    {
                        { AlertWithTimerViewModel.PARAM_TITLE, Strings.PlasticLessActivationLockedTitle },
                        { AlertWithTimerViewModel.PARAM_MESSAGE, Strings.PlasticLessActivationLockedMessage },
                        { AlertWithTimerViewModel.PARAM_IMAGE_NAME, "alert_clock" },
                        { AlertWithTimerViewModel.PARAM_CONTINUE_TEXT, Strings.OpenExternalSiteBackButton },
                        { AlertWithTimerViewModel.PARAM_CONTINUE_FUNC, continue_func },
                        { AlertWithTimerViewModel.PARAM_TIME, remaining_time.ToString() }
                    });
                    return;
                }
            }

            // Every other failure goes here. The retry reruns the whole activation, including
            // progress and error branching.
            await HandleErrorAsync(response, async () => await ActivatePlasticLessCardAsync(), false);
        }
    }
}
