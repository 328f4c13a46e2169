namespace OBRIVIK.MOB.APP.WALLET.DROID.Helpers
{
    using Android.Views;
    using OBRIVIK.MOB.APP.WALLET.DROID.Controls;

    using Java.Lang;

    /// <summary>
    /// Represents a view holder for an establishment item.
    /// </summary>
    public class EstablishmentItemViewHolder : Object
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EstablishmentItemViewHolder"/> class.
        /// </summary>
        /// <param name="contentView">View to extract views from.</param>
        public EstablishmentItemViewHolder(View contentView)
        {
            // A null view leaves every view property null. Callers must check before use.
            if (contentView is null)
            {
                return;
            }

            // Views missing from the inflated layout come back null.
            this.MainLayout = contentView.FindViewById(Resource.Id.mainView);
            this.NameLabel = contentView.FindViewById<ObrivikLabel>(Resource.Id.nameLabel);
            this.CategoryLabel = contentView.FindViewById<ObrivikLabel>(Resource.Id.categoryLabel);
            this.AddressLabel = contentView.FindViewById<ObrivikLabel>(Resource.Id.addressLabel);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the establishment's identifier.
        /// </summary>
        public long Identifier { get; set; }

        /// <summary>
        /// Gets or sets the main layout.
        /// </summary>
        public View MainLayout { get; set; }

        /// <summary>
        /// Gets or sets the name label.
        /// </summary>
        public ObrivikLabel NameLabel { get; set; }

        /// <summary>
        /// Gets or sets the category label.
        /// </summary>
        public ObrivikLabel CategoryLabel { get; set; }

        /// <summary>
        /// Gets or sets the address label.
        /// </summary>
        public ObrivikLabel AddressLabel { get; set; }
        #endregion
    }
}
