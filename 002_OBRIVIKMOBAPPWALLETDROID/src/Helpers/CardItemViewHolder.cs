/*
 * Caches the views of a card row, each found once by resource id, so callers can fill the row
 * without searching its layout again. It covers the balance figures, the progress indicator, the
 * product and factory images, the card number, status and error labels, the top layout and the
 * status badge.
 */
using Android.Views;
using Android.Widget;
using OBRIVIK.MOB.APP.WALLET.DROID.Controls;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Helpers
{
    /// <summary>
    /// Deriving from Java.Lang.Object lets an instance be passed to Android APIs that take Java
    /// objects, such as View.SetTag.
    /// </summary>
    public class CardItemViewHolder : Java.Lang.Object
    {
        /// <summary>
        /// The balance is split across five labels (symbol, integer part, separator, decimal part
        /// and currency), each filled separately.
        /// </summary>
        public View BalanceLayout { get; set; }
        public ObrivikLabel AmountDecimalLabel { get; set; }
        public ObrivikLabel AmountIntegerSeparatorLabel { get; set; }
        public ObrivikLabel AmountIntegerLabel { get; set; }
        public ObrivikLabel AmountCurrencyLabel { get; set; }
        public ObrivikLabel AmountSymbolLabel { get; set; }
        public ObrivikLabel CardholderLabel { get; set; }
        public View ProgressLayout { get; set; }
        public ProgressBar ProgressView { get; set; }
        public ImageView ProductImageView { get; set; }
        public ImageView FactoryImageView { get; set; }
        public ObrivikLabel CardNumberLabel { get; set; }
        public ObrivikLabel StatusLabel { get; set; }
        public ObrivikLabel ErrorLabel { get; set; }
        public ObrivikLinearLayout TopLayout { get; set; }
        public View StatusInLayout { get; set; }
        public View StatusInView { get; set; }
        public ObrivikLabel StatusInLabel { get; set; }
        public View CardLayout { get; set; }

        /// <summary>
        /// A null view returns early and leaves every property null.
        /// </summary>
        public CardItemViewHolder(View convertView)
        {
            if (convertView == null) return;

            // Each lookup searches the inflated row by resource id. FindViewById returns null when
            // the id is absent, and the generic form casts the result to the requested type.
            CardLayout = convertView.FindViewById(Resource.Id.cardView);
            BalanceLayout = convertView.FindViewById(Resource.Id.balanceLayout);
            CardholderLabel = convertView.FindViewById<ObrivikLabel>(Resource.Id.cardholderLabel);
            AmountSymbolLabel = convertView.FindViewById<ObrivikLabel>(Resource.Id.amountSymbolLabel);
            AmountIntegerLabel = convertView.FindViewById<ObrivikLabel>(Resource.Id.amountIntegerLabel);
            AmountIntegerSeparatorLabel = convertView.FindViewById<ObrivikLabel>(Resource.Id.amountIntegerSeparatorLabel);
            AmountDecimalLabel = convertView.FindViewById<ObrivikLabel>(Resource.Id.amountDecimalLabel);
            AmountCurrencyLabel = convertView.FindViewById<ObrivikLabel>(Resource.Id.amountCurrencyLabel);
            ProgressLayout = convertView.FindViewById(Resource.Id.progressLy);
            ProgressView = convertView.FindViewById<ProgressBar>(Resource.Id.progressView);
            ProductImageView = convertView.FindViewById<ImageView>(Resource.Id.productImageView);
            FactoryImageView = convertView.FindViewById<ImageView>(Resource.Id.factoryImageView);
            CardNumberLabel = convertView.FindViewById<ObrivikLabel>(Resource.Id.cardNumberLabel);
            StatusLabel = convertView.FindViewById<ObrivikLabel>(Resource.Id.statusLabel);
            ErrorLabel = convertView.FindViewById<ObrivikLabel>(Resource.Id.erroLabel);
            TopLayout = convertView.FindViewById<ObrivikLinearLayout>(Resource.Id.topLayout);
            StatusInLayout = convertView.FindViewById(Resource.Id.statusInLayout);
            StatusInView = convertView.FindViewById(Resource.Id.statusInView);
            StatusInLabel = convertView.FindViewById<ObrivikLabel>(Resource.Id.statusInLabel);
        }
    }
}
