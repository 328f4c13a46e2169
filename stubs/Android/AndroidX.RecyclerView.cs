// Stand-in for AndroidX.RecyclerView (Xamarin.AndroidX.RecyclerView): a list that creates and binds a view
// holder for EVERY item when it has both an adapter and a layout manager and whenever the adapter is notified,
// so all items are its children in the view tree, in order. Holders are reused across rebinds (by view type)
// as RecyclerView recycles them; a moved item keeps its holder. A drag by the user (Drag) goes through the attached
// ItemTouchHelper's callback; swipes are not made.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;

namespace AndroidX.RecyclerView.Widget
{
    public class RecyclerView : ViewGroup
    {
        public const int NoPosition = -1;

        readonly List<ViewHolder> attached = new List<ViewHolder>();
        readonly RecycledViewPool pool = new RecycledViewPool();
        Adapter adapter;
        LayoutManager layoutManager;

        public RecyclerView(Context context) : base(context)
        {
        }

        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public RecyclerView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        public int ItemViewCacheSize { get; private set; } = 2;

        public Adapter GetAdapter() => adapter;

        public void SetAdapter(Adapter newAdapter)
        {
            adapter?.Detach(this);
            Recycle();
            adapter = newAdapter;
            adapter?.Attach(this);
            Rebind();
        }

        public LayoutManager GetLayoutManager() => layoutManager;

        /// <summary>Items are laid out (created and bound) only once there is a layout manager.</summary>
        public void SetLayoutManager(LayoutManager layout)
        {
            layoutManager = layout;
            Rebind();
        }

        public RecycledViewPool GetRecycledViewPool() => pool;

        internal ItemTouchHelper TouchHelper { get; set; }

        /// <summary>
        /// Host: the user drags the item at a position to another through the attached ItemTouchHelper: the item is
        /// picked up, moved over each row on the way (OnMove, one row at a time, as the finger passes them; past the
        /// ends it stops at the first or last row) and dropped.
        /// </summary>
        public void Drag(int fromPosition, int toPosition)
        {
            var callback = TouchHelper?.ItemTouchCallback ?? throw new InvalidOperationException("The list's items cannot be dragged");
            var dragged = attached[fromPosition];
            toPosition = Math.Clamp(toPosition, 0, attached.Count - 1);
            int step = Math.Sign(toPosition - fromPosition);
            callback.OnSelectedChanged(dragged, ItemTouchHelper.ActionStateDrag);
            for (int position = fromPosition; position != toPosition && callback.OnMove(this, attached[position], attached[position + step]); position += step)
            {
            }
            callback.OnSelectedChanged(null, ItemTouchHelper.ActionStateIdle);
            callback.ClearView(this, dragged);
        }

        /// <summary>The holder moves with its item.</summary>
        internal void MoveHolder(int fromPosition, int toPosition)
        {
            var holder = attached[fromPosition];
            attached.RemoveAt(fromPosition);
            attached.Insert(toPosition, holder);
        }

        public void SetItemViewCacheSize(int size) => ItemViewCacheSize = size;

        /// <summary>Binds a holder (reused by view type, else created) for every position and makes the item views the children.</summary>
        internal void Rebind()
        {
            if (adapter == null || layoutManager == null)
                return;
            var previous = attached.ToList();
            attached.Clear();
            RemoveAllViews();
            int count = adapter.ItemCount;
            for (int position = 0; position < count; position++)
            {
                int viewType = adapter.GetItemViewType(position);
                var holder = previous.FirstOrDefault(candidate => candidate.ItemViewType == viewType);
                if (holder != null)
                    previous.Remove(holder);
                else
                    holder = pool.GetRecycledView(viewType) ?? adapter.OnCreateViewHolder(this, viewType);
                holder.ItemViewType = viewType;
                holder.Position = position;
                adapter.OnBindViewHolder(holder, position);
                attached.Add(holder);
                AddView(holder.ItemView);
            }
            foreach (var holder in previous)
            {
                holder.Position = NoPosition;
                pool.PutRecycledView(holder);
            }
        }

