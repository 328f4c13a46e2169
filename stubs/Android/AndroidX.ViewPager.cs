// Stand-in for AndroidX.ViewPager (Xamarin.AndroidX.ViewPager): a pager that creates every page when its
// adapter is set or notified, so all pages are its children in the view tree; the current page starts at 0
// and changes through CurrentItem (PageSelected is raised).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views;

namespace AndroidX.ViewPager.Widget
{
    public abstract class PagerAdapter : Java.Lang.Object
    {
        readonly List<ViewPager> pagers = new List<ViewPager>();

        public abstract int Count { get; }

        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) =>
            throw new NotSupportedException("Required method InstantiateItem was not overridden");

        public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object) =>
            throw new NotSupportedException("Required method DestroyItem was not overridden");

        public abstract bool IsViewFromObject(View view, Java.Lang.Object @object);

        /// <summary>The pagers showing this adapter recreate their pages.</summary>
        public void NotifyDataSetChanged()
        {
            foreach (var pager in pagers.ToArray())
                pager.Populate();
        }

        internal void Attach(ViewPager pager) => pagers.Add(pager);

        internal void Detach(ViewPager pager) => pagers.Remove(pager);
    }

    public class ViewPager : ViewGroup
    {
        readonly List<Java.Lang.Object> items = new List<Java.Lang.Object>();
        PagerAdapter adapter;
        int currentItem;

        public ViewPager(Context context) : base(context)
        {
        }

        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public event EventHandler<PageSelectedEventArgs> PageSelected;

        public PagerAdapter Adapter
        {
            get => adapter;
            set
            {
                if (adapter != null)
                {
                    DestroyItems();
                    adapter.Detach(this);
                }
                adapter = value;
                currentItem = 0;
                if (adapter != null)
                {
                    adapter.Attach(this);
                    Populate();
                }
            }
        }

        /// <summary>The page shown; setting it to another page raises PageSelected.</summary>
        public int CurrentItem
        {
            get => currentItem;
            set
            {
                int count = adapter?.Count ?? 0;
                int item = Math.Max(0, Math.Min(value, count - 1));
                if (count == 0 || item == currentItem)
                    return;
                currentItem = item;
                PageSelected?.Invoke(this, new PageSelectedEventArgs(item));
            }
        }

        /// <summary>Destroys the pages there are and creates one for each position of the adapter.</summary>
        internal void Populate()
        {
            DestroyItems();
            int count = adapter.Count;
            for (int position = 0; position < count; position++)
                items.Add(adapter.InstantiateItem(this, position));
            currentItem = Math.Max(0, Math.Min(currentItem, count - 1));
        }

        void DestroyItems()
        {
            for (int position = items.Count - 1; position >= 0; position--)
                adapter.DestroyItem(this, position, items[position]);
            items.Clear();
        }

        public class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; }
        }
    }
}
