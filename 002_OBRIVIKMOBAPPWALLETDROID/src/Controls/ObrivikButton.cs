/*
 * Builds a rounded, tappable button row with an optional 16dp icon to the left of a text label,
 * styled from a colors service looked up through ServiceLocator. The constructors call Initialize,
 * which creates the child views, then reads any XML attributes into the fields, then paints once.
 * The Style, BaseColor, Drawable and Enabled setters all go through UpdateView, which stores the
 * three values and rebuilds the background, text color and icon tint together. A click runs
 * OnClickCommand at once and plays a fade-out and fade-in animation. The busy flag makes further
 * clicks do nothing until that animation ends.
 */
using Android.Content;
using Android.Util;
using Android.Widget;
using OBRIVIK.MOB.APP.WALLET.Services;
using Android.Graphics;
using System.Windows.Input;
using FFImageLoading.Svg.Platform;
using Android.Graphics.Drawables;
using AndroidX.VectorDrawable.Graphics.Drawable;
using System;
using Android.Content.Res;
using OBRIVIK.MOB.APP.WALLET.Enums;
using Android.Animation;
using Android.Views;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Controls
{
    /// <summary>
    /// Clase personalizada para la creación de botones en la app.
    /// </summary>
    public class ObrivikButton : LinearLayout
    {
        /// <summary>
        /// Resolved through ServiceLocator on every access, so each color read makes a fresh
        /// lookup.
        /// </summary>
        static IColorsService ColorsService
        {
            get => OBRIVIK.MOB.APP.WALLET.Services.ServiceLocator.Get<IColorsService>();
        }

        /// <summary>
        /// Set on a click and cleared when the fade animation ends; while it is true, clicks are
        /// ignored.
        /// </summary>
        bool busy;
        ButtonStyle style;
        Color baseColor;
        /// <summary>
        /// Fill used only by the Clear style; it stays transparent unless the bg_from_service
        /// attribute sets it.
        /// </summary>
        Color background = Color.Transparent;
        Drawable drawable;
        ImageView imageView;

        /// <summary>
        /// TextView where the text of the button is displayed
        /// </summary>
        public TextView TextView { get; private set; }
        /// <summary>
        /// Text to be displayed in the button
        /// </summary>
        public string Text
        {
            get => TextView.Text;
            set => TextView.Text = value;
        }
        /// <summary>
        /// Style to paint the button
        /// </summary>
        public ButtonStyle Style
        {
            get => style;
            // Passing the other two current values lets one property change while UpdateView
            // repaints the whole button.
            set => UpdateView(value, baseColor, drawable);
        }
        /// <summary>
        /// Base color of the button. App's custom variable colors are preffered
        /// </summary>
        public Color BaseColor
        {
            get => baseColor;
            set => UpdateView(style, value, drawable);
        }

        public Drawable Drawable
        {
            get => drawable;
            set => UpdateView(style, baseColor, value);
        }

        public ICommand OnClickCommand { get; set; }

        /// <summary>
        /// Hides the base property so that enabling or disabling also repaints in the disabled
        /// color. A call through a base-typed reference reaches base.Enabled directly and skips the
        /// repaint.
        /// </summary>
        public new bool Enabled
        {
            get => base.Enabled;
            set
            {
                base.Enabled = value;
                UpdateView(style, baseColor, drawable);
            }
        }

        public ObrivikButton(Context context) : base(context)
        {
            Initialize(null);
        }
        public ObrivikButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(attrs);
        }
        public ObrivikButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Initialize(attrs);
        }
        public ObrivikButton(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Initialize(attrs);
        }
        public ObrivikButton(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Initialize(null);
        }

        /// <summary>
        /// InitView must run first, because reading the attributes can set Text, and Text needs
        /// TextView to exist. The final UpdateView paints once with whatever the attributes left in
        /// the fields.
        /// </summary>
        private void Initialize(IAttributeSet attrs)
        {
            InitView();
            if (!(attrs is null))
            {
                TypedArray array = Context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.ObrivikButton, 0, 0);
                if (!(array is null))
                {
                    try
                    {
                        ValidationsResource(array);
                    }
                    finally
                    {
                        // Recycle runs in finally, so the TypedArray is released even if reading
                        // an attribute throws.
                        array.Recycle();
                    }
                }
            }
            UpdateView(style, baseColor, drawable);
        }

        /// <summary>
        /// Each attribute is optional. A missing or empty key leaves the default that InitView or
        /// the field initializer set.
        /// </summary>
        private void ValidationsResource(TypedArray array)
        {
            var tFs = array.GetString(Resource.Styleable.ObrivikButton_text_from_service);
            if (!(tFs is null) && !string.IsNullOrEmpty(tFs))
            {
                // The attribute holds a key into the strings service, not the text to show.
                Text = OBRIVIK.MOB.APP.WALLET.Services.ServiceLocator.Get<IStringsService>().GetValue(tFs);
            }
            // If the style attribute is missing, this reads 0, which becomes whichever ButtonStyle
            // member has value 0.
            style = (ButtonStyle)array.GetInteger(Resource.Styleable.ObrivikButton_style, 0);
            var drawableResourceId = array.GetResourceId(Resource.Styleable.ObrivikButton_drawable, 0);

            // GetResourceId returns 0 when the attribute is absent, so no drawable is loaded then.
            if (drawableResourceId > 0)
            {
                drawable = drawableResourceId.GetDrawable();
            }

            var colorFS = array.GetString(Resource.Styleable.ObrivikButton_color_from_service);
            if (!(colorFS is null) && !string.IsNullOrEmpty(colorFS))
            {
                baseColor = ColorsService.GetValue(colorFS).ToColor();
            }

            var backgroundFS = array.GetString(Resource.Styleable.ObrivikButton_bg_from_service);
            if (!(backgroundFS is null) && !string.IsNullOrEmpty(backgroundFS))
            {
                background = ColorsService.GetValue(backgroundFS).ToColor();
            }
        }

        void InitView()
        {
            // Default base color. An XML color_from_service value can replace it later in
            // ValidationsResource.
            baseColor = ColorsService.ComplementaryLighten20.ToColor();
            // -1 gives a width that matches the parent, with a height of 50dp converted to pixels.
            this.SetLayoutParams(-1, 50.DpsToPixels(Context));
            Orientation = Orientation.Horizontal;
            SetGravity(GravityFlags.Center);
            // The image view is added before the text view, so the icon sits to the left of the
            // label in the horizontal row.
            InitImageView();
            InitTextView();
            Click += OnClick;
        }
        void InitTextView()
        {
            TextView = new TextView(Context);
            TextView.SetLinearLayoutParameters(-2);
            TextView.Gravity = GravityFlags.Center;
            TextView.SetPadding(0, 0, 0, 2, Context);
            TextView.SetFont(Resource.Font.montserrat_regular, 16);
            TextView.TextAlignment = TextAlignment.Center;
            this.AddView(TextView);
        }
        void InitImageView()
        {
            imageView = new ImageView(Context);
            imageView.SetAdjustViewBounds(true);
            // Fixed 16dp square, with an 8dp right margin that separates the icon from the text.
            imageView.LayoutParameters = new LayoutParams(16.DpsToPixels(Context), 16.DpsToPixels(Context))
            {
                RightMargin = 8.DpsToPixels(Context)
            };
            this.AddView(imageView);
        }

        /// <summary>
        /// The command runs before the animation starts, and it runs only once per animation cycle.
        /// </summary>
        void OnClick(object sender, EventArgs eventArgs)
        {
            if (!busy)
            {
                busy = true;
                OnClickCommand?.Execute(null);
                var halfOpacity = ObjectAnimator.OfFloat(this, "alpha", Alpha, 0.5f);
                var opaque = ObjectAnimator.OfFloat(this, "alpha", 0.5f, 1);
                var animatorSet = new AnimatorSet();
                // AnimatorSet.SetDuration applies to each child animator, so the two 300 ms fades
                // run for about 600 ms in total.
                animatorSet.SetDuration(300);
                animatorSet.AnimationEnd += (s, e) => busy = false;
                // Plays opaque after halfOpacity: alpha goes from its current value down to 0.5,
                // then from 0.5 back up to 1.
                animatorSet.Play(opaque).After(halfOpacity);
                animatorSet.Start();
            }
        }
        /// <summary>
        /// The parameters shadow the fields and are stored first, so GetBaseOrBaseDefaultColor and
        /// later reads see the new values. Every style other than Clear and Link gets a fill and
        /// border in the base color with white text. Clear uses the background field as fill, with
        /// the base color for border and text. Link is fully transparent, with base-colored text at
        /// 16sp.
        /// </summary>
        void UpdateView(ButtonStyle style, Color baseColor, Drawable drawable)
        {
            this.style = style;
            this.baseColor = baseColor;
            this.drawable = drawable;
            var borderColor = GetBaseOrBaseDefaultColor();
            var backgroundColor = GetBaseOrBaseDefaultColor();
            if (style == ButtonStyle.Clear)
            {
                borderColor = GetBaseOrBaseDefaultColor();
                backgroundColor = background;
                TextView.SetTextColor(GetBaseOrBaseDefaultColor());
            }
            else if (style == ButtonStyle.Link)
            {
                borderColor = Color.Transparent;
                backgroundColor = Color.Transparent;
                TextView.SetTextColor(GetBaseOrBaseDefaultColor());
                TextView.SetTextSize(ComplexUnitType.Sp, 16);
            }
            else
            {
                TextView.SetTextColor(ColorsService.White.ToColor());
            }

            var backgroundDrawable = new GradientDrawable();
            // A 25dp corner radius on a 50dp-tall button rounds each end into a half circle.
            backgroundDrawable.SetCornerRadius(25.DpsToPixels(Context));
            backgroundDrawable.SetColor(Android.Content.Res.ColorStateList.ValueOf(backgroundColor));
            backgroundDrawable.SetStroke(1.DpsToPixels(Context), Android.Content.Res.ColorStateList.ValueOf(borderColor));
            Background = backgroundDrawable;
            // Gone rather than Invisible, so the icon and its 8dp margin take no space and the
            // text stays centered.
            if (drawable is null)
            {
                imageView.Visibility = ViewStates.Gone;
                return;
            }

            imageView.Visibility = ViewStates.Visible;
            // The icon is tinted BaseLighten80 on Primary buttons and in the base or disabled
            // color on all others.
            imageView.SetImageDrawable(drawable.WithTint(style != ButtonStyle.Primary ? GetBaseOrBaseDefaultColor() : ColorsService.BaseLighten80.ToColor()));
        }

        /// <summary>
        /// For example, when Enabled is false, border, text and icon all use BaseLighten20 instead
        /// of BaseColor.
        /// </summary>
        Color GetBaseOrBaseDefaultColor()
        {
            return Enabled ? BaseColor : ColorsService.BaseLighten20.ToColor();
        }
    }
}
