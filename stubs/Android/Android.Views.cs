// Stand-in for Android.Views (Mono.Android): the view tree, windows and layout inflation. Views keep their
// state (id, tag, visibility, enabled, children, listeners, layout parameters) and draw nothing; a simple
// layout pass gives them sizes. Layouts are read from <output>/Resources/layout/<name>.xml.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Animation;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;

namespace Android.Views
{
    #region Enums

    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        CenterHorizontal = 1,
        Left = 3,
        Right = 5,
        CenterVertical = 16,
        Center = 17,
        Top = 48,
        Bottom = 80,
        Start = 8388611,
        End = 8388613,
    }

    public enum TextAlignment
    {
        Inherit = 0,
        Gravity = 1,
        TextStart = 2,
        TextEnd = 3,
        Center = 4,
        ViewStart = 5,
        ViewEnd = 6,
    }

    public enum LayerType
    {
        None = 0,
        Software = 1,
        Hardware = 2,
    }

    public enum OverScrollMode
    {
        Always = 0,
        IfContentScrolls = 1,
        Never = 2,
    }

    public enum ImportantForAutofill
    {
        Auto = 0,
        Yes = 1,
        No = 2,
    }

    [Flags]
    public enum WindowManagerFlags
    {
        DimBehind = 0x2,
        NotFocusable = 0x8,
        KeepScreenOn = 0x80,
        Fullscreen = 0x400,
        TranslucentStatus = 0x4000000,
        TranslucentNavigation = 0x8000000,
        DrawsSystemBarBackgrounds = unchecked((int)0x80000000),
    }

    public enum WindowFeatures
    {
        OptionsPanel = 0,
        NoTitle = 1,
    }

    [Flags]
    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
        Outside = 4,
        Mask = 255,
    }

    [Flags]
    public enum SoftInput
    {
        StateUnspecified = 0,
        StateHidden = 2,
        StateAlwaysHidden = 3,
        AdjustResize = 16,
        AdjustPan = 32,
    }

    #endregion

    #region View

    public interface IViewParent : Android.Runtime.IJavaObject
    {
        IViewParent Parent { get; }
    }

    /// <summary>The base of every view: keeps its state and listeners, draws nothing.</summary>
    public class View : Java.Lang.Object
    {
        static int nextGeneratedId = 1;

        ViewStates visibility;
        ViewGroup.LayoutParams layoutParameters;
        readonly ViewTreeObserver ownObserver = new ViewTreeObserver();
        IOnTouchListener touchListener;

        public View(Context context)
        {
            Context = context;
        }

        public View(Context context, IAttributeSet attrs) : this(context, attrs, 0, 0)
        {
        }

        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0)
        {
        }

        /// <summary>Reads the view attributes of the XML element: id, tag, visibility, enabled, alpha, background, padding.</summary>
        public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context)
        {
            if (attrs == null)
                return;
            var table = Resources.Table;
            string Android(string name) => attrs.GetAttributeValue(LayoutAttributes.AndroidNamespace, name);
            Id = table.GetIdOfReference(Android("id"));
            if (Android("tag") is string tag)
                Tag = new Java.Lang.String(table.ResolveValue(tag));
            if (Android("visibility") is string visible)
                visibility = visible switch { "gone" => ViewStates.Gone, "invisible" => ViewStates.Invisible, _ => ViewStates.Visible };
            if (Android("enabled") is string enabled)
                Enabled = bool.Parse(enabled);
            if (Android("clickable") is string clickable)
                Clickable = bool.Parse(clickable);
            if (Android("alpha") is string alpha)
                Alpha = float.Parse(table.ResolveValue(alpha), System.Globalization.CultureInfo.InvariantCulture);
            if (Android("background") is string background)
                Background = ResolveDrawable(background);
            if (Android("padding") is string padding)
            {
                int pixels = (int)table.ParseDimension(padding, Resources.DisplayMetrics);
                SetPadding(pixels, pixels, pixels, pixels);
            }
            int Dimension(string name, int current) => Android(name) is string value ? (int)table.ParseDimension(value, Resources.DisplayMetrics) : current;
            SetPadding(Dimension("paddingLeft", Dimension("paddingStart", Dimension("paddingHorizontal", PaddingLeft))),
                Dimension("paddingTop", Dimension("paddingVertical", PaddingTop)),
                Dimension("paddingRight", Dimension("paddingEnd", Dimension("paddingHorizontal", PaddingRight))),
                Dimension("paddingBottom", Dimension("paddingVertical", PaddingBottom)));
        }

        public View(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Context = Android.App.Application.Context;
        }

        /// <summary>A drawable from an XML value: "@drawable/x", "@color/x" or "#rrggbb".</summary>
        internal Drawable ResolveDrawable(string value)
        {
            int id = Resources.Table.GetIdOfReference(value);
            if (id != 0)
                return Resources.GetDrawable(id);
            string color = Resources.Table.ResolveValue(value);
            return color != null && color.StartsWith("#", StringComparison.Ordinal) ? new ColorDrawable(Color.ParseColor(color)) : null;
        }

        #region State

        public Context Context { get; private set; }

        public Resources Resources => (Context ?? Android.App.Application.Context).Resources;

        public virtual int Id { get; set; } = -1;

        public virtual Java.Lang.Object Tag { get; set; }

        public virtual ViewStates Visibility
        {
            get => visibility;
            set
            {
                if (visibility == value)
                    return;
                visibility = value;
                RequestLayout();
            }
        }

        public virtual bool Enabled { get; set; } = true;

        public bool Clickable { get; set; }

        public bool LongClickable { get; set; }

        public bool Focusable { get; set; }

        public bool FocusableInTouchMode { get; set; }

        public bool Selected { get; set; }

        public bool Activated { get; set; }

        public float Alpha { get; set; } = 1;

        public virtual Drawable Background { get; set; }

        public ViewGroup.LayoutParams LayoutParameters
        {
            get => layoutParameters;
            set
            {
                layoutParameters = value;
                RequestLayout();
            }
        }

        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }

        /// <summary>The padding at the start and end of the text direction (left to right here).</summary>
        public int PaddingStart => PaddingLeft;
        public int PaddingEnd => PaddingRight;

        public float Rotation { get; set; }
        public float ScaleX { get; set; } = 1;
        public float ScaleY { get; set; } = 1;
        public float TranslationX { get; set; }
        public float TranslationY { get; set; }
        public float Elevation { get; set; }
        public ViewOutlineProvider OutlineProvider { get; set; }
        public bool ClipToOutline { get; set; }
        public TextAlignment TextAlignment { get; set; } = TextAlignment.Gravity;
        public OverScrollMode OverScrollMode { get; set; }
        public ImportantForAutofill ImportantForAutofill { get; set; }
        public GravityFlags ForegroundGravity { get; private set; }
        public LayerType LayerType { get; private set; }

        public float X => Left + TranslationX;
        public float Y => Top + TranslationY;

        public int Left { get; private set; }
        public int Top { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        public int MeasuredWidth { get; private set; }
        public int MeasuredHeight { get; private set; }

        public IViewParent Parent { get; internal set; }

        /// <summary>The window this view is shown in (through its parents), or null when detached.</summary>
        public Window Window => this is Window.DecorViewLayout decor ? decor.Owner : (Parent as View)?.Window;

        public bool IsAttachedToWindow => Window != null;

        public View RootView
        {
            get
            {
                View view = this;
                while (view.Parent is View parent)
                    view = parent;
                return view;
            }
        }

        public ViewTreeObserver ViewTreeObserver => RootView is Window.DecorViewLayout decor ? decor.Owner.Observer : ownObserver;

        public IBinder WindowToken => Window?.Token;

        /// <summary>True when this view and all its parents are visible and it is in a window.</summary>
        public bool IsShown
        {
            get
            {
                View view = this;
                while (true)
                {
                    if (view.Visibility != ViewStates.Visible)
                        return false;
                    if (view is Window.DecorViewLayout)
                        return true;
                    if (!(view.Parent is View parent))
                        return false;
                    view = parent;
                }
            }
        }

        public bool IsFocused => Window?.FocusedView == this;

        /// <summary>
        /// ViewGroup does not override this, so a group whose child holds focus reports false here,
        /// while Android's ViewGroup reports true.
        /// </summary>
        public virtual bool HasFocus => IsFocused;

        /// <summary>
        /// Increment returns the new value, so the first id given is 2, while Android's first is 1.
        /// Android also starts over at 1 past 0x00FFFFFF, which this never does.
        /// </summary>
        public static int GenerateViewId() => System.Threading.Interlocked.Increment(ref nextGeneratedId);

        #endregion

        #region Methods

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
            RequestLayout();
        }

        public void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);

        public void SetBackgroundResource(int resId) => Background = resId == 0 ? null : Resources.GetDrawable(resId);

        public void SetLayerType(LayerType layerType, Paint paint) => LayerType = layerType;

        public void SetForegroundGravity(GravityFlags gravity) => ForegroundGravity = gravity;

        public void SetX(float x) => TranslationX = x - Left;
        public void SetY(float y) => TranslationY = y - Top;
        public float GetX() => X;
        public float GetY() => Y;

        public View FindViewById(int id) => id == -1 ? null : FindViewTraversal(id);

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        internal virtual View FindViewTraversal(int id) => Id == id ? this : null;

        public View FindViewWithTag(Java.Lang.Object tag) => FindViewWithTagTraversal(tag);

        internal virtual View FindViewWithTagTraversal(Java.Lang.Object tag) => Equals(Tag, tag) ? this : null;

        /// <summary>Gives this view the input focus (its window's focused view).</summary>
        public bool RequestFocus()
        {
            // No Focusable or FocusableInTouchMode check is made, so any enabled, visible view in
            // a window takes focus; Android refuses a view that is not focusable.
            var window = Window;
            if (window == null || !Enabled || Visibility != ViewStates.Visible)
                return false;
            var previous = window.FocusedView;
            if (previous == this)
                return true;
            window.FocusedView = this;
            previous?.OnFocusChanged(false);
            OnFocusChanged(true);
            return true;
        }

        public void ClearFocus()
        {
            var window = Window;
            if (window?.FocusedView != this)
                return;
            window.FocusedView = null;
            OnFocusChanged(false);
        }

        internal void OnFocusChanged(bool gainFocus) => FocusChange?.Invoke(this, new FocusChangeEventArgs(gainFocus));

        /// <summary>
        /// The action is always posted to the main looper at once. Android posts through the
        /// window's handler, and a detached view's action there waits until the view is attached.
        /// </summary>
        public bool Post(Action action) => new Handler(Looper.MainLooper).Post(action);

        public bool PostDelayed(Action action, long delayMillis) => new Handler(Looper.MainLooper).PostDelayed(action, delayMillis);

        public bool RemoveCallbacks(Action action)
        {
            // Because the token is null, this removes the action whichever handler posted it.
            Looper.MainLooper.Remove(action, null);
            return true;
        }

        public void Invalidate()
        {
        }

        /// <summary>Asks the window for a layout pass (run once on the main thread, as a frame would).</summary>
        public void RequestLayout() => Window?.ScheduleLayout();

        /// <summary>
        /// Each call makes a new animator, while Android returns the same one per view. On Android
        /// a new animation of a property cancels the running one; here both keep setting it.
        /// </summary>
        public ViewPropertyAnimator Animate() => new ViewPropertyAnimator(this);

        public void SetOnTouchListener(IOnTouchListener listener) => touchListener = listener;

        #endregion

        #region Events

        public event EventHandler Click;
        public event EventHandler<LongClickEventArgs> LongClick;
        public event EventHandler<TouchEventArgs> Touch;
        public event EventHandler<FocusChangeEventArgs> FocusChange;
        public event EventHandler<LayoutChangeEventArgs> LayoutChange;

        /// <summary>Whether a touch on the view is taken by it (clickable, long-clickable or with a listener for either).</summary>
        internal bool TakesTouch => Clickable || LongClickable || Click != null || LongClick != null;

        /// <summary>True when a click listener is set.</summary>
        public bool HasOnClickListeners => Click != null;

        /// <summary>Calls the click listeners; true when there were any.</summary>
        public virtual bool PerformClick()
        {
            var handler = Click;
            if (handler == null)
                return false;
            handler(this, EventArgs.Empty);
            return true;
        }

        public bool CallOnClick() => PerformClick();

        public virtual bool PerformLongClick()
        {
            var handler = LongClick;
            if (handler == null)
                return false;
            var args = new LongClickEventArgs(true);
            handler(this, args);
            return args.Handled;
        }

        /// <summary>Touch listener first (Touch event or IOnTouchListener), then OnTouchEvent.</summary>
        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            // The listener and the Touch event are both kept and tried in turn. In Mono.Android
            // the Touch event is built on the one touch listener, so setting either replaces the
            // other.
            if (Enabled && touchListener != null && touchListener.OnTouch(this, e))
                return true;
            var handler = Touch;
            if (Enabled && handler != null)
            {
                var args = new TouchEventArgs(true, e);
                handler(this, args);
                if (args.Handled)
                    return true;
            }
            return OnTouchEvent(e);
        }

        /// <summary>A clickable view takes the gesture and clicks on the finger's release (when enabled).</summary>
        public virtual bool OnTouchEvent(MotionEvent e)
        {
            bool clickable = Clickable || Click != null || LongClick != null;
            if (!clickable)
                return false;
            // An Up alone clicks here: no earlier Down is needed, the touch position is not
            // checked, and no long press is ever detected, unlike Android's press tracking.
            if (Enabled && e.Action == MotionEventActions.Up)
            {
                RequestFocus();
                PerformClick();
            }
            return true;
        }

        #endregion

        #region Layout

        /// <summary>
        /// Measures the view for its parent's offer (Android's measure specs: exactly, at most, unspecified): the
        /// layout parameters and the content decide the size. Nothing is drawn; the sizes serve Width/Height,
        /// layout-change and global-layout listeners.
        /// </summary>
        internal void Measure(MeasureSpec width, MeasureSpec height)
        {
            if (Visibility == ViewStates.Gone)
            {
                MeasuredWidth = MeasuredHeight = 0;
                return;
            }
            var size = OnMeasure(width, height);
            MeasuredWidth = size.Width;
            MeasuredHeight = size.Height;
        }

        /// <summary>A plain view takes what it is offered (none when unspecified); subclasses measure their content.</summary>
        internal virtual (int Width, int Height) OnMeasure(MeasureSpec width, MeasureSpec height) =>
            (width.Mode == MeasureMode.Unspecified ? 0 : width.Size, height.Mode == MeasureMode.Unspecified ? 0 : height.Size);

        internal virtual void Layout(int left, int top)
        {
            int oldLeft = Left, oldTop = Top, oldRight = Left + Width, oldBottom = Top + Height;
            Left = left;
            Top = top;
            Width = MeasuredWidth;
            Height = MeasuredHeight;
            if (oldLeft != Left || oldTop != Top || oldRight != Left + Width || oldBottom != Top + Height)
                LayoutChange?.Invoke(this, new LayoutChangeEventArgs(Left, Top, Left + Width, Top + Height, oldLeft, oldTop, oldRight, oldBottom));
        }

        protected virtual void OnFinishInflate()
        {
        }

        internal void FinishInflate() => OnFinishInflate();

        #endregion

        #region Nested types

        public interface IOnTouchListener : Android.Runtime.IJavaObject
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public interface IOnClickListener : Android.Runtime.IJavaObject
        {
            void OnClick(View v);
        }

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled)
            {
                Handled = handled;
            }

            public bool Handled { get; set; }
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }

            public MotionEvent Event { get; }
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus)
            {
                HasFocus = hasFocus;
            }

            public bool HasFocus { get; }
        }

        public class LayoutChangeEventArgs : EventArgs
        {
            public LayoutChangeEventArgs(int left, int top, int right, int bottom, int oldLeft, int oldTop, int oldRight, int oldBottom)
            {
                Left = left;
                Top = top;
                Right = right;
                Bottom = bottom;
                OldLeft = oldLeft;
                OldTop = oldTop;
                OldRight = oldRight;
                OldBottom = oldBottom;
            }

            public int Left { get; }
            public int Top { get; }
            public int Right { get; }
            public int Bottom { get; }
            public int OldLeft { get; }
            public int OldTop { get; }
            public int OldRight { get; }
            public int OldBottom { get; }
        }

        #endregion

        public override string ToString()
        {
            // Android's form also holds the hash code, flag letters and bounds; here the text is
            // only the type name and the id name.
            string name = Id > 0 && Resources.Table.TryGetName(Id, out _, out var idName) ? " id/" + idName : string.Empty;
            return GetType().FullName + name;
        }
    }

    #endregion

    #region ViewGroup

    /// <summary>A view that holds child views.</summary>
    public class ViewGroup : View, IViewParent
    {
        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        public ViewGroup(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        IViewParent IViewParent.Parent => Parent;

        public int ChildCount => children.Count;

        public bool ClipToPadding { get; private set; } = true;

        public bool ClipChildren { get; private set; } = true;

        /// <summary>The children, in order (a copy).</summary>
        public IReadOnlyList<View> Children => children.ToList();

        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;

        public int IndexOfChild(View child) => children.IndexOf(child);

        public void AddView(View child) => AddView(child, -1, child.LayoutParameters ?? GenerateDefaultLayoutParams());

        public void AddView(View child, int index) => AddView(child, index, child.LayoutParameters ?? GenerateDefaultLayoutParams());

        public void AddView(View child, int width, int height)
        {
            var parameters = GenerateDefaultLayoutParams();
            parameters.Width = width;
            parameters.Height = height;
            AddView(child, -1, parameters);
        }

        public void AddView(View child, LayoutParams parameters) => AddView(child, -1, parameters);

        public virtual void AddView(View child, int index, LayoutParams parameters)
        {
            if (child == null)
                throw new ArgumentNullException(nameof(child));
            if (child.Parent != null)
                throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            child.LayoutParameters = parameters;
            child.Parent = this;
            if (index < 0 || index > children.Count)
                children.Add(child);
            else
                children.Insert(index, child);
            RequestLayout();
        }

        public virtual void RemoveView(View view)
        {
            if (children.Remove(view))
            {
                // Focus inside the removed view is dropped without a FocusChange event, while
                // Android calls the focused view's focus-change listeners with false.
                if (view.IsFocused || view.Window?.FocusedView?.IsDescendantOf(view) == true)
                    view.Window.FocusedView = null;
                view.Parent = null;
                RequestLayout();
            }
        }

        public void RemoveViewAt(int index) => RemoveView(GetChildAt(index));

        public virtual void RemoveAllViews()
        {
            foreach (var child in children.ToList())
                RemoveView(child);
        }

        public void SetClipToPadding(bool clipToPadding) => ClipToPadding = clipToPadding;

        public void SetClipChildren(bool clipChildren) => ClipChildren = clipChildren;

        protected virtual LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

        /// <summary>The layout parameters of a child element (layout_width/height/margins/weight/gravity).</summary>
        public virtual LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new MarginLayoutParams(Context, attrs);

        internal override View FindViewTraversal(int id)
        {
            if (Id == id)
                return this;
            foreach (var child in children.ToList())
            {
                var found = child.FindViewTraversal(id);
                if (found != null)
                    return found;
            }
            return null;
        }

        internal override View FindViewWithTagTraversal(Java.Lang.Object tag)
        {
            if (Equals(Tag, tag))
                return this;
            foreach (var child in children.ToList())
            {
                var found = child.FindViewWithTagTraversal(tag);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>Children stacked (vertical) or side by side, else on top of each other.</summary>
        internal virtual bool StacksVertically => false;

        internal virtual bool StacksHorizontally => false;

        /// <summary>Children scroll vertically (offered unlimited height).</summary>
        internal virtual bool ScrollsVertically => false;

        static (int Left, int Top, int Right, int Bottom) Margins(View child) => child.LayoutParameters is MarginLayoutParams margins
            ? (margins.LeftMargin, margins.TopMargin, margins.RightMargin, margins.BottomMargin) : (0, 0, 0, 0);

        static float Weight(View child) => child.LayoutParameters is Android.Widget.LinearLayout.LayoutParams linear ? linear.Weight : 0;

        void MeasureChild(View child, MeasureSpec width, int usedWidth, MeasureSpec height, int usedHeight)
        {
            var margins = Margins(child);
            var parameters = child.LayoutParameters ?? new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
            child.Measure(MeasureSpec.ForChild(width, PaddingLeft + PaddingRight + margins.Left + margins.Right + usedWidth, parameters.Width),
                ScrollsVertically ? MeasureSpec.Unspecified : MeasureSpec.ForChild(height, PaddingTop + PaddingBottom + margins.Top + margins.Bottom + usedHeight, parameters.Height));
        }

        internal override (int Width, int Height) OnMeasure(MeasureSpec width, MeasureSpec height)
        {
            var visible = children.Where(child => child.Visibility != ViewStates.Gone).ToList();
            bool vertical = StacksVertically;
            if (vertical || StacksHorizontally)
            {
                var main = vertical ? height : width;
                int used = 0, cross = 0;
                float totalWeight = visible.Sum(Weight);
                foreach (var child in visible)
                {
                    var margins = Margins(child);
                    int mainSize = vertical ? child.LayoutParameters?.Height ?? -2 : child.LayoutParameters?.Width ?? -2;
                    if (main.Mode == MeasureMode.Exactly && mainSize == 0 && Weight(child) > 0)
                    {
                        used += vertical ? margins.Top + margins.Bottom : margins.Left + margins.Right;
                        continue;
                    }
                    if (vertical)
                        MeasureChild(child, width, 0, height, totalWeight == 0 ? used : 0);
                    else
                        MeasureChild(child, width, totalWeight == 0 ? used : 0, height, 0);
                    used += vertical ? child.MeasuredHeight + margins.Top + margins.Bottom : child.MeasuredWidth + margins.Left + margins.Right;
                    cross = Math.Max(cross, vertical ? child.MeasuredWidth + margins.Left + margins.Right : child.MeasuredHeight + margins.Top + margins.Bottom);
                }
                int padding = vertical ? PaddingTop + PaddingBottom : PaddingLeft + PaddingRight;
                int remaining = main.Mode == MeasureMode.Unspecified ? 0 : main.Size - padding - used;
                if (totalWeight > 0 && remaining != 0 && main.Mode != MeasureMode.Unspecified)
                {
                    foreach (var child in visible.Where(child => Weight(child) > 0))
                    {
                        int share = (int)(remaining * Weight(child) / totalWeight);
                        int mainSize = vertical ? child.LayoutParameters?.Height ?? -2 : child.LayoutParameters?.Width ?? -2;
                        int measured = mainSize == 0 ? 0 : vertical ? child.MeasuredHeight : child.MeasuredWidth;
                        int size = Math.Max(0, measured + share);
                        var margins = Margins(child);
                        var parameters = child.LayoutParameters;
                        if (vertical)
                            child.Measure(MeasureSpec.ForChild(width, PaddingLeft + PaddingRight + margins.Left + margins.Right, parameters.Width), MeasureSpec.Exact(size));
                        else
                            child.Measure(MeasureSpec.Exact(size), MeasureSpec.ForChild(height, PaddingTop + PaddingBottom + margins.Top + margins.Bottom, parameters.Height));
                        cross = Math.Max(cross, vertical ? child.MeasuredWidth + margins.Left + margins.Right : child.MeasuredHeight + margins.Top + margins.Bottom);
                    }
                    used = main.Mode == MeasureMode.Exactly ? main.Size - padding : used + Math.Max(0, remaining);
                }
                return vertical
                    ? (width.Resolve(cross + PaddingLeft + PaddingRight), height.Resolve(used + padding))
                    : (width.Resolve(used + padding), height.Resolve(cross + PaddingTop + PaddingBottom));
            }
            int maxWidth = 0, maxHeight = 0;
            foreach (var child in visible)
            {
                MeasureChild(child, width, 0, height, 0);
                var margins = Margins(child);
                maxWidth = Math.Max(maxWidth, child.MeasuredWidth + margins.Left + margins.Right);
                maxHeight = Math.Max(maxHeight, child.MeasuredHeight + margins.Top + margins.Bottom);
            }
            var result = (Width: width.Resolve(maxWidth + PaddingLeft + PaddingRight), Height: height.Resolve(maxHeight + PaddingTop + PaddingBottom));
            foreach (var child in visible.Where(child => child.LayoutParameters?.Width == LayoutParams.MatchParent || child.LayoutParameters?.Height == LayoutParams.MatchParent))
            {
                var margins = Margins(child);
                child.Measure(child.LayoutParameters.Width == LayoutParams.MatchParent ? MeasureSpec.Exact(Math.Max(0, result.Width - PaddingLeft - PaddingRight - margins.Left - margins.Right)) : MeasureSpec.Exact(child.MeasuredWidth),
                    child.LayoutParameters.Height == LayoutParams.MatchParent && !ScrollsVertically ? MeasureSpec.Exact(Math.Max(0, result.Height - PaddingTop - PaddingBottom - margins.Top - margins.Bottom)) : MeasureSpec.Exact(child.MeasuredHeight));
            }
            return result;
        }

        internal override void Layout(int left, int top)
        {
            base.Layout(left, top);
            // Children are placed from the top-left padding corner, one after another in stacking
            // groups. Gravity and layout_gravity are never applied, unlike Android's layouts.
            int x = PaddingLeft, y = PaddingTop;
            foreach (var child in children)
            {
                if (child.Visibility == ViewStates.Gone)
                    continue;
                var margins = Margins(child);
                child.Layout(x + margins.Left, y + margins.Top);
                if (StacksVertically)
                    y += child.Height + margins.Top + margins.Bottom;
                else if (StacksHorizontally)
                    x += child.Width + margins.Left + margins.Right;
            }
        }

        #region LayoutParams

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int FillParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public LayoutParams(LayoutParams source) : this(source.Width, source.Height)
            {
            }

            /// <summary>layout_width / layout_height of an XML element.</summary>
            public LayoutParams(Context context, IAttributeSet attrs)
            {
                Width = ParseSize(context, attrs?.GetAttributeValue(LayoutAttributes.AndroidNamespace, "layout_width"));
                Height = ParseSize(context, attrs?.GetAttributeValue(LayoutAttributes.AndroidNamespace, "layout_height"));
            }

            static int ParseSize(Context context, string value) => value switch
            {
                null or "wrap_content" => WrapContent,
                "match_parent" or "fill_parent" => MatchParent,
                _ => (int)context.Resources.Table.ParseDimension(value, context.Resources.DisplayMetrics),
            };

            internal static int Dimension(Context context, IAttributeSet attrs, string name, int defaultValue)
            {
                string value = attrs?.GetAttributeValue(LayoutAttributes.AndroidNamespace, name);
                return value == null ? defaultValue : (int)context.Resources.Table.ParseDimension(value, context.Resources.DisplayMetrics);
            }

            public int Width { get; set; }

            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height)
            {
            }

            public MarginLayoutParams(LayoutParams source) : base(source)
            {
                if (source is MarginLayoutParams margins)
                    SetMargins(margins.LeftMargin, margins.TopMargin, margins.RightMargin, margins.BottomMargin);
            }

            public MarginLayoutParams(Context context, IAttributeSet attrs) : base(context, attrs)
            {
                int all = Dimension(context, attrs, "layout_margin", 0);
                int horizontal = Dimension(context, attrs, "layout_marginHorizontal", all);
                int vertical = Dimension(context, attrs, "layout_marginVertical", all);
                SetMargins(Dimension(context, attrs, "layout_marginLeft", Dimension(context, attrs, "layout_marginStart", horizontal)),
                    Dimension(context, attrs, "layout_marginTop", vertical),
                    Dimension(context, attrs, "layout_marginRight", Dimension(context, attrs, "layout_marginEnd", horizontal)),
                    Dimension(context, attrs, "layout_marginBottom", vertical));
            }

            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }

            public void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left;
                TopMargin = top;
                RightMargin = right;
                BottomMargin = bottom;
            }
        }

        #endregion
    }

    internal enum MeasureMode
    {
        Unspecified,
        Exactly,
        AtMost,
    }

    /// <summary>What a parent offers a child when measuring (Android's View.MeasureSpec).</summary>
    internal readonly struct MeasureSpec
    {
        public MeasureSpec(int size, MeasureMode mode)
        {
            Size = size;
            Mode = mode;
        }

        public int Size { get; }

        public MeasureMode Mode { get; }

        public static MeasureSpec Unspecified => new MeasureSpec(0, MeasureMode.Unspecified);

        public static MeasureSpec Exact(int size) => new MeasureSpec(Math.Max(0, size), MeasureMode.Exactly);

        /// <summary>The size for a wanted content size: the exact size, at most the offer, or the content.</summary>
        public int Resolve(int desired) => Mode == MeasureMode.Exactly ? Size : Mode == MeasureMode.AtMost ? Math.Min(desired, Size) : desired;

        /// <summary>The offer to a child from the parent's offer, the space already used and the child's layout size.</summary>
        public static MeasureSpec ForChild(MeasureSpec parent, int used, int childSize)
        {
            int size = Math.Max(0, parent.Size - used);
            if (childSize >= 0)
                return Exact(childSize);
            if (parent.Mode == MeasureMode.Unspecified)
                return Unspecified;
            return childSize == ViewGroup.LayoutParams.MatchParent && parent.Mode == MeasureMode.Exactly ? Exact(size) : new MeasureSpec(size, MeasureMode.AtMost);
        }
    }

    internal static class ViewExtensions
    {
        public static bool IsDescendantOf(this View view, View ancestor)
        {
            for (View current = view; current != null; current = current.Parent as View)
                if (current == ancestor)
                    return true;
            return false;
        }
    }

    #endregion

    #region Observer, outline, animator

    /// <summary>Tree-wide listeners of a window (global layout).</summary>
    public class ViewTreeObserver : Java.Lang.Object
    {
        /// <summary>
        /// This is always true here, while Android's observer becomes dead once its window is
        /// detached or it is merged into another.
        /// </summary>
        public bool IsAlive => true;

        public event EventHandler GlobalLayout;

        internal void DispatchGlobalLayout() => GlobalLayout?.Invoke(this, EventArgs.Empty);
    }

    public abstract class ViewOutlineProvider : Java.Lang.Object
    {
        /// <summary>The outline of the view's background.</summary>
        public static ViewOutlineProvider Background { get; } = new BackgroundOutlineProvider();

        public abstract void GetOutline(View view, Outline outline);

        sealed class BackgroundOutlineProvider : ViewOutlineProvider
        {
            /// <summary>
            /// The outline is always a rectangle of the view's size, whatever the background.
            /// Android takes the shape from the background drawable and gives an empty outline when
            /// there is none.
            /// </summary>
            public override void GetOutline(View view, Outline outline) => outline.SetRoundRect(0, 0, view.Width, view.Height, 0);
        }
    }

    /// <summary>Animates a view's properties: the values go from the current to the target over the duration.</summary>
    public class ViewPropertyAnimator : Java.Lang.Object
    {
        readonly View view;
        readonly List<(Func<View, float> Get, Action<View, float> Set, float Target)> properties = new List<(Func<View, float>, Action<View, float>, float)>();
        long duration = 300;
        long startDelay;
        Animator.IAnimatorListener listener;
        Action endAction;
        bool scheduled;

        internal ViewPropertyAnimator(View view)
        {
            this.view = view;
        }

        ViewPropertyAnimator Add(Func<View, float> get, Action<View, float> set, float target)
        {
            properties.Add((get, set, target));
            if (!scheduled)
            {
                scheduled = true;
                view.Post(Start);
            }
            return this;
        }

        public ViewPropertyAnimator Alpha(float value) => Add(v => v.Alpha, (v, x) => v.Alpha = x, value);
        public ViewPropertyAnimator TranslationX(float value) => Add(v => v.TranslationX, (v, x) => v.TranslationX = x, value);
        public ViewPropertyAnimator TranslationY(float value) => Add(v => v.TranslationY, (v, x) => v.TranslationY = x, value);
        public ViewPropertyAnimator ScaleX(float value) => Add(v => v.ScaleX, (v, x) => v.ScaleX = x, value);
        public ViewPropertyAnimator ScaleY(float value) => Add(v => v.ScaleY, (v, x) => v.ScaleY = x, value);
        public ViewPropertyAnimator Rotation(float value) => Add(v => v.Rotation, (v, x) => v.Rotation = x, value);

        public ViewPropertyAnimator SetDuration(long milliseconds)
        {
            duration = milliseconds;
            return this;
        }

        public ViewPropertyAnimator SetStartDelay(long milliseconds)
        {
            startDelay = milliseconds;
            return this;
        }

        public ViewPropertyAnimator SetListener(Animator.IAnimatorListener animatorListener)
        {
            listener = animatorListener;
            return this;
        }

        public ViewPropertyAnimator WithEndAction(Action action)
        {
            endAction = action;
            return this;
        }

        public void Start()
        {
            if (properties.Count == 0 && !scheduled)
                return;
            scheduled = true;
            var running = properties.ToList();
            properties.Clear();
            var starts = running.Select(property => property.Get(view)).ToArray();
            var animator = ValueAnimator.OfFloat(0, 1);
            animator.SetDuration(duration);
            animator.StartDelay = startDelay;
            animator.Update += (sender, e) =>
            {
                float fraction = animator.AnimatedFraction;
                for (int index = 0; index < running.Count; index++)
                    running[index].Set(view, starts[index] + (running[index].Target - starts[index]) * fraction);
            };
            var animatorListener = listener;
            var action = endAction;
            if (animatorListener != null)
                animator.AddListener(animatorListener);
            animator.AnimationEnd += (sender, e) => action?.Invoke();
            animator.Start();
        }
    }

    #endregion

    #region MotionEvent, menu

    /// <summary>A touch event. The device host makes them for a tap on a view.</summary>
    public sealed class MotionEvent : Java.Lang.Object
    {
        MotionEvent(long downTime, long eventTime, MotionEventActions action, float x, float y)
        {
            DownTime = downTime;
            EventTime = eventTime;
            Action = action;
            RawX = x;
            RawY = y;
        }

        public long DownTime { get; }
        public long EventTime { get; }
        public MotionEventActions Action { get; }
        public MotionEventActions ActionMasked => Action & MotionEventActions.Mask;
        public float RawX { get; }
        public float RawY { get; }
        /// <summary>
        /// GetX and GetY equal the raw position here. On Android, GetX and GetY are relative to the
        /// view receiving the event, and RawX and RawY to the screen.
        /// </summary>
        public float GetX() => RawX;
        public float GetY() => RawY;

        /// <summary>
        /// The meta state is ignored here.
        /// </summary>
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState) =>
            new MotionEvent(downTime, eventTime, action, x, y);
    }

    /// <summary>A key press (the keyboard's action key).</summary>
    public sealed class KeyEvent : Java.Lang.Object
    {
    }

    public interface IMenuItem : Android.Runtime.IJavaObject
    {
        int ItemId { get; }
        Java.Lang.ICharSequence TitleFormatted { get; }
    }

    public interface IMenu : Android.Runtime.IJavaObject
    {
        IMenuItem Add(string title);
        int Size();
        IMenuItem GetItem(int index);
    }

    /// <summary>A menu (of a popup menu): its items in order.</summary>
    internal sealed class Menu : Java.Lang.Object, IMenu
    {
        readonly List<IMenuItem> items = new List<IMenuItem>();

        public IMenuItem Add(string title)
        {
            // Item ids count up from 0 in the order added here, whereas Android's Add(title) gives
            // every item the id 0 (Menu.None).
            var item = new MenuItem(items.Count, title);
            items.Add(item);
            return item;
        }

        public int Size() => items.Count;

        public IMenuItem GetItem(int index) => items[index];

        sealed class MenuItem : Java.Lang.Object, IMenuItem
        {
            public MenuItem(int id, string title)
            {
                ItemId = id;
                TitleFormatted = new Java.Lang.String(title);
            }

            public int ItemId { get; }

            public Java.Lang.ICharSequence TitleFormatted { get; }

            public override string ToString() => TitleFormatted.ToString();
        }
    }

    #endregion

    #region Window

    /// <summary>The screen's display.</summary>
    public class Display : Java.Lang.Object
    {
        internal Display()
        {
        }

        public void GetSize(Point outSize)
        {
            var metrics = ActivityThread.Resources.DisplayMetrics;
            outSize.X = metrics.WidthPixels;
            outSize.Y = metrics.HeightPixels;
        }
    }

    public interface IWindowManager : Android.Runtime.IJavaObject
    {
        Display DefaultDisplay { get; }
    }

    internal sealed class WindowManager : Java.Lang.Object, IWindowManager
    {
        public static readonly WindowManager Instance = new WindowManager();

        public Display DefaultDisplay { get; } = new Display();
    }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(WrapContent, WrapContent)
        {
        }

        public int WindowAnimations { get; set; }

        public GravityFlags Gravity { get; set; }

        public float DimAmount { get; set; }
    }

    /// <summary>
    /// A window of an activity, dialog or popup: a decor view holding the content (id android:id/content).
    /// Shown windows are kept by ActivityThread in screen order.
    /// </summary>
    public class Window : Java.Lang.Object
    {
        sealed class WindowToken : Java.Lang.Object, IBinder
        {
        }

        internal sealed class DecorViewLayout : Android.Widget.FrameLayout
        {
            public DecorViewLayout(Context context, Window owner) : base(context)
            {
                Owner = owner;
            }

            public Window Owner { get; }
        }

        readonly Context context;
        bool layoutScheduled;

        internal Window(Context context, Java.Lang.Object owner)
        {
            this.context = context;
            Owner = owner;
            Decor = new DecorViewLayout(context, this);
            ContentParent = new Android.Widget.FrameLayout(context) { Id = Android.Resource.Id.Content };
            Decor.AddView(ContentParent, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
            Observer = new ViewTreeObserver();
            Token = new WindowToken();
        }

        /// <summary>The activity, dialog or popup that owns this window.</summary>
        public Java.Lang.Object Owner { get; }

        internal DecorViewLayout Decor { get; }

        internal Android.Widget.FrameLayout ContentParent { get; }

        internal ViewTreeObserver Observer { get; }

        internal IBinder Token { get; }

        internal View FocusedView { get; set; }

        public Context Context => context;

        public View DecorView => Decor;

        /// <summary>The view set with SetContentView (the first child of the content frame).</summary>
        public View ContentView => ContentParent.GetChildAt(0);

        public View CurrentFocus => FocusedView;

        public WindowManagerFlags Flags { get; private set; }

        public WindowManagerLayoutParams Attributes { get; set; } = new WindowManagerLayoutParams();

        public Color StatusBarColor { get; private set; }

        public Drawable BackgroundDrawable { get; private set; }

        public ICollection<WindowFeatures> Features { get; } = new HashSet<WindowFeatures>();

        public void SetContentView(int layoutResId)
        {
            ContentParent.RemoveAllViews();
            LayoutInflater.From(context).Inflate(layoutResId, ContentParent, true);
        }

        public void SetContentView(View view) => SetContentView(view, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));

        public void SetContentView(View view, ViewGroup.LayoutParams parameters)
        {
            ContentParent.RemoveAllViews();
            ContentParent.AddView(view, parameters);
        }

        public View FindViewById(int id) => Decor.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;

        public void ClearFlags(WindowManagerFlags flags) => Flags &= ~flags;

        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Flags = (Flags & ~mask) | (flags & mask);

        public void SetStatusBarColor(Color color) => StatusBarColor = color;

        public void SetBackgroundDrawable(Drawable drawable) => BackgroundDrawable = drawable;

        public void SetLayout(int width, int height)
        {
            Attributes.Width = width;
            Attributes.Height = height;
            ScheduleLayout();
        }

        /// <summary>
        /// This always succeeds here; Android throws an AndroidRuntimeException once content has
        /// been set.
        /// </summary>
        public bool RequestFeature(WindowFeatures feature)
        {
            Features.Add(feature);
            return true;
        }

        internal void ScheduleLayout()
        {
            if (layoutScheduled)
                return;
            layoutScheduled = true;
            new Handler(Looper.MainLooper).Post(PerformLayout);
        }

        /// <summary>Measures and lays out the tree in the screen (or the window's size), then raises GlobalLayout.</summary>
        internal void PerformLayout()
        {
            layoutScheduled = false;
            var metrics = ActivityThread.Resources.DisplayMetrics;
            MeasureSpec Offer(int size, int screen) => size >= 0 ? MeasureSpec.Exact(Math.Min(size, screen))
                : size == ViewGroup.LayoutParams.MatchParent || Owner is Activity ? MeasureSpec.Exact(screen) : new MeasureSpec(screen, MeasureMode.AtMost);
            Decor.Measure(Offer(Attributes.Width, metrics.WidthPixels), Offer(Attributes.Height, metrics.HeightPixels));
            Decor.Layout(0, 0);
            Observer.DispatchGlobalLayout();
        }
    }

    #endregion

    #region ContextThemeWrapper

    /// <summary>A context with its own theme (a style resource).</summary>
    public class ContextThemeWrapper : ContextWrapper
    {
        int themeResId;
        Resources.Theme theme;

        public ContextThemeWrapper() : base(null)
        {
        }

        public ContextThemeWrapper(Context baseContext, int themeResId) : base(baseContext)
        {
            this.themeResId = themeResId;
        }

        protected ContextThemeWrapper(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public int ThemeResId => themeResId;

        public virtual void SetTheme(int resId)
        {
            themeResId = resId;
            theme = null;
        }

        public override Resources.Theme Theme => themeResId == 0 ? base.Theme : theme ??= new Resources.Theme(Resources, themeResId);
    }

    #endregion

    #region LayoutInflater

    /// <summary>
    /// Creates views from layout XML (&lt;output&gt;/Resources/layout/&lt;name&gt;.xml): each element's class is found by
    /// its name (a short name in Android.Widget / Android.Views / Android.Webkit / AndroidX and other libraries,
    /// or a full name such as the app's own controls) and made through its (Context, IAttributeSet) constructor.
    /// </summary>
    public class LayoutInflater : Java.Lang.Object
    {
        static readonly string[] shortNamePrefixes = { "Android.Widget.", "Android.Views.", "Android.Webkit." };
        static readonly Dictionary<string, Type> viewTypes = new Dictionary<string, Type>(StringComparer.Ordinal);

        LayoutInflater(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        /// <summary>
        /// This returns a new inflater on each call, while Android returns the context's own
        /// inflater service.
        /// </summary>
        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        /// <summary>Inflates the layout; attached to root when attachToRoot (then root is returned).</summary>
        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var resources = Context.Resources;
            string path = resources.Table.GetFile(resource);
            if (path == null || !resources.Table.TryGetName(resource, out var type, out var name) || type != "layout")
                throw new Resources.NotFoundException(resource);
            // The layout XML is read from its file on every inflation, whereas Android inflates
            // compiled binary XML from the package.
            var document = XDocument.Load(path, LoadOptions.SetLineInfo);
            var element = document.Root;
            if (element.Name.LocalName == "merge")
            {
                if (root == null || !attachToRoot)
                    throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                InflateChildren(element, root, path);
                return root;
            }
            var view = CreateView(element, path);
            var parameters = root?.GenerateLayoutParams(Attributes(element, path));
            InflateChildren(element, view, path);
            view.FinishInflate();
            if (root != null && attachToRoot)
            {
                root.AddView(view, parameters);
                return root;
            }
            if (parameters != null)
                view.LayoutParameters = parameters;
            return view;
        }

        void InflateChildren(XElement parent, View parentView, string path)
        {
            foreach (var element in parent.Elements())
            {
                // The parent is asked for focus at once, before its later siblings are inflated;
                // Android waits until all of the parent's children are in place.
                if (element.Name.LocalName == "requestFocus")
                {
                    parentView.RequestFocus();
                    continue;
                }
                if (!(parentView is ViewGroup group))
                    throw new InflateException($"{Position(element, path)}: {parentView.GetType().Name} cannot hold child views");
                if (element.Name.LocalName == "include")
                {
                    // Only the id and the layout size are taken from the include element, while
                    // Android also applies its android:visibility.
                    string layout = (string)element.Attribute("layout");
                    int layoutId = Context.Resources.Table.GetIdOfReference(layout);
                    var included = Inflate(layoutId, group, false);
                    var attributes = Attributes(element, path);
                    int id = Context.Resources.Table.GetIdOfReference(attributes.GetAttributeValue(LayoutAttributes.AndroidNamespace, "id"));
                    if (id != 0)
                        included.Id = id;
                    // Android uses the include's layout params only when both layout_width and
                    // layout_height are set. Here layout_width alone is enough, and a missing
                    // height becomes wrap_content.
                    if (attributes.GetAttributeValue(LayoutAttributes.AndroidNamespace, "layout_width") != null)
                        included.LayoutParameters = group.GenerateLayoutParams(attributes);
                    group.AddView(included);
                    continue;
                }
                var view = CreateView(element, path);
                var parameters = group.GenerateLayoutParams(Attributes(element, path));
                InflateChildren(element, view, path);
                view.FinishInflate();
                group.AddView(view, parameters);
            }
        }

        static IAttributeSet Attributes(XElement element, string path) =>
            new LayoutAttributes(element.Attributes().Where(attribute => !attribute.IsNamespaceDeclaration)
                .Select(attribute => (attribute.Name.NamespaceName, attribute.Name.LocalName, attribute.Value)), Position(element, path));

        static string Position(XElement element, string path) =>
            $"{System.IO.Path.GetFileName(path)} line #{((System.Xml.IXmlLineInfo)element).LineNumber}: <{element.Name.LocalName}>";

        View CreateView(XElement element, string path)
        {
            string name = element.Name.LocalName == "view" ? (string)element.Attribute("class") : element.Name.LocalName;
            Type type = FindViewType(name) ?? throw new InflateException($"{Position(element, path)}: Error inflating class {name}");
            var constructor = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) })
                ?? throw new InflateException($"{Position(element, path)}: {type.FullName} has no (Context, IAttributeSet) constructor");
            try
            {
                return (View)constructor.Invoke(new object[] { Context, Attributes(element, path) });
            }
            catch (TargetInvocationException exception)
            {
                throw new InflateException($"{Position(element, path)}: Error inflating class {name}", exception.InnerException);
            }
        }

        /// <summary>
        /// The view class for an element name: a full name matched without regard to case (Java package names
        /// are lower case), else the short (last) name, preferring Android.Widget, Android.Views, Android.Webkit.
        /// </summary>
        internal static Type FindViewType(string name)
        {
            lock (viewTypes)
            {
                if (viewTypes.TryGetValue(name, out var cached))
                    return cached;
                var candidates = AppDomain.CurrentDomain.GetAssemblies()
                    .Where(assembly => !assembly.IsDynamic)
                    .SelectMany(assembly => { try { return assembly.GetTypes(); } catch (ReflectionTypeLoadException exception) { return exception.Types.Where(type => type != null).ToArray(); } })
                    .Where(type => typeof(View).IsAssignableFrom(type) && !type.IsAbstract && !type.IsGenericTypeDefinition && type.FullName != null)
                    .ToList();
                Type found;
                if (name.Contains('.'))
                {
                    found = candidates.FirstOrDefault(type => type.FullName == name)
                        ?? candidates.FirstOrDefault(type => string.Equals(type.FullName, name, StringComparison.OrdinalIgnoreCase))
                        ?? candidates.FirstOrDefault(type => type.Name == name.Substring(name.LastIndexOf('.') + 1) && name.EndsWith(type.Namespace.Split('.').Last().ToLowerInvariant() + "." + type.Name, StringComparison.OrdinalIgnoreCase));
                }
                else
                {
                    // For a name without a dot, Android tries only its android.widget,
                    // android.webkit, android.app and android.view packages and fails otherwise.
                    // This also accepts any view class with that short name, AndroidX ones first.
                    found = shortNamePrefixes.Select(prefix => candidates.FirstOrDefault(type => type.FullName == prefix + name)).FirstOrDefault(type => type != null)
                        ?? candidates.Where(type => type.Name == name).OrderBy(type => type.Namespace.StartsWith("AndroidX", StringComparison.Ordinal) ? 0 : 1).FirstOrDefault();
                }
                if (found != null)
                    viewTypes[name] = found;
                return found;
            }
        }
    }

    public class InflateException : Android.Util.AndroidRuntimeException
    {
        public InflateException(string message) : base(message)
        {
        }

        public InflateException(string message, Exception innerException) : this(message + ": " + innerException?.Message)
        {
            Cause = innerException;
        }

        public Exception Cause { get; }
    }

    #endregion
}
