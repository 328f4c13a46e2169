/*
 * Shows a card's dynamic CVV, with CvvViewModel driving the screen through the ICvvView members.
 * OnCreate finds every view and wires the CVV tap, the stores button and Done to the view model's
 * commands. After that, the view model pushes text, colours and countdown values through the
 * properties. The three Show…Section methods switch the screen between loading, a live CVV and an
 * expired one. Every setter dereferences a view found in OnCreate, so none may be called before
 * it; most write the view directly and need the UI thread, while the two last-update setters
 * marshal there themselves.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

using OBRIVIK.MOB.APP.WALLET.DROID.Controls;
using OBRIVIK.MOB.APP.WALLET.ViewModels;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Activities
{
    /// <summary>
    /// The card's dynamic CVV: the card with its balance, the CVV (a tap copies it), its countdown and
    /// lifetime, the stores button and Done, which becomes "generate a new CVV" once the CVV has expired.
    /// </summary>
    [Activity(Theme = "@style/Obrivik.Mob.App.Wallet.Base", ScreenOrientation = ScreenOrientation.Portrait)]
    public class CvvActivity : BaseActivity<CvvViewModel>, ICvvView
    {
        #region Constants

        /// <summary>
        /// The countdown bar's range: ProgressCountdown runs from 1 down to 0.
        /// </summary>
        private const int PROGRESS_MAX = 100;
        #endregion

        #region Fields

        /// <summary>
        /// Views found once in OnCreate; the properties below read and write them directly, so the
        /// views themselves hold the displayed state.
        /// </summary>
        private View cardView;
        private ObrivikLabel cardNumberLabel;
        private ObrivikLabel lastUpdateLabel;
        private ObrivikLabel lastUpdateValueLabel;
        private ObrivikLabel amountSymbolLabel;
        private ObrivikLabel amountIntegerLabel;
        private ObrivikLabel amountIntegerSeparatorLabel;
        private ObrivikLabel amountDecimalLabel;
        private ObrivikLabel amountCurrencyLabel;
        private ObrivikLabel cvvLabel;
        private ObrivikLabel cvvCaducityLabel;
        private ObrivikLabel timeCountdownLabel;
        private ProgressBar countdownProgressBar;
        private View loadingView;
        private View cvvLayout;
        private View expiredCvvLayout;
        private View countdownLayout;
        private ObrivikButton doneButton;
        /// <summary>
        /// Backing values for the two colour properties and the countdown share, kept because the
        /// views only hold the converted colour or the integer bar position.
        /// </summary>
        private string cardColorString;
        private string textColorString;
        private float progressCountdown;
        #endregion

        #region Properties

        /// <summary>
        /// Keeps the string for the getter and paints the card view's background with its converted
        /// colour.
        /// </summary>
        public string CardColorString
        {
            get => cardColorString;
            set
            {
                cardColorString = value;
                cardView.SetBackgroundColor(value.ToColor());
            }
        }

        /// <summary>
        /// The colour of every text on the card.
        /// </summary>
        public string TextColorString
        {
            get => textColorString;
            set
            {
                textColorString = value;
                var color = value.ToColor();
                // Only these eight card labels are recoloured; the CVV, its lifetime and the
                // countdown label keep their layout colours.
                foreach (var label in new[] { cardNumberLabel, lastUpdateLabel, lastUpdateValueLabel, amountSymbolLabel, amountIntegerLabel, amountIntegerSeparatorLabel, amountDecimalLabel, amountCurrencyLabel })
                {
                    label.SetTextColor(color);
                }
            }
        }

        public string CardNumber
        {
            get => cardNumberLabel.Text;
            set => cardNumberLabel.Text = value;
        }

        /// <summary>
        /// The view model sets the last-update label and date from a background task.
        /// </summary>
        public string LastUpdateLabel
        {
            get => lastUpdateLabel.Text;
            set => RunOnUiThread(() => lastUpdateLabel.Text = value);
        }

        public string LastUpdateDate
        {
            get => lastUpdateValueLabel.Text;
            set => RunOnUiThread(() => lastUpdateValueLabel.Text = value);
        }

        public string AmountSymbol
        {
            get => amountSymbolLabel.Text;
            set => amountSymbolLabel.Text = value;
        }

        public string AmountIntegers
        {
            get => amountIntegerLabel.Text;
            set => amountIntegerLabel.Text = value;
        }

        public string AmountIntegerSeparator
        {
            get => amountIntegerSeparatorLabel.Text;
            set => amountIntegerSeparatorLabel.Text = value;
        }

        public string AmountDecimals
        {
            get => amountDecimalLabel.Text;
            set => amountDecimalLabel.Text = value;
        }

        public string AmountCurrency
        {
            get => amountCurrencyLabel.Text;
            set => amountCurrencyLabel.Text = value;
        }

        public string DoneButtonText
        {
            get => doneButton.Text;
            set => doneButton.Text = value;
        }

        public string Cvv
        {
            get => cvvLabel.Text;
            set => cvvLabel.Text = value;
        }

        public string TimeCountdown
        {
            get => timeCountdownLabel.Text;
            set => timeCountdownLabel.Text = value;
        }

        /// <summary>
        /// A lifetime of zero seconds gives a non-numeric share, shown as an empty bar.
        /// </summary>
        public float ProgressCountdown
        {
            get => progressCountdown;
            set
            {
                progressCountdown = value;
                // Example: a share of 0.375 becomes (int)37.5 = 37 out of 100; the cast truncates,
                // so the bar reaches 100 only at exactly 1.
                countdownProgressBar.Progress = float.IsNaN(value) ? 0 : (int)(value * PROGRESS_MAX);
            }
        }

        public string CvvCaducity
        {
            get => cvvCaducityLabel.Text;
            set => cvvCaducityLabel.Text = value;
        }
        #endregion

        #region Methods

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Attached before any view is found, so nothing the view model does at this point may
            // touch the properties, whose fields are still null.
            ViewModel.View = this;
            // The base activity's overload, here with an empty title and a close icon.
            SetContentView(Resource.Layout.activity_cvv, string.Empty, Resource.Drawable.ic_close);

            cardView = FindViewById(Resource.Id.cardView);
            cardNumberLabel = FindViewById<ObrivikLabel>(Resource.Id.cardNumberLabel);
            lastUpdateLabel = FindViewById<ObrivikLabel>(Resource.Id.lastUpdateLabel);
            lastUpdateValueLabel = FindViewById<ObrivikLabel>(Resource.Id.lastUpdateValue);
            amountSymbolLabel = FindViewById<ObrivikLabel>(Resource.Id.amountSymbolLabel);
            amountIntegerLabel = FindViewById<ObrivikLabel>(Resource.Id.amountIntegerLabel);
            amountIntegerSeparatorLabel = FindViewById<ObrivikLabel>(Resource.Id.amountIntegerSeparatorLabel);
            amountDecimalLabel = FindViewById<ObrivikLabel>(Resource.Id.amountDecimalLabel);
            amountCurrencyLabel = FindViewById<ObrivikLabel>(Resource.Id.amountCurrencyLabel);

            loadingView = FindViewById(Resource.Id.loadingProgressBar);
            cvvLayout = FindViewById(Resource.Id.cvvLayout);
            expiredCvvLayout = FindViewById(Resource.Id.expiredCvvLayout);
            countdownLayout = FindViewById(Resource.Id.countdownLayout);
            cvvLabel = FindViewById<ObrivikLabel>(Resource.Id.cvvLabel);
            cvvCaducityLabel = FindViewById<ObrivikLabel>(Resource.Id.cvvCaducityLabel);
            timeCountdownLabel = FindViewById<ObrivikLabel>(Resource.Id.timeCountdownLabel);

            countdownProgressBar = FindViewById<ProgressBar>(Resource.Id.countdownProgressBar);
            // Determinate, with a maximum of PROGRESS_MAX, so ProgressCountdown's share maps to a
            // percentage of the bar.
            countdownProgressBar.Indeterminate = false;
            countdownProgressBar.Max = PROGRESS_MAX;

            // The label is not an ObrivikButton, so its tap is forwarded to the copy command by
            // hand; the buttons below take their commands directly.
            cvvLabel.Click += (s, e) => ViewModel.CopyCvvCommand.Execute(null);

            FindViewById<ObrivikButton>(Resource.Id.storesButton).OnClickCommand = ViewModel.ShowStoreCommand;

            // Kept in a field for DoneButtonText; the button runs the same DoneCommand whatever
            // text it shows.
            doneButton = FindViewById<ObrivikButton>(Resource.Id.doneButton);
            doneButton.OnClickCommand = ViewModel.DoneCommand;
        }

        /// <summary>
        /// After each of these methods exactly one of the loading, CVV and expired views is
        /// visible; the countdown is hidden only while loading.
        /// </summary>
        public void ShowLoadingSection()
        {
            loadingView.Visibility = ViewStates.Visible;
            cvvLayout.Visibility = ViewStates.Gone;
            expiredCvvLayout.Visibility = ViewStates.Gone;
            countdownLayout.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// A live CVV: the code and its running countdown.
        /// </summary>
        public void ShowCvvSection()
        {
            loadingView.Visibility = ViewStates.Gone;
            cvvLayout.Visibility = ViewStates.Visible;
            expiredCvvLayout.Visibility = ViewStates.Gone;
            countdownLayout.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// The expired CVV is no longer shown; the countdown stays at zero above the expiry message.
        /// </summary>
        public void ShowExpiredCvvSection()
        {
            loadingView.Visibility = ViewStates.Gone;
            cvvLayout.Visibility = ViewStates.Gone;
            expiredCvvLayout.Visibility = ViewStates.Visible;
            countdownLayout.Visibility = ViewStates.Visible;
        }
        #endregion
    }
}
