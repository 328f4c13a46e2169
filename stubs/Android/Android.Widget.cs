// Stand-in for Android.Widget (Mono.Android): text, image, layout, list and popup widgets. They keep their
// state (text, hint, colours, checked, selection, children) and draw nothing; lists create and bind every
// item when the adapter is set or notified, so the items are children in the view tree.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    #region TextView

    /// <summary>Shows (and for EditText, edits) text; setting the text runs the text watchers.</summary>
    public class TextView : View
    {
        readonly List<ITextWatcher> watchers = new List<ITextWatcher>();
        Java.Lang.ICharSequence text = new Java.Lang.String(string.Empty);
        IInputFilter[] filters = new IInputFilter[0];

        public TextView(Context context) : base(context)
        {
        }

        public TextView(Context context, IAttributeSet attrs) : this(context, attrs, 0, 0)
        {
        }

        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0)
        {
        }

        /// <summary>Reads text, hint, textSize, textColor, gravity, inputType, maxLines, maxLength from the XML element.</summary>
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            // Only the attributes read below take effect in this stub; others that Android's
            // TextView reads from the element, such as textStyle or fontFamily, are ignored.
            if (attrs == null)
                return;
            var table = Resources.Table;
            string Android(string name) => attrs.GetAttributeValue(LayoutAttributes.AndroidNamespace, name);
            if (Android("maxLength") is string maxLength)
                filters = new IInputFilter[] { new InputFilterLengthFilter(int.Parse(maxLength)) };
            if (Android("text") is string value)
                text = new Java.Lang.String(table.ResolveValue(value));
            if (Android("hint") is string hint)
                Hint = table.ResolveValue(hint);
            if (Android("textSize") is string size)
                TextSize = table.ParseDimension(size, Resources.DisplayMetrics) / Resources.DisplayMetrics.ScaledDensity;
            // Only a value that resolves to a literal # colour is used; a colour state list
            // resource, which Android accepts for textColor, leaves the default colour in this
            // stub.
            if (Android("textColor") is string color && table.ResolveValue(color) is string resolved && resolved.StartsWith("#", StringComparison.Ordinal))
                CurrentTextColor = Color.ParseColor(resolved);
            if (Android("gravity") is string gravity)
                Gravity = ParseGravity(gravity);
            if (Android("maxLines") is string maxLines)
                MaxLines = int.Parse(maxLines);
            if (Android("singleLine") == "true" || Android("lines") == "1")
                MaxLines = 1;
            if (Android("inputType") is string inputType)
                InputType = inputType.Split('|').Aggregate(InputTypes.Null, (result, part) => result | ParseInputType(part.Trim()));
        }

        public TextView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// A part not listed, such as fill or clip_vertical, adds nothing in this stub, whereas
        /// Android maps every documented gravity value.
        /// </summary>
        internal static GravityFlags ParseGravity(string value) => value.Split('|').Aggregate(GravityFlags.NoGravity, (result, part) => result | part.Trim() switch
        {
            "center" => GravityFlags.Center,
            "center_vertical" => GravityFlags.CenterVertical,
            "center_horizontal" => GravityFlags.CenterHorizontal,
            "top" => GravityFlags.Top,
            "bottom" => GravityFlags.Bottom,
            "left" => GravityFlags.Left,
            "right" => GravityFlags.Right,
            "start" => GravityFlags.Start,
            "end" => GravityFlags.End,
            _ => GravityFlags.NoGravity,
        });

        /// <summary>
        /// Values not listed, such as textMultiLine or numberDecimal, give no flags in this stub,
        /// unlike Android, which maps each inputType constant.
        /// </summary>
        static InputTypes ParseInputType(string value) => value switch
        {
            "text" => InputTypes.ClassText,
            "number" => InputTypes.ClassNumber,
            "phone" => InputTypes.ClassPhone,
            "textEmailAddress" => InputTypes.ClassText | InputTypes.TextVariationEmailAddress,
            "textPassword" => InputTypes.ClassText | InputTypes.TextVariationPassword,
            "numberPassword" => InputTypes.ClassNumber | InputTypes.NumberVariationPassword,
            "textNoSuggestions" => InputTypes.ClassText | InputTypes.TextFlagNoSuggestions,
            _ => InputTypes.Null,
        };

        #region Text

        /// <summary>The text; setting it (after the input filters) runs BeforeTextChanged, TextChanged, AfterTextChanged and the watchers.</summary>
        public string Text
        {
            get => text.ToString();
            set => TextFormatted = new Java.Lang.String(value ?? string.Empty);
        }

        public Java.Lang.ICharSequence TextFormatted
        {
            get => text;
            set => SetText(value ?? new Java.Lang.String(string.Empty));
        }

        void SetText(Java.Lang.ICharSequence value)
        {
            string old = text.ToString();
            string newText = value.ToString();
            foreach (var filter in filters)
            {
                var filtered = filter.FilterFormatted(value, 0, newText.Length, new SpannableString(string.Empty), 0, 0);
                if (filtered != null)
                {
                    value = filtered;
                    newText = filtered.ToString();
                }
            }
            var oldSequence = new Java.Lang.String(old);
            foreach (var watcher in watchers.ToList())
                watcher.BeforeTextChanged(oldSequence, 0, old.Length, newText.Length);
            BeforeTextChanged?.Invoke(this, new TextChangedEventArgs(oldSequence, 0, old.Length, newText.Length));
            text = value;
            foreach (var watcher in watchers.ToList())
                watcher.OnTextChanged(value, 0, old.Length, newText.Length);
            TextChanged?.Invoke(this, new TextChangedEventArgs(value, 0, old.Length, newText.Length));
            var editable = new Editable(this);
            foreach (var watcher in watchers.ToList())
                watcher.AfterTextChanged(editable);
            AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(editable));
            RequestLayout();
        }

        public int Length() => text.Length();

        public string Hint { get; set; }

        public Java.Lang.ICharSequence HintFormatted
        {
            get => Hint == null ? null : new Java.Lang.String(Hint);
            set => Hint = value?.ToString();
        }

        public void AddTextChangedListener(ITextWatcher watcher) => watchers.Add(watcher);

        public void RemoveTextChangedListener(ITextWatcher watcher) => watchers.Remove(watcher);

        public void SetFilters(IInputFilter[] inputFilters) => filters = inputFilters ?? new IInputFilter[0];

        public IInputFilter[] GetFilters() => filters;

        public event EventHandler<TextChangedEventArgs> BeforeTextChanged;
        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;
        public event EventHandler<EditorActionEventArgs> EditorAction;

        /// <summary>The keyboard's action key (done, next...) pressed in this view; unhandled, it closes the keyboard.</summary>
        public void OnEditorAction(Android.Views.InputMethods.ImeAction actionCode)
        {
            var handler = EditorAction;
            var args = new EditorActionEventArgs(true, actionCode, null);
            handler?.Invoke(this, args);
            // In this stub any action that no handler takes closes the keyboard; Android's
            // TextView does that for Done but moves focus to the next field for Next.
            if (handler == null || !args.Handled)
                (Context.GetSystemService(Context.InputMethodService) as Android.Views.InputMethods.InputMethodManager)?.HideSoftInputFromWindow(WindowToken, Android.Views.InputMethods.HideSoftInputFlags.None);
        }

        #endregion

        #region Appearance

        public Typeface Typeface { get; set; } = Typeface.Default;

        InputTypes inputType;

        /// <summary>As on Android, a password input type hides the text (PasswordTransformationMethod); another shows it again.</summary>
        public virtual InputTypes InputType
        {
            get => inputType;
            set
            {
                inputType = value;
                bool isPassword = (value & InputTypes.TextVariationVisiblePassword) == InputTypes.TextVariationPassword || value == (InputTypes.ClassNumber | InputTypes.NumberVariationPassword);
                if (isPassword)
                    TransformationMethod = new PasswordTransformationMethod();
                else if (TransformationMethod is PasswordTransformationMethod)
                    TransformationMethod = null;
            }
        }

        public GravityFlags Gravity { get; set; } = GravityFlags.Top | GravityFlags.Start;

        public TextUtils.TruncateAt Ellipsize { get; set; }

        public ITransformationMethod TransformationMethod { get; set; }

        /// <summary>
        /// Both default colours are fixed in this stub; Android takes them from the theme.
        /// </summary>
        public Color CurrentTextColor { get; private set; } = Color.Black;

        public Color CurrentHintTextColor { get; private set; } = Color.Gray;

        /// <summary>The text size in scaled pixels (sp).</summary>
        public float TextSize { get; set; } = 14;

        public int MaxLines { get; set; } = int.MaxValue;

        public void SetTextColor(Color color) => CurrentTextColor = color;

        public void SetHintTextColor(Color color) => CurrentHintTextColor = color;

        public void SetTextSize(ComplexUnitType unit, float size) =>
            TextSize = TypedValue.ApplyDimension(unit, size, Resources.DisplayMetrics) / Resources.DisplayMetrics.ScaledDensity;

        public void SetTypeface(Typeface typeface, TypefaceStyle style) => Typeface = Typeface.Create(typeface, style);

        public void SetSingleLine() => SetSingleLine(true);

        public void SetSingleLine(bool singleLine) => MaxLines = singleLine ? 1 : int.MaxValue;

        public void SetMaxLines(int maxLines) => MaxLines = maxLines;

        /// <summary>The text's size: about 0.55 em a character, 1.2 em a line, wrapped at the offered width.</summary>
        internal override (int Width, int Height) OnMeasure(MeasureSpec width, MeasureSpec height)
        {
            // Typeface, Ellipsize and TransformationMethod do not change the size in this stub,
            // unlike Android, which measures the laid-out glyphs of the actual font.
            float pixels = TextSize * Resources.DisplayMetrics.ScaledDensity;
            string shown = string.IsNullOrEmpty(Text) ? Hint ?? string.Empty : Text;
            int charWidth = Math.Max(1, (int)(pixels * 0.55f));
            int inner = width.Mode == MeasureMode.Unspecified ? 0 : Math.Max(1, width.Size - PaddingLeft - PaddingRight);
            var lines = shown.Split('\n');
            int count = lines.Sum(line => Math.Max(1, inner > 0 ? (int)Math.Ceiling(line.Length * charWidth / (double)inner) : 1));
            int longest = lines.Max(line => line.Length) * charWidth;
            return (width.Resolve((inner > 0 ? Math.Min(longest, inner) : longest) + PaddingLeft + PaddingRight),
                height.Resolve((int)(Math.Min(count, MaxLines) * pixels * 1.2f) + PaddingTop + PaddingBottom));
        }

        #endregion

        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, Android.Views.InputMethods.ImeAction actionId, KeyEvent e)
            {
                Handled = handled;
                ActionId = actionId;
                Event = e;
            }

            public bool Handled { get; set; }
            public Android.Views.InputMethods.ImeAction ActionId { get; }
            public KeyEvent Event { get; }
        }

        /// <summary>The editable text handed to AfterTextChanged: the text view's current text.</summary>
        sealed class Editable : Java.Lang.Object, IEditable
        {
            readonly TextView owner;

            public Editable(TextView owner)
            {
                this.owner = owner;
            }

            public int Length() => owner.Text.Length;

            public char CharAt(int index) => owner.Text[index];

            public override string ToString() => owner.Text;

            public void Clear() => owner.Text = string.Empty;

            public IEditable Append(string value)
            {
                owner.Text += value;
                return this;
            }

            public IEditable Replace(int start, int end, string value)
            {
                string current = owner.Text;
                owner.Text = current.Substring(0, start) + value + current.Substring(end);
                return this;
            }
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
            Focusable = true;
        }

        public EditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Focusable = true;
        }

        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Focusable = true;
        }

        public EditText(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Focusable = true;
        }

        public EditText(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public int SelectionStart { get; private set; }

        /// <summary>
        /// The selection is always a single cursor in this stub, and there is no two-argument
        /// SetSelection; Android keeps separate start and end positions.
        /// </summary>
        public int SelectionEnd => SelectionStart;

        public void SetSelection(int index)
        {
            if (index < 0 || index > Length())
                throw new Java.Lang.IndexOutOfBoundsException($"setSpan ({index} ... {index}) ends beyond length {Length()}");
            SelectionStart = index;
        }

        /// <summary>A tap on a text field focuses it and opens the keyboard.</summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            if (Enabled && e.Action == MotionEventActions.Up)
            {
                RequestFocus();
                (Context.GetSystemService(Context.InputMethodService) as Android.Views.InputMethods.InputMethodManager)?.ShowSoftInput(this, Android.Views.InputMethods.ShowFlags.Implicit);
                PerformClick();
            }
            return true;
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
            Clickable = true;
        }

        public Button(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Clickable = true;
        }

        public Button(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Clickable = true;
        }

        public Button(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Clickable = true;
        }

        public Button(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    /// <summary>A button with a checked state; a click toggles it and raises CheckedChange.</summary>
    public class CompoundButton : Button
    {
        bool isChecked;

        public CompoundButton(Context context) : base(context)
        {
        }

        public CompoundButton(Context context, IAttributeSet attrs) : this(context, attrs, 0, 0)
        {
        }

        public CompoundButton(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0)
        {
        }

        /// <summary>Reads android:checked from the XML element.</summary>
        public CompoundButton(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            isChecked = attrs?.GetAttributeValue(LayoutAttributes.AndroidNamespace, "checked") == "true";
        }

        public CompoundButton(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public virtual bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value)
                    return;
                isChecked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public virtual void Toggle() => Checked = !Checked;

        public override bool PerformClick()
        {
            Toggle();
            return base.PerformClick();
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked)
            {
                IsChecked = isChecked;
            }

            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context)
        {
        }

        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    #endregion

    #region ImageView

    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }

        public ImageView(Context context, IAttributeSet attrs) : this(context, attrs, 0, 0)
        {
        }

        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0)
        {
        }

        /// <summary>Reads android:src / app:srcCompat from the XML element.</summary>
        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            string source = attrs?.GetAttributeValue(LayoutAttributes.AndroidNamespace, "src") ?? attrs?.GetAttributeValue(LayoutAttributes.AppNamespace, "srcCompat");
            if (source != null)
                Drawable = ResolveDrawable(source);
        }

        public ImageView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Drawable Drawable { get; private set; }

        public bool AdjustViewBounds { get; private set; }

        public ColorFilter ColorFilter { get; private set; }

        public virtual void SetImageDrawable(Drawable drawable) => Drawable = drawable;

        public virtual void SetImageResource(int resId) => Drawable = resId == 0 ? null : Resources.GetDrawable(resId);

        /// <summary>
        /// The drawable made here does not hold the bitmap, so nothing of the image reaches
        /// Drawable; Android wraps the bitmap itself in the BitmapDrawable.
        /// </summary>
        public virtual void SetImageBitmap(Bitmap bitmap) => Drawable = bitmap == null ? null : new BitmapDrawable();

        public void SetAdjustViewBounds(bool adjustViewBounds) => AdjustViewBounds = adjustViewBounds;

        public void SetColorFilter(ColorFilter colorFilter) => ColorFilter = colorFilter;

        /// <summary>An image is 24 dp square (its drawable is not read) unless the layout says otherwise.</summary>
        internal override (int Width, int Height) OnMeasure(MeasureSpec width, MeasureSpec height)
        {
            int side = Drawable == null && Background == null ? 0 : (int)(24 * Resources.DisplayMetrics.Density);
            return (width.Resolve(side + PaddingLeft + PaddingRight), height.Resolve(side + PaddingTop + PaddingBottom));
        }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context)
        {
            Clickable = true;
        }

        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Clickable = true;
        }

        public ImageButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Clickable = true;
        }

        public ImageButton(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Clickable = true;
        }

        public ImageButton(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    #endregion

    #region Layouts

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        public FrameLayout(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Context, attrs);

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(int width, int height, GravityFlags gravity) : base(width, height)
            {
                Gravity = gravity;
            }

            public LayoutParams(Context context, IAttributeSet attrs) : base(context, attrs)
            {
                if (attrs?.GetAttributeValue(LayoutAttributes.AndroidNamespace, "layout_gravity") is string gravity)
                    Gravity = TextView.ParseGravity(gravity);
            }

            public GravityFlags Gravity { get; set; }
        }
    }

    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1,
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs) : this(context, attrs, 0, 0)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0)
        {
        }

        /// <summary>Reads android:orientation and android:gravity from the XML element.</summary>
        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            // android:weightSum is not read in this stub, though Android's LinearLayout reads it
            // from the element.
            if (attrs?.GetAttributeValue(LayoutAttributes.AndroidNamespace, "orientation") == "vertical")
                Orientation = Orientation.Vertical;
            if (attrs?.GetAttributeValue(LayoutAttributes.AndroidNamespace, "gravity") is string gravity)
                Gravity = TextView.ParseGravity(gravity);
        }

        public LinearLayout(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Orientation Orientation { get; set; }

        public GravityFlags Gravity { get; private set; }

        public float WeightSum { get; set; }

        public void SetGravity(GravityFlags gravity) => Gravity = gravity;

        internal override bool StacksVertically => Orientation == Orientation.Vertical;

        internal override bool StacksHorizontally => Orientation == Orientation.Horizontal;

        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Context, attrs);

        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => Orientation == Orientation.Horizontal
            ? new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent)
            : new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(int width, int height, float weight) : base(width, height)
            {
                Weight = weight;
            }

            public LayoutParams(ViewGroup.LayoutParams source) : base(source)
            {
            }

            public LayoutParams(Context context, IAttributeSet attrs) : base(context, attrs)
            {
                if (attrs?.GetAttributeValue(LayoutAttributes.AndroidNamespace, "layout_weight") is string weight)
                    Weight = float.Parse(weight, System.Globalization.CultureInfo.InvariantCulture);
                if (attrs?.GetAttributeValue(LayoutAttributes.AndroidNamespace, "layout_gravity") is string gravity)
                    Gravity = TextView.ParseGravity(gravity);
            }

            public float Weight { get; set; }

            public GravityFlags Gravity { get; set; } = (GravityFlags)(-1);
        }
    }

    public enum LayoutRules
    {
        LeftOf = 0,
        RightOf = 1,
        Above = 2,
        Below = 3,
        AlignBaseline = 4,
        AlignLeft = 5,
        AlignTop = 6,
        AlignRight = 7,
        AlignBottom = 8,
        AlignParentLeft = 9,
        AlignParentTop = 10,
        AlignParentRight = 11,
        AlignParentBottom = 12,
        CenterInParent = 13,
        CenterHorizontal = 14,
        CenterVertical = 15,
        StartOf = 16,
        EndOf = 17,
        AlignStart = 18,
        AlignEnd = 19,
        AlignParentStart = 20,
        AlignParentEnd = 21,
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context)
        {
        }

        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        public RelativeLayout(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Context, attrs);

        public new class LayoutParams : MarginLayoutParams
        {
            readonly Dictionary<LayoutRules, int> rules = new Dictionary<LayoutRules, int>();

            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(ViewGroup.LayoutParams source) : base(source)
            {
            }

            /// <summary>
            /// Rules such as layout_below or layout_alignParentTop are not read from the element in
            /// this stub, so Rules stays empty for inflated views; Android reads them.
            /// </summary>
            public LayoutParams(Context context, IAttributeSet attrs) : base(context, attrs)
            {
            }

            public IReadOnlyDictionary<LayoutRules, int> Rules => rules;

            public void AddRule(LayoutRules verb) => rules[verb] = -1;

            public void AddRule(LayoutRules verb, int subject) => rules[verb] = subject;

            public void RemoveRule(LayoutRules verb) => rules.Remove(verb);
        }
    }

    public class TableLayout : LinearLayout
    {
        public TableLayout(Context context) : base(context)
        {
            Orientation = Orientation.Vertical;
        }

        public TableLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Orientation = Orientation.Vertical;
        }

        public new class LayoutParams : LinearLayout.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(int width, int height, float weight) : base(width, height, weight)
            {
            }
        }
    }

    public class ScrollView : FrameLayout
    {
        internal override bool ScrollsVertically => true;

        public ScrollView(Context context) : base(context)
        {
        }

        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ScrollView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public ScrollView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        public ScrollView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    public class Space : View
    {
        public Space(Context context) : base(context)
        {
        }

        public Space(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context)
        {
        }

        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        public ProgressBar(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public ColorStateList IndeterminateTintList { get; set; }

        public bool Indeterminate { get; set; } = true;

        /// <summary>
        /// Progress is stored as given, with no clamping to Min and Max as Android's ProgressBar
        /// does, and none of these values are read from XML in this stub.
        /// </summary>
        public virtual int Progress { get; set; }

        public int Min { get; set; }

        public int Max { get; set; } = 100;
    }

    public abstract class AbsSeekBar : ProgressBar
    {
        protected AbsSeekBar(Context context) : base(context)
        {
        }

        protected AbsSeekBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected AbsSeekBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected AbsSeekBar(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        protected AbsSeekBar(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    /// <summary>A slider: the progress is kept between Min and Max; each change raises ProgressChanged.</summary>
    public class SeekBar : AbsSeekBar
    {
        int progress;

        public SeekBar(Context context) : base(context)
        {
        }

        public SeekBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public SeekBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public SeekBar(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        public SeekBar(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override int Progress
        {
            get => progress;
            set => SetProgress(value, false);
        }

        /// <summary>Host: the user's finger moves the thumb to a value (the change is from the user).</summary>
        public void Slide(int value) => SetProgress(value, true);

        void SetProgress(int value, bool fromUser)
        {
            int clamped = Math.Clamp(value, Min, Math.Max(Min, Max));
            if (clamped == progress)
                return;
            progress = clamped;
            ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(this, clamped, fromUser));
        }

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        public class ProgressChangedEventArgs : EventArgs
        {
            public ProgressChangedEventArgs(SeekBar seekBar, int progress, bool fromUser)
            {
                SeekBar = seekBar;
                Progress = progress;
                FromUser = fromUser;
            }

            public SeekBar SeekBar { get; }
            public int Progress { get; }
            public bool FromUser { get; }
        }
    }

    /// <summary>Shows one child at a time (the displayed child is visible, the others are gone).</summary>
    public class ViewAnimator : FrameLayout
    {
        int displayedChild;

        public ViewAnimator(Context context) : base(context)
        {
        }

        public ViewAnimator(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// These animations are only stored in this stub; changing the displayed child switches
        /// visibility at once, where Android plays them.
        /// </summary>
        public Android.Views.Animations.Animation InAnimation { get; set; }

        public Android.Views.Animations.Animation OutAnimation { get; set; }

        public int DisplayedChild
        {
            get => displayedChild;
            set
            {
                displayedChild = value >= ChildCount ? 0 : value < 0 ? ChildCount - 1 : value;
                for (int index = 0; index < ChildCount; index++)
                    GetChildAt(index).Visibility = index == displayedChild ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        public View CurrentView => GetChildAt(displayedChild);

        public void ShowNext() => DisplayedChild = displayedChild + 1;

        public void ShowPrevious() => DisplayedChild = displayedChild - 1;

        public override void AddView(View child, int index, ViewGroup.LayoutParams parameters)
        {
            base.AddView(child, index, parameters);
            child.Visibility = ChildCount == 1 ? ViewStates.Visible : ViewStates.Gone;
            if (index >= 0 && index <= displayedChild && ChildCount > 1)
                DisplayedChild = displayedChild + 1;
        }
    }

    public class ViewFlipper : ViewAnimator
    {
        public ViewFlipper(Context context) : base(context)
        {
        }

        public ViewFlipper(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    #endregion

    #region Adapters

    public interface IAdapter : Android.Runtime.IJavaObject
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public interface IListAdapter : IAdapter
    {
    }

    public interface ISpinnerAdapter : IAdapter
    {
        View GetDropDownView(int position, View convertView, ViewGroup parent);
    }

    /// <summary>Base of list and spinner adapters; NotifyDataSetChanged makes the lists showing it rebind.</summary>
    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        readonly List<Action> observers = new List<Action>();

        protected BaseAdapter()
        {
        }

        public abstract int Count { get; }

        public abstract Java.Lang.Object GetItem(int position);

        public abstract long GetItemId(int position);

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);

        public bool IsEmpty => Count == 0;

        public virtual void NotifyDataSetChanged()
        {
            foreach (var observer in observers.ToList())
                observer();
        }

        internal void RegisterObserver(Action observer) => observers.Add(observer);

        internal void UnregisterObserver(Action observer) => observers.Remove(observer);
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }

        public override Java.Lang.Object GetItem(int position) => this[position] as Java.Lang.Object;
    }

    /// <summary>An adapter over a list: each item's text (ToString) goes in a text view of the given layout.</summary>
    public class ArrayAdapter<T> : BaseAdapter<T>
    {
        readonly List<T> objects;
        readonly int resource;
        readonly int textViewResourceId;

        public ArrayAdapter(Context context, int resource, IList<T> objects) : this(context, resource, 0, objects)
        {
        }

        public ArrayAdapter(Context context, int resource, int textViewResourceId, IList<T> objects)
        {
            Context = context;
            this.resource = resource;
            this.textViewResourceId = textViewResourceId;
            this.objects = objects?.ToList() ?? new List<T>();
        }

        public Context Context { get; }

        public override int Count => objects.Count;

        public override T this[int position] => objects[position];

        public override long GetItemId(int position) => position;

        public void Add(T item)
        {
            objects.Add(item);
            NotifyDataSetChanged();
        }

        public void Clear()
        {
            objects.Clear();
            NotifyDataSetChanged();
        }

        public int GetPosition(T item) => objects.IndexOf(item);

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? LayoutInflater.From(Context).Inflate(resource, parent, false);
            var textView = textViewResourceId == 0 ? view as TextView : view.FindViewById<TextView>(textViewResourceId);
            if (textView == null)
                throw new Java.Lang.IllegalStateException("ArrayAdapter requires the resource ID to be a TextView");
            var item = objects[position];
            textView.Text = item?.ToString() ?? string.Empty;
            return view;
        }
    }

    /// <summary>A view whose children come from an adapter.</summary>
    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context) : base(context)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        internal void RaiseItemSelected(View view, int position, long id) => ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, view, position, id));

        /// <summary>Clicks the item at a position (a tap on that row).</summary>
        public bool PerformItemClick(View view, int position, long id)
        {
            var handler = ItemClick;
            if (handler == null)
                return false;
            handler(this, new ItemClickEventArgs(this, view, position, id));
            return true;
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
    }

    /// <summary>A list: every item of the adapter is created and bound as a child, again on each notify.</summary>
    public class ListView : AdapterView
    {
        IListAdapter adapter;

        public ListView(Context context) : base(context)
        {
        }

        public ListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        internal override bool StacksVertically => true;

        internal override bool ScrollsVertically => true;

        public int DividerHeight { get; set; }

        public Drawable Divider { get; set; }

        public IListAdapter Adapter
        {
            get => adapter;
            set
            {
                (adapter as BaseAdapter)?.UnregisterObserver(Rebind);
                adapter = value;
                (adapter as BaseAdapter)?.RegisterObserver(Rebind);
                Rebind();
            }
        }

        void Rebind()
        {
            RemoveAllViews();
            if (adapter == null)
                return;
            for (int position = 0; position < adapter.Count; position++)
            {
                // convertView is always null here, so adapters never receive a recycled row as
                // they do on Android.
                var item = adapter.GetView(position, null, this);
                // A view that already has another parent is detached first in this stub; Android's
                // addView throws IllegalStateException for such a child, so an adapter that hands
                // out a shared view fails there but not here.
                if (item.Parent is ViewGroup parent)
                    parent.RemoveView(item);
                AddView(item);
            }
        }
    }

    /// <summary>Base of spinners: a selection among the adapter's items.</summary>
    public abstract class AbsSpinner : AdapterView
    {
        ISpinnerAdapter adapter;
        int selectedItemPosition = -1;

        protected AbsSpinner(Context context) : base(context)
        {
        }

        protected AbsSpinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ISpinnerAdapter Adapter
        {
            get => adapter;
            set
            {
                (adapter as BaseAdapter)?.UnregisterObserver(Rebind);
                adapter = value;
                (adapter as BaseAdapter)?.RegisterObserver(Rebind);
                selectedItemPosition = -1;
                Rebind();
            }
        }

        public int SelectedItemPosition => selectedItemPosition;

        public Java.Lang.Object SelectedItem => selectedItemPosition < 0 ? null : adapter?.GetItem(selectedItemPosition);

        public View SelectedView => GetChildAt(0);

        /// <summary>Selects an item: the closed spinner shows it and ItemSelected follows on the main thread.</summary>
        public void SetSelection(int position)
        {
            if (adapter == null || position < 0 || position >= adapter.Count || position == selectedItemPosition)
                return;
            selectedItemPosition = position;
            ShowSelected();
            new Handler(Looper.MainLooper).Post(() => RaiseItemSelected(SelectedView, position, adapter.GetItemId(position)));
        }

        void Rebind()
        {
            if (adapter == null || adapter.Count == 0)
            {
                selectedItemPosition = -1;
                RemoveAllViews();
                return;
            }
            if (selectedItemPosition < 0 || selectedItemPosition >= adapter.Count)
                SetSelection(0);
            else
                ShowSelected();
        }

        void ShowSelected()
        {
            RemoveAllViews();
            AddView(adapter.GetView(selectedItemPosition, null, this));
        }

        /// <summary>The drop-down rows (as the open spinner would show them).</summary>
        public IList<View> GetDropDownViews()
        {
            var views = new List<View>();
            for (int position = 0; adapter != null && position < adapter.Count; position++)
                views.Add(adapter.GetDropDownView(position, null, this));
            return views;
        }
    }

    public class Spinner : AbsSpinner
    {
        public Spinner(Context context) : base(context)
        {
            Clickable = true;
        }

        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Clickable = true;
        }

        public string Prompt { get; set; }

        /// <summary>
        /// A tap opens the drop-down: a popup over the window with a row for each item; a tapped row is selected
        /// (ItemSelected follows) and the popup closes.
        /// </summary>
        public override bool PerformClick()
        {
            base.PerformClick();
            var list = new LinearLayout(Context) { Orientation = Orientation.Vertical };
            var popup = new PopupWindow(list, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent) { Focusable = true };
            var rows = GetDropDownViews();
            for (int position = 0; position < rows.Count; position++)
            {
                int selected = position;
                rows[position].Click += (sender, e) =>
                {
                    popup.Dismiss();
                    SetSelection(selected);
                };
                list.AddView(rows[position]);
            }
            popup.ShowAsDropDown(this);
            return true;
        }
    }

    #endregion

    #region Popups and toasts

    /// <summary>A floating window with a content view, shown over the current window until dismissed.</summary>
    public class PopupWindow : Java.Lang.Object
    {
        Window window;

        public PopupWindow(View contentView, int width, int height)
        {
            ContentView = contentView;
            Width = width;
            Height = height;
        }

        public PopupWindow(Context context)
        {
            Context = context;
        }

        Context Context { get; }

        public View ContentView { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public int AnimationStyle { get; set; }

        public bool Focusable { get; set; }

        public bool OutsideTouchable { get; set; }

        public Drawable Background { get; private set; }

        public bool IsShowing => window != null;

        public event EventHandler DismissEvent;

        public void SetBackgroundDrawable(Drawable background) => Background = background;

        /// <summary>
        /// x and y are ignored in this stub; Android moves the popup to them.
        /// </summary>
        public void Update(int x, int y, int width, int height)
        {
            Width = width;
            Height = height;
            window?.SetLayout(width, height);
        }

        /// <summary>
        /// gravity, x and y are ignored in this stub, and ShowAsDropDown takes nothing from the
        /// anchor's position, so the popup is not placed as Android would place it.
        /// </summary>
        public void ShowAtLocation(View parent, GravityFlags gravity, int x, int y)
        {
            if (window != null)
                return;
            window = new Window(ContentView.Context ?? Context, this);
            window.SetContentView(ContentView, new ViewGroup.LayoutParams(Width, Height));
            window.SetLayout(Width, Height);
            ActivityThread.AddWindow(window);
        }

        public void ShowAsDropDown(View anchor) => ShowAtLocation(anchor, GravityFlags.NoGravity, 0, 0);

        public void Dismiss()
        {
            if (window == null)
                return;
            ActivityThread.RemoveWindow(window);
            window.ContentParent.RemoveAllViews();
            window = null;
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>A menu shown next to an anchor view; each item is a row that can be tapped.</summary>
    public class PopupMenu : Java.Lang.Object
    {
        readonly Context context;
        readonly View anchor;
        IOnMenuItemClickListener listener;
        PopupWindow popup;

        public PopupMenu(Context context, View anchor)
        {
            this.context = context;
            this.anchor = anchor;
            Menu = new Android.Views.Menu();
        }

        public IMenu Menu { get; }

        public event EventHandler<DismissEventArgs> DismissEvent;

        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;

        public void SetOnMenuItemClickListener(IOnMenuItemClickListener menuItemClickListener) => listener = menuItemClickListener;

        /// <summary>Shows the items as rows (text views) in a popup window over the current window.</summary>
        public void Show()
        {
            if (popup != null)
                return;
            var list = new LinearLayout(context) { Orientation = Orientation.Vertical };
            for (int index = 0; index < Menu.Size(); index++)
            {
                var item = Menu.GetItem(index);
                var row = new TextView(context) { Text = item.TitleFormatted.ToString() };
                row.Click += (sender, e) => OnItemClicked(item);
                list.AddView(row);
            }
            popup = new PopupWindow(list, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            popup.DismissEvent += (sender, e) =>
            {
                popup = null;
                DismissEvent?.Invoke(this, new DismissEventArgs(this));
            };
            popup.ShowAsDropDown(anchor);
        }

        void OnItemClicked(IMenuItem item)
        {
            Dismiss();
            if (listener != null)
                listener.OnMenuItemClick(item);
            MenuItemClick?.Invoke(this, new MenuItemClickEventArgs(true, item));
        }

        public void Dismiss() => popup?.Dismiss();

        public interface IOnMenuItemClickListener : Android.Runtime.IJavaObject
        {
            bool OnMenuItemClick(IMenuItem item);
        }

        public class DismissEventArgs : EventArgs
        {
            public DismissEventArgs(PopupMenu menu)
            {
                Menu = menu;
            }

            public PopupMenu Menu { get; }
        }

        public class MenuItemClickEventArgs : EventArgs
        {
            public MenuItemClickEventArgs(bool handled, IMenuItem item)
            {
                Handled = handled;
                Item = item;
            }

            public bool Handled { get; set; }
            public IMenuItem Item { get; }
        }
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }

    /// <summary>A short message; shown toasts are kept by ActivityThread for the device host.</summary>
    public class Toast : Java.Lang.Object
    {
        Toast(Context context, string text, ToastLength duration)
        {
            Context = context;
            Text = text;
            Duration = duration;
        }

        public Context Context { get; }

        public string Text { get; }

        public ToastLength Duration { get; }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(context, text, duration);

        public void Show() => ActivityThread.ShowToast(this);
    }

    #endregion
}
