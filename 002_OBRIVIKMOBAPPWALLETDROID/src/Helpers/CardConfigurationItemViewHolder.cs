/*
 * Caches the title, image, item and sub-list views of a card configuration row, looked up once by
 * resource id so callers can reach them without searching the layout again.
 */
using System;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Android.Widget;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Helpers
{
    public class CardConfigurationItemViewHolder : Java.Lang.Object
    {
        public View ItemView { get; private set; }
        public TextView TitleLabel { get; private set; }
        public ImageView ImageView { get; private set; }
        public LinearLayout SubListItemView { get; private set; }

        public CardConfigurationItemViewHolder(View contentView)
        {
            // A null view returns early and leaves every property null.
            if (contentView == null) 
                return;

            ItemView = contentView.FindViewById(Resource.Id.itemView);
            TitleLabel = contentView.FindViewById<TextView>(Resource.Id.titleLabel);
            ImageView = contentView.FindViewById<ImageView>(Resource.Id.imageView);
            SubListItemView = contentView.FindViewById<LinearLayout>(Resource.Id.subListItemView);
        }
    }
}
