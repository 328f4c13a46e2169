/*
 * A LinearLayout whose height the user drags between two bounds supplied by the GetMinHeight and
 * GetMaxHeight delegates, then snaps to one of them with a 300 ms animation. SetNail must be
 * called before touches do anything: it builds the table that routes Down, Move, Up and Cancel to
 * handlers and attaches it to a handle view. Move resizes the layout by the finger's vertical
 * travel, and release picks expanded or shrunk from a threshold and hands off to AnimateLayout,
 * which Expand, Shrink and OnBackPressed also use. Height changes, expansion and shrinking are
 * reported through events.
 */
using System;
using System.Collections.Generic;
using Android.Animation;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Controls
{
    public class ExpandableView : LinearLayout
    {
        /// <summary>
        /// Fractions of the span between min and max height, used as release thresholds; with min
        /// 100 and max 600, TOP_LIMIT gives 500 and BOTTOM_LIMIT gives 200.
        /// </summary>
        private const float TOP_LIMIT = 0.8f;
        private const float BOTTOM_LIMIT = 0.2f;

        /// <summary>
        /// Last raw screen Y seen, set on Down and after each Move; release compares against it to
        /// detect a tap with no movement.
        /// </summary>
        private int yDelta;
        private bool switchWithClick;
        private Dictionary<MotionEventActions, Action<int>> touchDic;

        public bool IsExpanded { get; private set; }
        public bool IsAnimated { get; private set; }

        public event EventHandler<EventArgs> OnHeightChanged;
        public event EventHandler<EventArgs> OnExpanded;
        public event EventHandler<EventArgs> OnShrinked;

        /// <summary>
        /// Both are read on every move, release and animation; when unset, the bound is treated as
        /// 0.
        /// </summary>
        public Func<int> GetMinHeight { get; set; }
        public Func<int> GetMaxHeight { get; set; }

        #region View Constructors
        public ExpandableView(Context context) : base(context) => Initialize();
        public ExpandableView(Context context, IAttributeSet attrs) : base(context, attrs) => Initialize();
        public ExpandableView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) => Initialize();
        public ExpandableView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) => Initialize();
        public ExpandableView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) => Initialize();
        #endregion

        #region Private methods
        private void Initialize()
        {
            Clickable = true;
        }

        /// <summary>
        /// Returns false when it shrinks an expanded view and true when it does nothing.
        /// </summary>
        public bool OnBackPressed()
        {
            var overrided = true;
            if (IsExpanded)
            {
                Shrink();
                overrided = false;
            }
            return overrided;
        }

        /// <summary>
        /// Until this runs, touchDic is null and OnTouchEvent ignores every event; a null view only
        /// sets the flag and the table.
        /// </summary>
        public void SetNail(View view, bool switchWithClick)
        {
            this.switchWithClick = switchWithClick;
            touchDic = new Dictionary<MotionEventActions, Action<int>>
            {
                { MotionEventActions.Down, y => yDelta = y },
                { MotionEventActions.Move, OnMove },
                { MotionEventActions.Up, OnUp },
                { MotionEventActions.Cancel, OnUp }
            };

            if (view != null)
            {
                view.Touch += OnTouchEvent;
            }
        }

        private void OnTouchEvent(object sender, View.TouchEventArgs e)
        {
            var y = (int)e.Event.RawY;
            // Masking strips the pointer index bits, so multi-touch variants of an action map to
            // its base entry in the table.
            var actionMasked = e.Event.Action & MotionEventActions.Mask;
            if (touchDic != null && touchDic.TryGetValue(actionMasked, out var action))
            {
                action(y);
            }
        }

        private void OnMove(int y)
        {
            var maxHeight = GetMaxHeight?.Invoke() ?? 0;
            var minHeight = GetMinHeight?.Invoke() ?? 0;

            var layoutParams = LayoutParameters;
            // Moving the finger up lowers RawY, making dy positive and growing the height; yDelta
            // 800 and y 780 add 20.
            var dy = yDelta - y;

            // The bounds are checked before adding dy, so one move can push the height past a
            // bound, after which further moves are ignored while it stays outside.
            if (layoutParams.Height <= maxHeight
                && layoutParams.Height >= minHeight)
            {
                layoutParams.Height += dy;
                LayoutParameters = layoutParams;
                OnHeightChanged?.Invoke(this, EventArgs.Empty);
            }

            yDelta = y;
        }

        private void OnUp(int y)
        {
            var height = GetMaxHeight?.Invoke() ?? 0;
            var range = (GetMinHeight?.Invoke() ?? 0);
            var halfHeight = (height - range) * TOP_LIMIT + range;
            var topMinHeight = (height - range) * BOTTOM_LIMIT + range;

            // If nothing moved since the last event and switchWithClick is on, the release toggles
            // the state instead of using the threshold.
            var layoutParams = LayoutParameters;
            // An expanded view must stay above the 80% mark to remain open, and a shrunk one must
            // pass the 20% mark to open; with min 100 and max 600, those are 500 and 200.
            var validateHeight = IsExpanded ? halfHeight : topMinHeight;

            /* Note: When switchWithClick is true, simple click shrink or expand the view,
             * previous to the logic. Key point added to force that event with no break animation.
             */
            AnimateLayout(!IsAnimated && switchWithClick && yDelta == y ? !IsExpanded : layoutParams.Height > validateHeight);
        }

        private void AnimateLayout(bool show)
        {
            IsExpanded = show;
            var maxHeight = GetMaxHeight?.Invoke() ?? 0;
            var minHeight = GetMinHeight?.Invoke() ?? 0;
            // Starts from the current measured Height, so a snap continues from wherever the drag
            // left the view.
            var animator = ValueAnimator.OfInt(Height, IsExpanded ? maxHeight : minHeight);
            var layoutParams = LayoutParameters;

            animator.Update += (s, e) =>
            {
                // Each frame writes the animated value into the same LayoutParameters and
                // reassigns them so the layout updates.
                layoutParams.Height = (int)animator.GetAnimatedValue(string.Empty);
                LayoutParameters = layoutParams;
                OnHeightChanged?.Invoke(this, EventArgs.Empty);
            };

            animator.AnimationStart += (s, e) => { };
            animator.AnimationEnd += (s, e) =>
            {
                IsAnimated = false;
                // Removing before adding leaves exactly one OnTouchEvent handler on this view,
                // however many animations finish.
                Touch -= OnTouchEvent;
                Touch += OnTouchEvent;

                // IsExpanded was set to the target when the animation began, so the end event
                // matches the destination.
                if (IsExpanded)
                {
                    OnExpanded?.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    OnShrinked?.Invoke(this, EventArgs.Empty);
                }
            };

            animator.SetDuration(300);
            animator.Start();
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Ignored while IsAnimated is set.
        /// </summary>
        public void Expand()
        {
            if (!IsAnimated)
            {
                AnimateLayout(true);
            }
        }

        /// <summary>
        /// Ignored while IsAnimated is set.
        /// </summary>
        public void Shrink()
        {
            if (!IsAnimated)
            {
                AnimateLayout(false);
            }
        }
        #endregion
    }
}
