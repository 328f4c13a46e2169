/*
 * Binds the card detail view model to the Android layout. OnCreate attaches this activity as the
 * view, finds the widgets and wires the buttons to view model commands. After that the view model
 * calls the ICardDetailView members to fill and switch the screen. The three sections below the
 * card are exclusive and switched by ShowSection. Inside the transactions section, a ViewFlipper
 * picks list, empty, error or loading by child index. GroupedListAdapter builds the rows through
 * two callbacks, CreateSectionView and CreateTransactionView, and both pick the fleet layout from
 * IsCardFleetVeltalix.
 */
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

using OBRIVIK.MOB.APP.WALLET.DROID.Controls;
using OBRIVIK.MOB.APP.WALLET.DROID.Helpers;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.ViewModels;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Activities
{
    /// <summary>
    /// One card: its balance and status, the lock switch, its options (CVV, digital card) and,
    /// below, its transactions grouped by month; locked, fraud-locked and canceled cards show their
    /// own section in place of the transactions.
    /// </summary>
    [Activity(Theme = "@style/Obrivik.Mob.App.Wallet.Base", ScreenOrientation = ScreenOrientation.Portrait)]
    public class CardDetailActivity : BaseActivity<CardDetailViewModel>, ICardDetailView
    {
        #region Constants

        /// <summary>
        /// Child indices of transactionsViewFlipper, in the order of activity_card_detail.
        /// </summary>
        const int VIEW_LIST = 0;
        const int VIEW_EMPTY_LIST = 1;
        const int VIEW_ERROR = 2;
        /// <summary>
        /// Only ShowTransactionListFirstTime selects this child, before any list has been shown.
        /// </summary>
        const int VIEW_LOADING = 3;

        #endregion

        #region Fields

        /// <summary>
        /// All view fields are found in OnCreate; the properties and methods below read them and so
        /// must not run before it.
        /// </summary>
        ObrivikLabel cardNumberLabel;
        ObrivikLabel amountSymbolLabel;
        ObrivikLabel amountIntegerLabel;
        ObrivikLabel amountIntegerSeparatorLabel;
        ObrivikLabel amountDecimalLabel;
        ObrivikLabel amountCurrencyLabel;
        TextView lastUpdateLabel;
        TextView lastUpdateValue;
        TextView userConnectionTextView;
        TextView lastConnectionTextView;
        ObrivikLabel lockedLabel;
        Controls.ToggleButton lockedToggleButton;
        LinearLayout optionsLayout;
        ViewFlipper viewFlipper;
        /// <summary>
        /// Keeps the groups last passed to Update; both the fresh and the cached list paths replace
        /// them.
        /// </summary>
        GroupedListAdapter transactionListAdapter;
        /// <summary>
        /// Backing value of TextColorString; the label colours themselves are applied once, in its
        /// setter.
        /// </summary>
        string textColorString;

        #endregion

        #region Properties

        public string CardNumber { get => cardNumberLabel.Text; set => cardNumberLabel.Text = value; }

        /// <summary>
        /// The view model fills the last-update labels from a background task, so these setters
        /// hop to the UI thread.
        /// </summary>
        public string LastUpdateLabel
        {
            get => lastUpdateLabel.Text;
            set => RunOnUiThread(() => lastUpdateLabel.Text = value);
        }

        public string LastUpdateDate
        {
            get => lastUpdateValue.Text;
            set => RunOnUiThread(() => lastUpdateValue.Text = value);
        }

        /// <summary>
        /// Drives the switch position; the switch's tap runs LockSwitchCommand and the view model
        /// sets this again once the card's status has changed.
        /// </summary>
        public bool IsLockedCard { get => lockedToggleButton.Checked; set => lockedToggleButton.Checked = value; }

        public string LockedText { get => lockedLabel.Text; set => lockedLabel.Text = value; }

        public string AmountSymbol { get => amountSymbolLabel.Text; set => amountSymbolLabel.Text = value; }

        public string AmountIntegers { get => amountIntegerLabel.Text; set => amountIntegerLabel.Text = value; }

        public string AmountIntegerSeparator { get => amountIntegerSeparatorLabel.Text; set => amountIntegerSeparatorLabel.Text = value; }

        public string AmountDecimals { get => amountDecimalLabel.Text; set => amountDecimalLabel.Text = value; }

        public string AmountCurrency { get => amountCurrencyLabel.Text; set => amountCurrencyLabel.Text = value; }

        /// <summary>
        /// The colour of the card number and of the balance drawn over the card.
        /// </summary>
        public string TextColorString
        {
            get => textColorString;
            set
            {
                textColorString = value;
                // Parsed once and applied to all six labels drawn over the card, so none of them
                // keeps an older colour.
                var color = value.ToColor();
                new TextView[] { cardNumberLabel, amountSymbolLabel, amountIntegerLabel, amountIntegerSeparatorLabel, amountDecimalLabel, amountCurrencyLabel }
                    .ToList()
                    .ForEach(x => x.SetTextColor(color));
            }
        }

        public bool ShowLastConnection
        {
            // The layout is looked up on every access rather than cached; Invisible, like Gone,
            // reads as false.
            get => FindViewById(Resource.Id.lastLoginLayout).Visibility == ViewStates.Visible;
            set => FindViewById(Resource.Id.lastLoginLayout).Visibility = value ? ViewStates.Visible : ViewStates.Gone;
        }

        public string UserConnection { get => userConnectionTextView.Text; set => userConnectionTextView.Text = value; }

        public string LastConnection { get => lastConnectionTextView.Text; set => lastConnectionTextView.Text = value; }

        #endregion

        #region Lifecycle

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The view is attached before the layout, since the buttons read the view model's
            // commands.
            ViewModel.View = this;
            SetContentView(Resource.Layout.activity_card_detail, StringsService.CardDetailTitle, Resource.Drawable.ic_back);
            InitializeRightButton(Resource.Drawable.ic_settings, ViewModel.GoToSettingsCommand);

            cardNumberLabel = FindViewById<ObrivikLabel>(Resource.Id.cardNumberLabel);
            amountSymbolLabel = FindViewById<ObrivikLabel>(Resource.Id.amountSymbolLabel);
            amountIntegerLabel = FindViewById<ObrivikLabel>(Resource.Id.amountIntegerLabel);
            amountIntegerSeparatorLabel = FindViewById<ObrivikLabel>(Resource.Id.amountIntegerSeparatorLabel);
            amountDecimalLabel = FindViewById<ObrivikLabel>(Resource.Id.amountDecimalLabel);
            amountCurrencyLabel = FindViewById<ObrivikLabel>(Resource.Id.amountCurrencyLabel);
            lastUpdateLabel = FindViewById<TextView>(Resource.Id.lastUpdateLabel);
            lastUpdateValue = FindViewById<TextView>(Resource.Id.lastUpdateValue);
            userConnectionTextView = FindViewById<TextView>(Resource.Id.userConnectionTextView);
            lastConnectionTextView = FindViewById<TextView>(Resource.Id.lastConnectionTextView);
            lockedLabel = FindViewById<ObrivikLabel>(Resource.Id.lockedLabel);
            optionsLayout = FindViewById<LinearLayout>(Resource.Id.optionsLayout);
            viewFlipper = FindViewById<ViewFlipper>(Resource.Id.transactionsViewFlipper);

            lockedToggleButton = FindViewById<Controls.ToggleButton>(Resource.Id.LockedToggleButton);
            lockedToggleButton.OnClickCommand = ViewModel.LockSwitchCommand;

            FindViewById<ObrivikButton>(Resource.Id.mapButton).OnClickCommand = ViewModel.GoToMapCommand;
            FindViewById<ObrivikButton>(Resource.Id.landingPageButton).OnClickCommand = ViewModel.LandingPageCommand;
            FindViewById<ObrivikButton>(Resource.Id.callButton).OnClickCommand = ViewModel.CallCommand;
            FindViewById<ObrivikButton>(Resource.Id.emailButton).OnClickCommand = ViewModel.EmailCommand;
            FindViewById<ObrivikButton>(Resource.Id.retryButton).OnClickCommand = ViewModel.RefreshTransactionsCommand;

            // Instead of a row layout, the adapter gets two factories, one for headers and one for
            // transactions; both inflate a new view on every call.
            transactionListAdapter = new GroupedListAdapter(CreateSectionView, CreateTransactionView);
            FindViewById<ListView>(Resource.Id.transactionListView).Adapter = transactionListAdapter;
            // Tints the loading spinner with the complementary colour, which the error header and
            // the option icons also use.
            FindViewById<ProgressBar>(Resource.Id.progressView).IndeterminateTintList = ColorsService.Complementary.ToColorStateList();
        }

        #endregion

        #region Card

        public void SetColorAndTransparency(string colorString, float transparency)
        {
            // Parsed first so only the alpha byte is replaced. Example: transparency 0.5 gives 255
            // × 0.5 = 127.5, truncated by the byte cast to 127. A transparency of 1 gives 255,
            // fully opaque.
            var color = colorString.ToColor();
            // The transparency is a fraction from 0 to 1 scaled to an alpha byte.
            color.A = (byte)(255f * transparency);
            FindViewById(Resource.Id.cardView).SetRoundDrawable(color, 10, this);
        }

        public void ShowPlasticlessIcon(string colorString, float transparency)
        {
            var imageView = FindViewById<ImageView>(Resource.Id.plasticlessImageView);
            imageView.SetImageDrawable("ic_plastic_less".GetDrawable(colorString.ToColor()));
            imageView.Visibility = ViewStates.Visible;
        }

        public void SetIsFintech(bool isFintech)
        {
            // Gone rather than Invisible, so the mark takes no space on cards that are not
            // fintech.
            FindViewById(Resource.Id.masterCardImageView).Visibility = isFintech ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// Fleet cards show their payment methods: the first and last joined by a plus sign, or
        /// only one.
        /// </summary>
        public void ShowNectarStyle(List<string> cardImages)
        {
            FindViewById(Resource.Id.cardPaymentMethodsLayout).Visibility = ViewStates.Visible;
            var first = FindViewById<ImageView>(Resource.Id.cardPaymedMethodOneImageView);
            var plus = FindViewById(Resource.Id.linearImgPlus);
            var last = FindViewById<ImageView>(Resource.Id.cardPaymedMethodTwoImageView);

            // Example: with one image, first and plus are Gone and last shows it, since
            // FirstOrDefault and LastOrDefault both return it. With three images the middle one is
            // never shown. An empty list passes null to both image views.
            var hasTwo = cardImages.Count > 1;
            first.Visibility = hasTwo ? ViewStates.Visible : ViewStates.Gone;
            plus.Visibility = hasTwo ? ViewStates.Visible : ViewStates.Gone;
            first.SetImageDrawable(cardImages.FirstOrDefault()?.GetDrawable());
            last.SetImageDrawable(cardImages.LastOrDefault()?.GetDrawable());
        }

        public void ShowBalance(bool show)
        {
            // The balance and its last-update row always show or hide together.
            FindViewById(Resource.Id.balanceLayout).Visibility = show ? ViewStates.Visible : ViewStates.Gone;
            FindViewById(Resource.Id.updateLabelLayout).Visibility = show ? ViewStates.Visible : ViewStates.Gone;
        }

        public void SetCardStatus(string statusColorString, string statusText)
        {
            // The status badge uses 5 for its corners, against 10 for the card.
            FindViewById(Resource.Id.statusView).SetRoundDrawable(statusColorString.ToColor(), 5, this);
            FindViewById<ObrivikLabel>(Resource.Id.statusLabel).Text = statusText;
        }

        public void ShowLockSwitch(bool show)
        {
            FindViewById(Resource.Id.switchLayout).Visibility = show ? ViewStates.Visible : ViewStates.Gone;
        }

        public void ShowMapButton()
        {
            // Show only; nothing in this class hides the map or landing page buttons again.
            FindViewById(Resource.Id.mapButton).Visibility = ViewStates.Visible;
        }

        public void ShowLandingPageButton()
        {
            FindViewById(Resource.Id.landingPageButton).Visibility = ViewStates.Visible;
        }

        #endregion

        #region Options

        /// <summary>
        /// Adds a row with the option's text and icon; a tap runs the option's command.
        /// </summary>
        public void ShowCardOption(ItemList option)
        {
            // Each call appends one row; calling it twice for the same option shows the option
            // twice until HideCardOptions clears the layout.
            var row = new LinearLayout(this);
            // Full width and 49 dp tall.
            row.SetLayoutParams(Extensions.MATCH_PARENT, 49.DpsToPixels(this));
            row.SetGravity(GravityFlags.CenterVertical);
            row.Background = ColorsService.White.ToColorDrawable();

            var titleView = new TextView(this);
            titleView.SetLinearLayoutParameters(0, Extensions.WRAP_CONTENT, 1);
            titleView.Text = option.Text;
            titleView.SetTextColor(ColorsService.Black.ToColor());
            titleView.SetFont(Resource.Font.montserrat_regular, 16);

            var imageView = new ImageView(this);
            imageView.SetLinearLayoutParameters(24.DpsToPixels(this));
            imageView.SetImageDrawable(option.ImageName.GetDrawable(ColorsService.Complementary.ToColor()));

            // Row order is a 20-unit gap, the icon, another gap, then the title, which takes the
            // rest of the width through zero width and weight 1.
            row.AddSeparator(20, this);
            row.AddView(imageView);
            row.AddSeparator(20, this);
            row.AddView(titleView);
            // A null Command makes the tap do nothing.
            row.Click += (s, e) => option.Command?.Execute(null);

            optionsLayout.AddView(row);
            // Adding an option also reveals the options area, which undoes an earlier
            // HideCvvSection.
            optionsLayout.Visibility = ViewStates.Visible;
        }

        public void HideCardOptions()
        {
            // Removes the rows but leaves the layout's visibility as it was.
            optionsLayout.RemoveAllViews();
        }

        public void ShowCvvSection()
        {
            // ShowCvvSection and HideCvvSection toggle the whole options layout, so hiding it
            // hides every option row, not only a CVV entry.
            optionsLayout.Visibility = ViewStates.Visible;
        }

        public void HideCvvSection()
        {
            optionsLayout.Visibility = ViewStates.Gone;
        }

        #endregion

        #region Status views

        /// <summary>
        /// Replaces the transactions with the cancellation folio, when there is one; a locked card
        /// comes here too and shows nothing in their place.
        /// </summary>
        public void ShowCanceledCardView(string cancellationFolio)
        {
            ShowSection(Resource.Id.canceledLayout);
            FindViewById<ObrivikLabel>(Resource.Id.cancellationFolioLabel).Text = cancellationFolio;
            // ShowSection has just made this layout visible; with an empty folio it is hidden
            // again, so all three sections end up hidden.
            FindViewById(Resource.Id.canceledLayout).Visibility = string.IsNullOrEmpty(cancellationFolio) ? ViewStates.Gone : ViewStates.Visible;
        }

        /// <summary>
        /// Fraud prevention: the lock explanation with the call and e-mail buttons.
        /// </summary>
        public void ShowLockedView(string title, string message)
        {
            ShowLockedSection(title, message, true);
        }

        public void ShowLockedByAdministratorView(string title, string message)
        {
            // Same section as ShowLockedView, but without the contact area.
            ShowLockedSection(title, message, false);
        }

        void ShowLockedSection(string title, string message, bool canContact)
        {
            ShowSection(Resource.Id.lockedLayout);
            FindViewById<ObrivikLabel>(Resource.Id.lockedTitleLabel).Text = title;
            FindViewById<ObrivikLabel>(Resource.Id.lockedMessageLabel).Text = message;
            // Only ShowLockedView passes true.
            FindViewById(Resource.Id.contactLayout).Visibility = canContact ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// Shows one of the sections that take the place below the card (transactions, canceled,
        /// locked) and hides the others.
        /// </summary>
        void ShowSection(int sectionId)
        {
            // An id outside these three hides all of them; each call does three lookups by id.
            new[] { Resource.Id.transactionsLayout, Resource.Id.canceledLayout, Resource.Id.lockedLayout }
                .ToList()
                .ForEach(x => FindViewById(x).Visibility = x == sectionId ? ViewStates.Visible : ViewStates.Gone);
        }

        #endregion

        #region Transactions

        public void ShowTransactionListFirstTime()
        {
            ShowSection(Resource.Id.transactionsLayout);
            // Clears any last-update text and error header left from an earlier load.
            ShowTransactionsHeader(string.Empty, null);
            // The adapter keeps whatever rows it held; only the visible child changes.
            viewFlipper.Show(VIEW_LOADING);
        }

        /// <summary>
        /// The cached list is shown while the fresh one loads.
        /// </summary>
        public void ShowTransactionListFromCache(string lastUpdateString, IList<TransactionGroup> groupedTransactions)
        {
            // Same header and flipper logic as a fresh list.
            ShowTransactionList(lastUpdateString, groupedTransactions);
        }

        public void ShowTransactionList(string lastUpdateString, IList<TransactionGroup> groupedTransactions)
        {
            ShowSection(Resource.Id.transactionsLayout);
            ShowTransactionsHeader(lastUpdateString, null);
            transactionListAdapter.Update(groupedTransactions);
            // No groups gives VIEW_EMPTY_LIST (1); any group gives VIEW_LIST (0).
            viewFlipper.Show(groupedTransactions.Any() ? VIEW_LIST : VIEW_EMPTY_LIST);
        }

        public void ShowTransactionListError(string errorMessage, string imageName)
        {
            ShowSection(Resource.Id.transactionsLayout);
            ShowTransactionsHeader(string.Empty, null);
            // The image is resolved by its name.
            FindViewById<ImageView>(Resource.Id.errorImageView).SetImageDrawable(imageName.GetDrawable());
            FindViewById<ObrivikLabel>(Resource.Id.errorMessageLabel).Text = errorMessage;
            viewFlipper.Show(VIEW_ERROR);
        }

        /// <summary>
        /// The cached list stays, with the error above it.
        /// </summary>
        public void ShowTransactionListFromCacheWithError(string lastUpdateString, IList<TransactionGroup> groupedTransactions, string errorMessage, string imageName)
        {
            ShowSection(Resource.Id.transactionsLayout);
            // Unlike ShowTransactionListError, the message goes in the header strip and the list
            // stays on screen.
            ShowTransactionsHeader(lastUpdateString, errorMessage);
            transactionListAdapter.Update(groupedTransactions);
            viewFlipper.Show(groupedTransactions.Any() ? VIEW_LIST : VIEW_EMPTY_LIST);
        }

        /// <summary>
        /// An empty text hides its label.
        /// </summary>
        void ShowTransactionsHeader(string lastUpdateString, string errorMessage)
        {
            var updateLabel = FindViewById<TextView>(Resource.Id.transactionsUpdateLabel);
            updateLabel.Text = lastUpdateString;
            // Null or empty hides the label; the first-time and error paths pass an empty string.
            updateLabel.Visibility = string.IsNullOrEmpty(lastUpdateString) ? ViewStates.Gone : ViewStates.Visible;

            // The text is set even when the strip is about to be hidden.
            FindViewById<TextView>(Resource.Id.errorHeaderTextView).Text = errorMessage;
            var errorHeaderLayout = FindViewById(Resource.Id.errorHeaderLayout);
            // The background is set again on every call, to the complementary colour.
            errorHeaderLayout.Background = ColorsService.Complementary.ToColorDrawable();
            errorHeaderLayout.Visibility = string.IsNullOrEmpty(errorMessage) ? ViewStates.Gone : ViewStates.Visible;
        }

        /// <summary>
        /// A month header: the row layout with only its title shown.
        /// </summary>
        View CreateSectionView(int position, string header, View contentView)
        {
            var view = LayoutInflater.From(this).Inflate(ViewModel.IsCardFleetVeltalix ? Resource.Layout.item_transaction_fleet : Resource.Layout.item_transaction, null);
            var titleLabel = view.FindViewById<TextView>(Resource.Id.titleLabel);
            titleLabel.Text = header;
            titleLabel.SetFont(Resource.Font.montserrat_bold, 14);
            titleLabel.SetTextColor(ColorsService.Primary.ToColor());
            // Hiding the background and the separator leaves only the title visible in the reused
            // row layout.
            view.FindViewById(Resource.Id.backgroundLayout).Visibility = ViewStates.Gone;
            view.FindViewById(Resource.Id.separatorView).Visibility = ViewStates.Gone;

            return view;
        }

        /// <summary>
        /// A transaction row; fleet cards use their own row, with the image of the payment method
        /// that made the operation.
        /// </summary>
        View CreateTransactionView(int position, TransactionDto transaction, View contentView)
        {
            // Read for every row, so the row type follows the view model's current flag.
            if (ViewModel.IsCardFleetVeltalix)
            {
                var fleetView = LayoutInflater.From(this).Inflate(Resource.Layout.item_transaction_fleet, null);
                var fleetHolder = new TransactionFleetItemViewHolder(fleetView);
                BindTransaction(transaction, fleetHolder.TitleLabel, fleetHolder.BackgroundLayout, fleetHolder.DescriptionLabel, fleetHolder.DateTimeLabel, fleetHolder.AmountLabel, fleetHolder.SeparatorView);
                // Overrides the background BindTransaction has just set, so this line must stay
                // after that call.
                fleetHolder.BackgroundLayout.Background = transaction.GetFleetBgColor().ToColorDrawable();
                fleetHolder.OperationImageView.SetImageDrawable(transaction.GetOperationImageFleet().GetDrawable());
                // Invisible rather than Gone keeps the image's space in rows without an image.
                fleetHolder.OperationImageView.Visibility = transaction.ShowFleetTransactionImage() ? ViewStates.Visible : ViewStates.Invisible;

                return fleetView;
            }

            var view = LayoutInflater.From(this).Inflate(Resource.Layout.item_transaction, null);
            var holder = new TransactionItemViewHolder(view);
            BindTransaction(transaction, holder.TitleLabel, holder.BackgroundLayout, holder.DescriptionLabel, holder.DateTimeLabel, holder.AmountLabel, holder.SeparatorView);

            return view;
        }

        void BindTransaction(TransactionDto transaction, TextView titleLabel, View backgroundLayout, TextView descriptionLabel, TextView dateTimeLabel, TextView amountLabel, View separatorView)
        {
            // Only headers use the title slot, so transaction rows hide it.
            titleLabel.Visibility = ViewStates.Gone;
            backgroundLayout.Background = transaction.GetBgColor().ToColorDrawable();

            descriptionLabel.Text = transaction.Description;
            descriptionLabel.SetFont(Resource.Font.montserrat_medium, 14);
            descriptionLabel.SetTextColor(transaction.GetTextColor().ToColor());

            dateTimeLabel.Text = transaction.Date.GetDateTime12Hrs();
            dateTimeLabel.SetFont(Resource.Font.montserrat_light, 12);
            dateTimeLabel.SetTextColor(ColorsService.Base.ToColor());

            amountLabel.Text = transaction.GetAmountString();
            amountLabel.SetFont(Resource.Font.montserrat_medium, 14);
            amountLabel.SetTextColor(transaction.GetAmountTextColor().ToColor());

            // Separators use the lighter base colour on every row.
            separatorView.Background = ColorsService.BaseLighten40.ToColorDrawable();
        }

        #endregion
    }
}
