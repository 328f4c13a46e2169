/*
 * Keeps references to the views of one inflated transaction row, including a state label, so a
 * list can reuse them without repeated lookups. It derives from Java.Lang.Object, which lets it be
 * attached to an Android view.
 */
using Android.Views;
using Android.Widget;

using Java.Lang;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Helpers
{
    public class TransactionItemViewHolder : Object
    {
        public View ItemView { get; private set; }
        public View BackgroundLayout { get; private set; }
        public TextView DescriptionLabel { get; private set; }
        public TextView DateTimeLabel { get; private set; }
        public TextView AmountLabel { get; private set; }
        public TextView StateLabel { get; private set; }
        public View SeparatorView { get; private set; }
        public TextView TitleLabel { get; private set; }
        public ImageView ImageView { get; private set; }

        public TransactionItemViewHolder(View contentView)
        {
            // With a null view nothing is assigned and all properties stay null. With a layout
            // missing one of these ids, only that property is null.
            if (contentView != null)
            {
                ItemView = contentView.FindViewById(Resource.Id.itemView);
                BackgroundLayout = contentView.FindViewById(Resource.Id.backgroundLayout);
                DescriptionLabel = contentView.FindViewById<TextView>(Resource.Id.descriptionLabel);
                DateTimeLabel = contentView.FindViewById<TextView>(Resource.Id.dateTimeLabel);
                AmountLabel = contentView.FindViewById<TextView>(Resource.Id.amountLabel);
                StateLabel = contentView.FindViewById<TextView>(Resource.Id.stateLabel);
                SeparatorView = contentView.FindViewById(Resource.Id.separatorView);
                TitleLabel = contentView.FindViewById<TextView>(Resource.Id.titleLabel);
                ImageView = contentView.FindViewById<ImageView>(Resource.Id.imageView);
            }
        }
    }
}
