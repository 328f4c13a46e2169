namespace OBRIVIK.MOB.APP.WALLET.DROID.Helpers
{
    using Android.Views;
    using Android.Widget;

    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Represents an adapter to show lists (basic implementation without View pooling).
    /// </summary>
    /// <typeparam name="T">Type of item to show in the list.</typeparam>
    public class ListAdapter<T> : BaseAdapter<T>
    {
        #region Fields

        private readonly Func<int, T, View, View> createView;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ListAdapter{T}"/> class.
        /// </summary>
        /// <param name="createView">The action to generate a view for a row.</param>
        public ListAdapter(Func<int, T, View, View> createView)
        {
            this.ItemList = new List<T>();
            this.createView = createView;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the list of items to show.
        /// </summary>
        public List<T> ItemList { get; private set; }

        /// <summary>
        /// Gets the item in the given position.
        /// </summary>
        /// <param name="position">The position to get.</param>
        public override T this[int position] => this.ItemList is null ? default : this.ItemList[position];

        /// <summary>
        /// Gets the item count.
        /// </summary>
        public override int Count => this.ItemList?.Count ?? 0;
        #endregion

        #region Methods

        /// <inheritdoc/>
        public override long GetItemId(int position) => position;

        /// <inheritdoc/>
        public override View GetView(int position, View convertView, ViewGroup parent)
            => this.createView?.Invoke(position, this.ItemList[position], convertView);

        /// <summary>
        /// Updates the source.
        /// </summary>
        /// <param name="itemList">The new item list to use.</param>
        public void Update(IEnumerable<T> itemList)
        {
            this.ItemList.Clear();
            if (itemList != null)
            {
                // A null argument leaves the list empty instead of throwing.
                this.ItemList.AddRange(itemList);
            }

            // Consumers are notified after both the clear and the refill, so they only see the
            // final state.
            this.NotifyDataSetChanged();
        }
        #endregion
    }
}
