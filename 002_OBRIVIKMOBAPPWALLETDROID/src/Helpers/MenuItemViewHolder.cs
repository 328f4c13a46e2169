namespace OBRIVIK.MOB.APP.WALLET.DROID.Helpers
{
    using Android.Views;
    using Android.Widget;

    using Java.Lang;

    /// <summary>
    /// Represents the view holder for a menu item.
    /// </summary>
    public class MenuItemViewHolder : Object
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MenuItemViewHolder"/> class.
        /// </summary>
        /// <param name="contentView">The view to get items from.</param>
        public MenuItemViewHolder(View contentView)
        {
            // A null view leaves every view property null.
            if (contentView is null)
            {
                return;
            }

            // Views missing from the inflated layout come back null.
            this.ItemView = contentView.FindViewById(Resource.Id.itemView);
            this.TitleLabel = contentView.FindViewById<TextView>(Resource.Id.titleLabel);
            this.ImageView = contentView.FindViewById<ImageView>(Resource.Id.imageView);
            this.SeparatorView = contentView.FindViewById(Resource.Id.separatorView);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the item view.
        /// </summary>
        public View ItemView { get; private set; }

        /// <summary>
        /// Gets the label to show the title.
        /// </summary>
        public TextView TitleLabel { get; private set; }

        /// <summary>
        /// Gets the image to show the icon.
        /// </summary>
        public ImageView ImageView { get; private set; }

        /// <summary>
        /// Gets the item separator.
        /// </summary>
        public View SeparatorView { get; private set; }
        #endregion
    }
}
