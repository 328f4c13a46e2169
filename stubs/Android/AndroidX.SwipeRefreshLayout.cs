// Stand-in for AndroidX.SwipeRefreshLayout (Xamarin.AndroidX.SwipeRefreshLayout): a container whose refresh
// spinner the app turns on and off; a pull by the user (Pull) shows the spinner and raises Refresh.
using System;
using Android.Content;
using Android.Util;
using Android.Views;

namespace AndroidX.SwipeRefreshLayout.Widget
{
    public class SwipeRefreshLayout : ViewGroup
    {
        public SwipeRefreshLayout(Context context) : base(context)
        {
        }

        public SwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public event EventHandler Refresh;

        /// <summary>Whether the spinner shows (setting it does not raise Refresh).</summary>
        public bool Refreshing { get; set; }

        public int[] ColorSchemeColors { get; private set; } = new int[0];

        public void SetColorSchemeColors(params int[] colors) => ColorSchemeColors = colors;

        /// <summary>Host: the user pulls the content down (ignored while refreshing or disabled).</summary>
        public void Pull()
        {
            if (Refreshing || !Enabled)
                return;
            Refreshing = true;
            Refresh?.Invoke(this, EventArgs.Empty);
        }
    }
}
