/*
 * Lets the user reorder RecyclerView rows by dragging them vertically: each step of a drag reports
 * the source and target positions to a caller-supplied action and then tells the adapter to
 * animate the move, while the dragged row stays dimmed until the gesture ends.
 */
namespace OBRIVIK.MOB.APP.WALLET.DROID.Helpers
{
    using AndroidX.RecyclerView.Widget;

    using System;

    using static AndroidX.RecyclerView.Widget.ItemTouchHelper;

    /// <summary>
    /// Represents a callback to check movements in the <see cref="RecyclerView"/>.
    /// </summary>
    public class ItemTouchHelperSimpleCallback : SimpleCallback
    {
        #region Fields

        private readonly Action<int, int> moveItemAction;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ItemTouchHelperSimpleCallback"/> class.
        /// </summary>
        /// <param name="moveItemAction">The action to execute when a movement is detected.</param>
        public ItemTouchHelperSimpleCallback(Action<int, int> moveItemAction)
         : base(ItemTouchHelper.Up | ItemTouchHelper.Down, 0)
        {
            // The base call allows up and down drags and passes 0 swipe directions, so swipes are
            // not enabled and OnSwiped has nothing to do.
            this.moveItemAction = moveItemAction;
        }
        #endregion

        #region Methods

        /// <inheritdoc/>
        public override bool OnMove(RecyclerView p0, RecyclerView.ViewHolder p1, RecyclerView.ViewHolder p2)
        {
            if (p0 is null || p1 is null || p2 is null)
            {
                return false;
            }

            var fromPosition = p1.BindingAdapterPosition;
            var toPosition = p2.BindingAdapterPosition;

            // The caller's data must move first, so that when the adapter rebinds after
            // NotifyItemMoved it reads the reordered list; dragging the row at position 3 up one
            // slot calls the action with (3, 2).
            this.moveItemAction(fromPosition, toPosition);
            p0.GetAdapter().NotifyItemMoved(fromPosition, toPosition);

            return true;
        }

        /// <inheritdoc/>
        public override void OnSwiped(RecyclerView.ViewHolder p0, int p1)
        {
        }

        /// <inheritdoc/>
        public override void OnSelectedChanged(RecyclerView.ViewHolder viewHolder, int actionState)
        {
            base.OnSelectedChanged(viewHolder, actionState);
            if (actionState == ItemTouchHelper.ActionStateDrag)
            {
                if (viewHolder?.ItemView != null)
                {
                    // Half opacity marks the row being dragged; ClearView sets it back to 1 when
                    // the drag and its settle animation finish.
                    viewHolder.ItemView.Alpha = 0.5f;
                }
            }
        }

        /// <inheritdoc/>
        public override void ClearView(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder)
        {
            base.ClearView(recyclerView, viewHolder);
            if (viewHolder?.ItemView != null)
            {
                viewHolder.ItemView.Alpha = 1;
            }
        }
        #endregion
    }
}
