/*
 * Caches the subviews of one card row, looked up once by resource ID, so binding code can set
 * balance, status, error, lock toggle and image views without repeating FindViewById. Every
 * property is public and settable. A property stays null when the inflated layout has no view with
 * its ID, so binding code must allow for missing views.
 */
using Android.Views;
using Android.Widget;
using OBRIVIK.MOB.APP.WALLET.DROID.Controls;
using AndroidX.RecyclerView.Widget;
using ToggleButton = OBRIVIK.MOB.APP.WALLET.DROID.Controls.ToggleButton;

namespace OBRIVIK.MOB.APP.WALLET.DROID.ViewHolders
{
    public class CardViewHolder : RecyclerView.ViewHolder
	{
		/// <summary>
		/// The row's root view, the same view passed to the base ViewHolder.
		/// </summary>
		public View ContentView { get; set; }
		//Card
		public View CardLayout { get; set; }

		/// <summary>
		/// Balance parts are separate labels, with symbol, integer part, separator, decimals and
		/// currency each in its own view.
		/// </summary>
		public View BalanceLayout { get; set; }
		public ObrivikLabel CardholderLabel { get; set; }
		public ObrivikLabel AmountSymbolLabel { get; set; }
		public ObrivikLabel AmountIntegerLabel { get; set; }
		public ObrivikLabel AmountIntegerSeparatorLabel { get; set; }
		public ObrivikLabel AmountDecimalLabel { get; set; }
		public ObrivikLabel AmountCurrencyLabel { get; set; }
		/// <summary>
		/// Progress container and the spinner inside it, kept apart so either can be toggled.
		/// </summary>
		public View ProgressLayout { get; set; }
		public ProgressBar ProgressView { get; set; }
		public ImageView ProductImageView { get; set; }
		public ImageView FactoryImageView { get; set; }
		public ObrivikLabel CardNumberLabel { get; set; }
		public ObrivikLabel StatusLabel { get; set; }
		public ObrivikLabel ErrorLabel { get; set; }
		/// <summary>
		/// Top area and the status-in group with its own layout, indicator view and label.
		/// </summary>
		public View TopLayout { get; set; }
		public View StatusInLayout { get; set; }
		public View StatusInView { get; set; }
		public ObrivikLabel StatusInLabel { get; set; }

		// Burder View
		public View burgerView { get; set; }

		// ErrorLayout
		public View ErrorLayout { get; set; }
		/// <summary>
		/// Error area controls: switch container, button, button image and button text.
		/// </summary>
		public View SwitchLayout { get; set; }
		public View ErrorButton { get; set; }
		public ImageView ErrorImageButton { get; set; }
		public TextView ErrorButtonText { get; set; }

		//Updae Card Status
		public View UpdateLabelLayout { get; set; }
		/// <summary>
		/// Last-update caption and value sit beside the lock toggle in the update section.
		/// </summary>
		public TextView LastUpdateLabel { get; set; }
		public TextView LastUpdateValue { get; set; }
		/// <summary>
		/// Typed as the app's own ToggleButton through the using alias rather than
		/// Android.Widget.ToggleButton, so the layout must declare that custom view for the typed
		/// lookup to match.
		/// </summary>
		public ToggleButton LockedToggleButton { get; set; }

		//imges
		public View ImgPlusInLayout { get; set; }
		/// <summary>
		/// Two payment-method images are looked up in the update section of the constructor, though
		/// they are declared here.
		/// </summary>
		public ImageView CardPaymedMethodOneImage { get; set; }
		public ImageView CardPaymedMethodTwoImage { get; set; }
		public View CardPaymentMethodsLayout { get; set; }
		public ImageView CardInfoIconImageView { get; set; }
		public ImageView MasterCardIconImageView { get; set; }

		/// <summary>
		/// Image for the plasticless card indicator.
		/// </summary>
		public ImageView PlasticLessImageView { get; set; }

