/*
 * Keeps references to the views of one inflated transaction row so they are looked up only once.
 * The class derives from Java.Lang.Object, so it can be attached to an Android view, for example
 * as its tag. Compared with TransactionItemViewHolder, it has an operation-type image and no state
 * label.
 */
using Android.Views;
using Android.Widget;

using Java.Lang;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Helpers
{
    public class TransactionFleetItemViewHolder : Object
    {
        public View ItemView { get; private set; }
        public View BackgroundLayout { get; private set; }
        public TextView DescriptionLabel { get; private set; }
        public TextView DateTimeLabel { get; private set; }
        public TextView AmountLabel { get; private set; }
        public View SeparatorView { get; private set; }
        public TextView TitleLabel { get; private set; }
        public ImageView ImageView { get; private set; }
        public ImageView OperationImageView { get; private set; }

        public TransactionFleetItemViewHolder(View contentView)
        {
            // A null view returns immediately, leaving every property null. Callers must check
            // before using the holder.
            if (contentView == null)
            {
                return;
            }
            // FindViewById returns null for an id missing from the layout. A row layout lacking
            // any of these ids leaves only that property null.
            ItemView = contentView.FindViewById(Resource.Id.itemView);
            BackgroundLayout = contentView.FindViewById(Resource.Id.backgroundLayout);
            DescriptionLabel = contentView.FindViewById<TextView>(Resource.Id.descriptionLabel);
            DateTimeLabel = contentView.FindViewById<TextView>(Resource.Id.dateTimeLabel);
            AmountLabel = contentView.FindViewById<TextView>(Resource.Id.amountLabel);
            SeparatorView = contentView.FindViewById(Resource.Id.separatorView);
            TitleLabel = contentView.FindViewById<TextView>(Resource.Id.titleLabel);
            ImageView = contentView.FindViewById<ImageView>(Resource.Id.imageView);
            OperationImageView = contentView.FindViewById<ImageView>(Resource.Id.operationTypeImageView);
        }
    }
}
