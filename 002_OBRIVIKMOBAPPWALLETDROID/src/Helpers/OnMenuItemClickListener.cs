namespace OBRIVIK.MOB.APP.WALLET.DROID.Helpers
{
    using Android.Views;
    using Android.Widget;

    using Java.Lang;

    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Represents a listener to check when a <see cref="PopupMenu"/> item is clicked.
    /// </summary>
    public class OnMenuItemClickListener : Java.Lang.Object, PopupMenu.IOnMenuItemClickListener
    {
        #region Fields

        private readonly IList<string> itemList;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OnMenuItemClickListener"/> class.
        /// </summary>
        /// <param name="itemList">The list of items to be listening.</param>
        public OnMenuItemClickListener(IList<string> itemList)
        {
            this.itemList = itemList;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets an action to execute when an item is clicked.
        /// </summary>
        public Action<int> OnItemClick { get; set; }
        #endregion

        #region Methods

        /// <inheritdoc/>
        public bool OnMenuItemClick(IMenuItem item)
        {
            // Items are matched by their displayed title text. With duplicate titles, the index of
            // the first one is reported.
            var itemName = this.itemList.FirstOrDefault(x => x == item.TitleFormatted.ToString());
            if (itemName != null)
            {
                this.OnItemClick?.Invoke(this.itemList.IndexOf(itemName));
            }

            // Returning false leaves the click unconsumed, so other handling of the item still
            // runs.
            return false;
        }
        #endregion
    }
}
