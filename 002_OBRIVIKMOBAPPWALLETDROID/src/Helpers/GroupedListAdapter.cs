namespace OBRIVIK.MOB.APP.WALLET.DROID.Helpers
{
    using Android.Views;
    using Android.Widget;

    using OBRIVIK.MOB.APP.WALLET.Models;

    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Represents an adapter to show grouped lists with their respective headers
    /// (basic implementation without View pooling).
    /// </summary>
    public class GroupedListAdapter : BaseAdapter<TransactionDto>
    {
        #region Fields

        private readonly IList<TransactionGroup> source = new List<TransactionGroup>();

        private readonly Func<int, TransactionDto, View, View> createView;

        private readonly Func<int, string, View, View> createSection;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupedListAdapter"/> class.
        /// </summary>
        /// <param name="createSection">The action to generate a view for a section.</param>
        /// <param name="createView">The action to generate a view for a content row.</param>
        public GroupedListAdapter(Func<int, string, View, View> createSection, Func<int, TransactionDto, View, View> createView)
        {
            this.createSection = createSection;
            this.createView = createView;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the item in the given position.
        /// </summary>
        /// <param name="position">The position to get.</param>
        public override TransactionDto this[int position] => this.GetItemFromSource(position);

        /// <summary>
        /// Gets the item count.
        /// </summary>
        public override int Count => this.CalculateCount();
        #endregion

        #region Methods

        /// <inheritdoc/>
        public override long GetItemId(int position) => position;

        /// <inheritdoc/>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var item = this[position];
            if (item != null)
            {
                return this.createView?.Invoke(position, item, convertView);
            }

            // Reaching here means the position is a header slot. The walk below counts one slot
            // per group header and one per transaction, matching the flat layout built by
            // GetItemFromSource.
            var count = 0;
            var section = string.Empty;

            this.source.ToList().ForEach(x =>
            {
                // A header sits at the first slot of its group, so for groups of 2 and 1
                // transactions the headers fall at positions 0 and 3.
                if (position == count)
                {
                    section = x.Header;
                }

                count++;

                x.Transactions.ToList().ForEach(y =>
                {
                    // Transaction slots also pick up their group's header, so section ends up as
                    // the header of whichever group contains the position.
                    if (position == count)
                    {
                        section = x.Header;
                    }

                    count++;
                });
            });

            return this.createSection?.Invoke(position, section, convertView);
        }

        private TransactionDto GetItemFromSource(int position)
        {
            var allItems = new List<TransactionDto>();
            this.source.ToList().ForEach(x =>
            {
                // The default entry stands for the group header, so GetView treats a null item as
                // a section row. Groups of 2 and 1 give [null, a, b, null, c].
                allItems.Add(default);
                x.Transactions.ToList().ForEach(y => allItems.Add(y));
            });

            // The whole flat list is rebuilt on every call, and a position at or beyond Count
            // throws.
            return allItems[position];
        }

        private int CalculateCount()
        {
            // Each group adds one header row on top of its transactions, so groups of 2 and 1 give
            // a count of 5.
            var count = this.source.Count;
            this.source.ToList().ForEach(x => x.Transactions.ToList().ForEach(y => count++));

            return count;
        }

        /// <summary>
        /// Updates the source data.
        /// </summary>
        /// <param name="source">The new data to use.</param>
        public void Update(IEnumerable<TransactionGroup> source)
        {
            // Items are copied into the adapter's own list, so later changes to the caller's
            // collection are not seen until Update runs again. A null source throws here after the
            // old data has already been cleared.
            this.source.Clear();
            source.ToList().ForEach(x => this.source.Add(x));

            this.NotifyDataSetChanged();
        }
    }
    #endregion
}