		// Constructor for real cell
		public CardViewHolder(View itemView) : base(itemView)
		{
			if (itemView == null)
			{
				return;
			}
			// Kept as ContentView so the whole row stays reachable next to its cached parts.
			this.ContentView = itemView;
			//Cards
			this.CardLayout = itemView.FindViewById(Resource.Id.cardView);

			// Generic FindViewById<T> returns the view typed as the requested control; non-generic
			// calls return a plain View.
			this.BalanceLayout = itemView.FindViewById(Resource.Id.balanceLayout);
			this.CardholderLabel = itemView.FindViewById<ObrivikLabel>(Resource.Id.cardholderLabel);
			this.AmountSymbolLabel = itemView.FindViewById<ObrivikLabel>(Resource.Id.amountSymbolLabel);
			this.AmountIntegerLabel = itemView.FindViewById<ObrivikLabel>(Resource.Id.amountIntegerLabel);
			this.AmountIntegerSeparatorLabel = itemView.FindViewById<ObrivikLabel>(Resource.Id.amountIntegerSeparatorLabel);
			this.AmountDecimalLabel = itemView.FindViewById<ObrivikLabel>(Resource.Id.amountDecimalLabel);
			this.AmountCurrencyLabel = itemView.FindViewById<ObrivikLabel>(Resource.Id.amountCurrencyLabel);
			this.ProgressLayout = itemView.FindViewById(Resource.Id.progressLy);
			this.ProgressView = itemView.FindViewById<ProgressBar>(Resource.Id.progressView);
			this.ProductImageView = itemView.FindViewById<ImageView>(Resource.Id.productImageView);
			this.FactoryImageView = itemView.FindViewById<ImageView>(Resource.Id.factoryImageView);
			this.CardNumberLabel = itemView.FindViewById<ObrivikLabel>(Resource.Id.cardNumberLabel);
			this.StatusLabel = itemView.FindViewById<ObrivikLabel>(Resource.Id.statusLabel);
			this.ErrorLabel = itemView.FindViewById<ObrivikLabel>(Resource.Id.erroLabel);
			this.TopLayout = itemView.FindViewById(Resource.Id.topLayout);
			this.StatusInLayout = itemView.FindViewById(Resource.Id.statusInLayout);
			this.StatusInView = itemView.FindViewById(Resource.Id.statusInView);
			this.StatusInLabel = itemView.FindViewById<ObrivikLabel>(Resource.Id.statusInLabel);

			//Burget View
			this.burgerView = itemView.FindViewById(Resource.Id.burgerView);

			//ErrorLayout
			this.ErrorLayout = itemView.FindViewById(Resource.Id.errorLayout);
			this.SwitchLayout = itemView.FindViewById(Resource.Id.switchLayout);
			this.ErrorButton = itemView.FindViewById(Resource.Id.errorButton);
			this.ErrorImageButton = itemView.FindViewById<ImageView>(Resource.Id.errorImageButton);
			this.ErrorButtonText = itemView.FindViewById<TextView>(Resource.Id.errorButtonText);

			//UpdateCardStatus
			this.UpdateLabelLayout = itemView.FindViewById(Resource.Id.updateLabelLayout);
			this.LastUpdateLabel = itemView.FindViewById<TextView>(Resource.Id.lastUpdateLabel);
			this.LastUpdateValue = itemView.FindViewById<TextView>(Resource.Id.lastUpdateValue);
			// The lock toggle is found by the capitalized ID LockedToggleButton, unlike the
			// lower-case IDs around it.
			this.LockedToggleButton = itemView.FindViewById<ToggleButton>(Resource.Id.LockedToggleButton);
			this.CardPaymedMethodOneImage = itemView.FindViewById<ImageView>(Resource.Id.cardPaymedMethodOneImageView);
			this.CardPaymedMethodTwoImage = itemView.FindViewById<ImageView>(Resource.Id.cardPaymedMethodTwoImageView);

			//Images
			this.ImgPlusInLayout = itemView.FindViewById(Resource.Id.linearImgPlus);
			this.CardPaymentMethodsLayout = itemView.FindViewById(Resource.Id.cardPaymentMethodsLayout);
			this.CardInfoIconImageView = itemView.FindViewById<ImageView>(Resource.Id.CardInfoIconImageView);
			this.MasterCardIconImageView = itemView.FindViewById<ImageView>(Resource.Id.masterCardImageView);
			this.PlasticLessImageView = itemView.FindViewById<ImageView>(Resource.Id.plasticlessImageView);
		}
	}
}