        void Recycle()
        {
            foreach (var holder in attached)
            {
                holder.Position = NoPosition;
                pool.PutRecycledView(holder);
            }
            attached.Clear();
            RemoveAllViews();
        }

        public abstract class Adapter : Java.Lang.Object
        {
            readonly List<RecyclerView> recyclerViews = new List<RecyclerView>();

            public abstract int ItemCount { get; }

            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public virtual int GetItemViewType(int position) => 0;

            public void NotifyDataSetChanged() => Rebind();

            /// <summary>The item moved in the data; its holder moves with it and the list rebinds in the new order.</summary>
            public void NotifyItemMoved(int fromPosition, int toPosition)
            {
                foreach (var recyclerView in recyclerViews)
                    recyclerView.MoveHolder(fromPosition, toPosition);
                Rebind();
            }

            void Rebind()
            {
                foreach (var recyclerView in recyclerViews.ToArray())
                    recyclerView.Rebind();
            }

            internal void Attach(RecyclerView recyclerView) => recyclerViews.Add(recyclerView);

            internal void Detach(RecyclerView recyclerView) => recyclerViews.Remove(recyclerView);
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView)
            {
                ItemView = itemView ?? throw new ArgumentException("itemView may not be null");
            }

            public View ItemView { get; }

            public int ItemViewType { get; internal set; }

            /// <summary>Position of the item in the adapter (NoPosition when not bound).</summary>
            public int BindingAdapterPosition => Position;

            public int LayoutPosition => Position;

            internal int Position { get; set; } = NoPosition;
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
        }

        /// <summary>Holders taken off the list, kept per view type for reuse.</summary>
        public class RecycledViewPool : Java.Lang.Object
        {
            const int DefaultMax = 5;
            readonly Dictionary<int, int> maxima = new Dictionary<int, int>();
            readonly Dictionary<int, Stack<ViewHolder>> holders = new Dictionary<int, Stack<ViewHolder>>();

            public void SetMaxRecycledViews(int viewType, int max) => maxima[viewType] = max;

            internal ViewHolder GetRecycledView(int viewType) =>
                holders.TryGetValue(viewType, out var stack) && stack.Count > 0 ? stack.Pop() : null;

            internal void PutRecycledView(ViewHolder holder)
            {
                if (!holders.TryGetValue(holder.ItemViewType, out var stack))
                    holders[holder.ItemViewType] = stack = new Stack<ViewHolder>();
                if (stack.Count < (maxima.TryGetValue(holder.ItemViewType, out var max) ? max : DefaultMax))
                    stack.Push(holder);
            }
        }
    }

    /// <summary>Lays the items out in a vertical list.</summary>
    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public LinearLayoutManager(Context context)
        {
        }
    }

    /// <summary>Drag-to-reorder and swipe for a RecyclerView (kept with its callback; the list's Drag uses it).</summary>
    public class ItemTouchHelper : Java.Lang.Object
    {
        public const int Up = 1;
        public const int Down = 2;
        public const int Left = 4;
        public const int Right = 8;
        public const int ActionStateIdle = 0;
        public const int ActionStateSwipe = 1;
        public const int ActionStateDrag = 2;

        public ItemTouchHelper(Callback callback)
        {
            ItemTouchCallback = callback;
        }

        public Callback ItemTouchCallback { get; }

        public RecyclerView RecyclerView { get; private set; }

        public void AttachToRecyclerView(RecyclerView recyclerView)
        {
            RecyclerView = recyclerView;
            recyclerView.TouchHelper = this;
        }

        public abstract class Callback : Java.Lang.Object
        {
            public abstract bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target);

            public abstract void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction);

            public virtual void OnSelectedChanged(RecyclerView.ViewHolder viewHolder, int actionState)
            {
            }

            public virtual void ClearView(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder)
            {
            }
        }

        /// <summary>A callback with fixed drag and swipe directions.</summary>
        public abstract class SimpleCallback : Callback
        {
            protected SimpleCallback(int dragDirs, int swipeDirs)
            {
                DragDirs = dragDirs;
                SwipeDirs = swipeDirs;
            }

            public int DragDirs { get; }

            public int SwipeDirs { get; }
        }
    }
}
