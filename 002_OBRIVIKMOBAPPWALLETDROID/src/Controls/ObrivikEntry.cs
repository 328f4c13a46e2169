/*
 * A labelled text field built as a RelativeLayout with three parts: a bordered input row
 * (EditText, status icon and password eye), a floating placeholder and a fading error line. Each
 * focus change, text edit, Text assignment and Evaluate call runs UpdateView. UpdateView validates
 * when the field is unfocused, recomputes State, repaints the border and status icon, and raises
 * or lowers the placeholder. HasError, State and placeholderAnimated are the shared flags those
 * steps read and write. ShowError can force an error directly, and the next UpdateView that gains
 * focus or validates replaces it.
 */
using Android.Animation;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Widget;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Services;
using System;
using System.Text.RegularExpressions;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Controls
{
    public class ObrivikEntry : RelativeLayout
    {
        /// <summary>
        /// Duration in milliseconds shared by the error fade and every placeholder animation.
        /// </summary>
        private const int ANIM_DURATION = 300;

        private static IColorsService ColorsService => ServiceLocator.Get<IColorsService>();

        /// <summary>
        /// True while the placeholder sits in its raised, shrunk position. UpDownPlaceholder flips
        /// it and UpdateView reads it to pick the direction of the next move.
        /// </summary>
        private bool placeholderAnimated;
        private TextView placeholder;
        private TextView errorTextView;
        private LinearLayout inputLayout;
        private bool isPassword;
        private ImageView eyeImageView;
        private ImageView stateImageView;
        private EntryState state;
        /// <summary>
        /// errorColor and errorIcon are set only by ShowError when given a hex colour or icon name.
        /// ShowHideError clears both whenever the error is hidden, so they apply only to the
        /// current forced error.
        /// </summary>
        private Color? errorColor;
        private string errorIcon;

        public LinearLayout InputLayout => inputLayout;
        /// <summary>
        /// Set only through HandleState. StateChanged fires only when the value actually changes,
        /// so repeated UpdateView calls with the same outcome raise no event.
        /// </summary>
        public EntryState State
        {
            get { return state; }
            private set
            {
                if (state != value)
                {
                    state = value;
                    StateChanged?.Invoke(this, new EventArgs());
                }
            }
        }
        public EditText EditText { get; private set; }
        public Func<string, ControlValidation> Validation { get; set; }
        public bool HasError { get; private set; }
        /// <summary>
        /// Assigning text runs UpdateView, so a value set while unfocused is validated at once and
        /// the placeholder floats immediately.
        /// </summary>
        public string Text
        {
            get { return EditText.Text; }
            set
            {
                EditText.Text = value;
                UpdateView();
            }
        }
        public string Placeholder
        {
            get { return placeholder.Text; }
            set
            {
                placeholder.Text = value;
            }
        }

        /// <summary>
        /// Shows the eye button and switches the password input variation. The typeface is read
        /// first and restored after, because changing InputType to a password variation can swap
        /// the EditText to a different typeface.
        /// </summary>
        public bool IsPassword
        {
            get { return isPassword; }
            set
            {
                isPassword = value;
                eyeImageView.Visibility = isPassword ? ViewStates.Visible : ViewStates.Gone;
                var font = EditText.Typeface;
                EditText.InputType = isPassword ? InputTypes.ClassText | InputTypes.TextVariationPassword : InputTypes.ClassText;
                EditText.Typeface = font;
            }
        }
        /// <summary>
        /// Writes straight to the EditText without touching isPassword or the eye. Setting exactly
        /// ClassText plus TextVariationEmailAddress here turns on whitespace stripping in
        /// OnAfterTextChanged.
        /// </summary>
        public InputTypes InputType
        {
            get { return EditText.InputType; }
            set { EditText.InputType = value; }
        }
        /// <summary>
        /// When true, the placeholder fades to transparent in place instead of moving up when text
        /// or focus arrives.
        /// </summary>
        public bool HidePlaceHolder { get; set; } = false;
        /// <summary>
        /// When true, the Ok or Error status icon is never shown.
        /// </summary>
        public bool HideStatusView { get; set; } = false;
        public string Error => errorTextView.Text;

        public event EventHandler<EventArgs> StateChanged;
        public event EventHandler<TextChangedEventArgs> BeforeTextChanged;
        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler<TextView.EditorActionEventArgs> EditorAction;
        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;

        /// <summary>
        /// This hides the base property, so it only applies through an ObrivikEntry reference.
        /// Border colours refresh on the next UpdateView, not here.
        /// </summary>
        public new bool Enabled
        {
            get { return base.Enabled; }
            set
            {
                base.Enabled = value;
                EditText.Enabled = value;
            }
        }

        public ObrivikEntry(Context context) : base(context)
        {
            Initialize(null);
        }
        public ObrivikEntry(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(attrs);
        }
        public ObrivikEntry(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Initialize(attrs);
        }
        public ObrivikEntry(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Initialize(attrs);
        }
        public ObrivikEntry(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Initialize(null);
        }
        /// <summary>
        /// Builds the children in a fixed order. The placeholder must exist before InitError so the
        /// error line can be ruled below its generated Id.
        /// </summary>
        private void Initialize(IAttributeSet attrs)
        {
            InitPlaceholder();
            inputLayout = new LinearLayout(Context);
            inputLayout.SetRelativeLayoutParameters(ViewGroup.LayoutParams.MatchParent, Extensions.DpsToPixels(48, Context), LayoutRules.AlignTop);
            inputLayout.SetGravity(GravityFlags.CenterVertical);
            InitInput();
            inputLayout.AddView(EditText);
            InitStateImageView();
            inputLayout.AddView(stateImageView);
            InitEye();
            inputLayout.AddView(eyeImageView);
            InitError();
            // Raw pixel offsets, not dp: the row sits 50 px down to leave room for the raised
            // label, and the resting placeholder sits 20 px down. UpDownPlaceholder returns the
            // label to this same 20 when lowering it.
            inputLayout.TranslationY = 50;
            placeholder.TranslationY = 20;
            // Add order sets draw order, so the placeholder is drawn over the input row.
            AddView(inputLayout);
            AddView(placeholder);
            AddView(errorTextView);

            if (attrs != null)
            {
                // Attributes are read only after the children exist, because Text, Placeholder and
                // IsPassword write straight into them.
                var attributes = Context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.ObrivikEntry, 0, 0);
                if (attributes != null)
                {
                    try
                    {
                        // The attribute holds a key, not display text; the shown value comes from
                        // IStringsService. Setting Text here already runs UpdateView once.
                        var textFromService = attributes.GetString(Resource.Styleable.ObrivikEntry_text_from_service);
                        if (textFromService != null && !string.IsNullOrEmpty(textFromService))
                        {
                            Text = ServiceLocator.Get<IStringsService>().GetValue(textFromService);
                        }

                        var placeholderFromService = attributes.GetString(Resource.Styleable.ObrivikEntry_placeholder_from_service);
                        if (placeholderFromService != null && !string.IsNullOrEmpty(placeholderFromService))
                        {
                            Placeholder = ServiceLocator.Get<IStringsService>().GetValue(placeholderFromService);
                        }
                        IsPassword = attributes.GetBoolean(Resource.Styleable.ObrivikEntry_is_password, false);
                    }
                    finally
                    {
                        // Recycled in finally so the TypedArray is returned even if a service
                        // lookup throws.
                        attributes.Recycle();
                    }
                }
            }
            // This final pass sets the initial State, border and placeholder position even when no
            // attributes were supplied.
            UpdateView();
        }

        /// <summary>
        /// Switches to a compact layout with no floating title or error line. Offsets are cleared,
        /// the placeholder is made as tall as the 48 dp row so it overlays it, and the status icon
        /// is suppressed. Later placeholder moves only fade its colour.
        /// </summary>
        public void SetHideTitleError()
        {
            HideStatusView = true;
            HidePlaceHolder = true;
            inputLayout.TranslationY = 0;
            placeholder.TranslationY = 0;
            errorTextView.Visibility = ViewStates.Gone;
            placeholder.SetRelativeLayoutParameters(ViewGroup.LayoutParams.WrapContent, Extensions.DpsToPixels(48, Context), LayoutRules.AlignTop);
        }

        private void InitPlaceholder()
        {
            placeholder = new TextView(Context);
            placeholder.SetRelativeLayoutParameters(ViewGroup.LayoutParams.WrapContent, Extensions.DpsToPixels(68, Context), LayoutRules.AlignTop);
            placeholder.Id = View.GenerateViewId();
            placeholder.SetPadding(10, 0, Context);
            // Starts at 16 in the Base colour; UpDownPlaceholder animates both size and colour
            // from here.
            placeholder.SetFont(Resource.Font.montserrat_light, 16);
            placeholder.SetTextColor(ColorsService.Base.ToColor());
            placeholder.Gravity = GravityFlags.CenterVertical;
            placeholder.Clickable = false;
        }
        private void InitInput()
        {
            EditText = new EditText(Context);
            EditText.SetLinearLayoutParameters(ViewGroup.LayoutParams.MatchParent, Extensions.DpsToPixels(48, Context), 1);
            EditText.SetPadding(10, 5, 10, 5, Context);
            EditText.SetFont(Resource.Font.montserrat_light, 16);
            EditText.SetTextColor(ColorsService.Primary.ToColor());
            EditText.SetSingleLine();
            // The three text handlers are named methods rather than lambdas so OnAfterTextChanged
            // can detach and reattach them.
            EditText.BeforeTextChanged += OnBeforeTextChanged;
            EditText.TextChanged += OnTextChanged;
            // Forwarded through a lambda, so subscribers receive the inner EditText as sender, as
            // with the other forwarded events.
            EditText.EditorAction += (s, e) =>
            {
                EditorAction?.Invoke(s, e);
            };
            EditText.AfterTextChanged += OnAfterTextChanged;
            // Transparent so that only the rounded border SetBorder draws on inputLayout shows.
            EditText.Background = new ColorDrawable(Android.Graphics.Color.Transparent);
            // Gaining focus clears the error and raises the label; losing it validates and may
            // lower the label.
            EditText.FocusChange += (e, s) => UpdateView();
            EditText.SetCursorColor(ColorsService.Primary.ToColor());
        }
        private void OnBeforeTextChanged(object sender, TextChangedEventArgs eventArgs)
        {
            BeforeTextChanged?.Invoke(sender, eventArgs);
        }
        private void OnTextChanged(object sender, TextChangedEventArgs eventArgs)
        {
            TextChanged?.Invoke(sender, eventArgs);
        }
        private void OnAfterTextChanged(object sender, AfterTextChangedEventArgs eventArgs)
        {
            // For the email input type, whitespace is stripped: typing "a b@c" becomes "ab@c". The
            // handlers are detached first because assigning EditText.Text raises the text events
            // again and would re-enter this method.
            if (!string.IsNullOrEmpty(EditText.Text) && EditText.InputType == (InputTypes.ClassText | InputTypes.TextVariationEmailAddress))
            {
                EditText.BeforeTextChanged -= OnBeforeTextChanged;
                EditText.TextChanged -= OnTextChanged;
                EditText.AfterTextChanged -= OnAfterTextChanged;
                EditText.Text = Regex.Replace(EditText.Text, @"\s+", string.Empty);
                EditText.BeforeTextChanged += OnBeforeTextChanged;
                EditText.TextChanged += OnTextChanged;
                EditText.AfterTextChanged += OnAfterTextChanged;
                // Assigning Text moves the cursor, so it is put back at the end.
                EditText.SetSelection(EditText.Text.Length);
            }

            // Subscribers get the event after any stripping, and the view is refreshed last.
            AfterTextChanged?.Invoke(sender, eventArgs);
            UpdateView();
        }
        private void InitEye()
        {
            eyeImageView = new ImageView(Context)
            {
                Background = Extensions.GetDrawable(Resource.Drawable.ic_eye, ColorsService.BaseLighten20.ToColor()),
                LayoutParameters = new LinearLayout.LayoutParams(Extensions.DpsToPixels(24, Context), Extensions.DpsToPixels(24, Context))
                {
                    RightMargin = Extensions.DpsToPixels(10, Context)
                }
            };
            // Starts hidden; only IsPassword makes it visible. The BaseLighten20 tint marks the
            // masked state.
            eyeImageView.Click += OnEyeImageViewClicked;
            eyeImageView.Visibility = ViewStates.Gone;
        }
        private void InitStateImageView()
        {
            stateImageView = new ImageView(Context)
            {
                LayoutParameters = new LinearLayout.LayoutParams(Extensions.DpsToPixels(24, Context), Extensions.DpsToPixels(24, Context))
                {
                    RightMargin = Extensions.DpsToPixels(10, Context)
                }
            };
            // Only handleSuccessDrawable shows this, for the Ok or Error state.
            stateImageView.Visibility = ViewStates.Gone;
        }
        private void InitError()
        {
            errorTextView = new TextView(Context);
            errorTextView.SetRelativeLayoutParameters(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, LayoutRules.Below);
            if (errorTextView.LayoutParameters is RelativeLayout.LayoutParams errorLayoutParameters)
            {
                errorLayoutParameters.AddRule(LayoutRules.Below, placeholder.Id);
            }
            errorTextView.SetPadding(10, 0, 10, 10, Context);
            errorTextView.SetFont(Resource.Font.montserrat_light, 12);
            errorTextView.SetTextColor(ColorsService.Complementary.ToColor());
            errorTextView.Gravity = GravityFlags.Top;
            errorTextView.Clickable = false;
            // Starts fully transparent; ShowHideError fades it in and out instead of toggling
            // visibility.
            errorTextView.Alpha = 0f;
        }
        private void UpdateView()
        {
            // While focused, the error is cleared without validating, so feedback appears only
            // after the user leaves the field. When unfocused with text and a Validation delegate,
            // the validator decides between Ok and Error. When unfocused and empty, no validation
            // runs and HasError keeps its last value, so a shown error stays.
            bool isOk = false;
            if (EditText.HasFocus)
            {
                ShowHideError(false, string.Empty);
            }
            else if (CanApplyValidation())
            {
                ApplyValidation();
                isOk = !HasError;
            }

            HandleState(isOk);
            SetBorder();

            // The placeholder rises when it is down and the field has focus or text, and falls
            // only when it is up, empty and unfocused. Example: leaving a field holding "x" keeps
            // it raised, while clearing the text while unfocused lowers it.
            if (
                ((!placeholderAnimated && EditText.IsFocused) ||
                (!placeholderAnimated && !string.IsNullOrEmpty(EditText.Text)))
                ||
                (placeholderAnimated && string.IsNullOrEmpty(EditText.Text) && !EditText.IsFocused)
            )
            {
                UpDownPlaceholder();
            }
        }
        /// <summary>
        /// A failed result shows its Message and a passed one hides the error. State and border are
        /// not refreshed here; UpdateView does that after calling it.
        /// </summary>
        public void ApplyValidation()
        {
            var result = Validation(EditText.Text);
            if (!result.Validation)
            {
                ShowHideError(!result.Validation, result.Message);
            }
            else
            {
                HideError();
            }
        }

        /// <summary>
        /// Priority is Ok, then Error, then Focused or Default. isOk is true only when validation
        /// just passed, so a forced error keeps Error.
        /// </summary>
        private void HandleState(bool isOk)
        {
            if (isOk)
            {
                State = EntryState.Ok;
                return;
            }
            if (HasError)
            {
                State = EntryState.Error;
                return;
            }

            State = EditText.IsFocused ? EntryState.Focused : EntryState.Default;
        }

        /// <summary>
        /// True when the text as typed passes Validation, whether or not the field still has focus.
        /// </summary>
        public bool IsTextValid => CanApplyValidation() && Validation(EditText.Text).Validation;

        /// <summary>
        /// Empty text is never validated, so an empty field never reaches Ok through validation.
        /// </summary>
        private bool CanApplyValidation()
        {
            return !string.IsNullOrEmpty(EditText.Text) && Validation != null;
        }


        public void ShowError(string errorMessage)
        {
            ShowError(errorMessage, null, null);
        }
        /// <summary>
        /// The overrides are set before ShowHideError, which keeps them because hasError is true.
        /// State and border are then refreshed at once instead of waiting for UpdateView.
        /// </summary>
        public void ShowError(string errorMessage, string iconName, string hexColor)
        {
            errorIcon = string.IsNullOrEmpty(iconName) ? null : iconName;
            errorColor = !string.IsNullOrEmpty(hexColor) ? hexColor.ToColor() : (Color?)null;
            ShowHideError(true, errorMessage);
            HandleState(false);
            SetBorder();
        }
        public void ShowError()
        {
            // Puts the field in the Error state and border with an empty message.
            ShowError(string.Empty, null, null);
        }
        public void HideError()
        {
            ShowHideError(false, string.Empty);
        }
        /// <summary>
        /// Animates only when HasError changes; otherwise the message is swapped in place. When
        /// showing, the text is set as the fade-in starts. When hiding, the old text stays until
        /// the fade-out ends so it does not vanish mid-fade.
        /// </summary>
        private void ShowHideError(bool hasError, string message)
        {
            if (!hasError)
            {
                errorIcon = null;
                errorColor = null;
            }
            if (hasError == HasError)
            {
                errorTextView.Text = message;
                return;
            }

            HasError = hasError;
            var anim = ObjectAnimator.OfFloat(errorTextView, "alpha", hasError ? 0 : 1, hasError ? 1 : 0);
            anim.SetDuration(ANIM_DURATION);
            anim.AnimationStart += (s, e) =>
            {
                if (hasError)
                {
                    errorTextView.Text = message;
                }
            };
            anim.AnimationEnd += (s, e) =>
            {
                if (!hasError)
                {
                    errorTextView.Text = message;
                }
            };
            anim.Start();
        }
        

        private void UpDownPlaceholder()
        {
            // An empty Placeholder skips everything, including the flag flip. Raising moves the
            // label 27 dp up and 10 dp left, shrinks it from 16 to 12 and recolours it from Base
            // to Primary, or to transparent with HidePlaceHolder. Lowering reverses this to the 20
            // px resting offset.
            if (!string.IsNullOrEmpty(Placeholder))
            {
                var hideToColor = HidePlaceHolder ? Android.Graphics.Color.Transparent : ColorsService.Primary.ToColor();

                var translationY = -Extensions.DpsToPixels(27, Context);
                var translationX = -Extensions.DpsToPixels(10, Context);
                var textSize = 16;
                var finalTextSize = 12;
                Android.Graphics.Color textFromColor = ColorsService.Base.ToColor();
                Android.Graphics.Color textToColor = hideToColor;

                if (placeholderAnimated)
                {
                    translationY = 20;
                    translationX = 0;
                    textSize = 12;
                    finalTextSize = 16;
                    textFromColor = hideToColor;
                    textToColor = ColorsService.Base.ToColor();
                }

                var transY = ObjectAnimator.OfFloat(placeholder, "translationY", translationY);
                transY.SetDuration(ANIM_DURATION);

                var transX = ObjectAnimator.OfFloat(placeholder, "translationX", translationX);
                transX.SetDuration(ANIM_DURATION);

                // The textSize property goes through setTextSize(float), which takes sp, so 16 and
                // 12 are scaled sizes.
                var transTextSize = ObjectAnimator.OfFloat(placeholder, "textSize", textSize, finalTextSize);
                transTextSize.SetDuration(ANIM_DURATION);

                var transTextColor = ObjectAnimator.OfInt(placeholder, "textColor", (int)textFromColor, (int)textToColor);
                transTextColor.SetDuration(ANIM_DURATION);
                // ArgbEvaluator blends each colour channel; without it the packed colour ints
                // would be interpolated as plain numbers.
                transTextColor.SetEvaluator(new ArgbEvaluator());

                var animSet = new AnimatorSet();
                // With HidePlaceHolder, only the colour change runs, so the label fades where it
                // is.
                if (HidePlaceHolder)
                {
                    animSet.Play(transTextColor);
                }
                else
                {
                    animSet.Play(transY).With(transX).With(transTextSize).With(transTextColor);
                }
                animSet.Start();
                // Flipped as soon as the animation starts, so an UpdateView during the 300 ms
                // already sees the target position.
                placeholderAnimated = !placeholderAnimated;
            }
        }
        private void OnEyeImageViewClicked(Object sender, EventArgs eventArgs)
        {
            // Toggles masking by swapping the transformation. null shows plain text and tints the
            // eye Secondary, and a new PasswordTransformationMethod hides the text again.
            EditText.TransformationMethod = EditText.TransformationMethod == null ? new PasswordTransformationMethod() : null;
            eyeImageView.Background = Extensions.GetDrawable(Resource.Drawable.ic_eye, EditText.TransformationMethod == null ? ColorsService.Secondary.ToColor() : ColorsService.BaseLighten20.ToColor());
            EditText.SetSelection(EditText.Text.Length);
        }

        private void SetBorder()
        {
            var borderColor = GetBorderColor();
            var back = new GradientDrawable();
            // The background is rebuilt on every call: 5 dp corners, a White fill or BaseLighten40
            // when disabled, and a 1 dp stroke in the State colour.
            back.SetCornerRadius(Extensions.DpsToPixels(5, Context));
            back.SetColor(Enabled ? ColorsService.White.ToColorStateList() : ColorsService.BaseLighten40.ToColorStateList());
            back.SetStroke(Extensions.DpsToPixels(1, Context), ColorStateList.ValueOf(borderColor));
            inputLayout.Background = back;

            // The status icon is skipped for password fields and for every state other than Ok and
            // Error.
            if (!HideStatusView && !IsPassword && (State == EntryState.Ok || State == EntryState.Error))
            {
                handleSuccessDrawable(borderColor);
            }
            else
            {
                stateImageView.Visibility = ViewStates.Gone;
            }
            EditText.SetTextColor(Enabled ? ColorsService.Primary.ToColor() : ColorsService.BaseDarken40.ToColor());
        }

        private void handleSuccessDrawable(Android.Graphics.Color borderColor)
        {
            // Ok uses the success icon. Any non-null errorIcon replaces it with the email_error
            // drawable, whatever name was given. A plain Error without an icon leaves this null,
            // so the image is hidden. The tint is errorColor when set, otherwise the border
            // colour.
            AndroidX.VectorDrawable.Graphics.Drawable.VectorDrawableCompat successIconCompat = null;
            if (State == EntryState.Ok)
            {
                successIconCompat = AndroidX.VectorDrawable.Graphics.Drawable.VectorDrawableCompat.Create(Resources, Resource.Drawable.ic_success, null);
            }

            if (errorIcon != null)
            {
                successIconCompat = AndroidX.VectorDrawable.Graphics.Drawable.VectorDrawableCompat.Create(Resources, Resource.Drawable.email_error, null);
            }
            var check = new PorterDuffColorFilter(!errorColor.HasValue ? borderColor : errorColor.Value, PorterDuff.Mode.SrcIn);
            if (successIconCompat != null)
            {
                successIconCompat.SetColorFilter(check);
                stateImageView.SetImageDrawable(successIconCompat);
            }

            stateImageView.Visibility = HideStatusView || successIconCompat == null ? ViewStates.Gone : ViewStates.Visible;
        }

        private Android.Graphics.Color GetBorderColor()
        {
            // Maps State to the stroke colour, which handleSuccessDrawable also uses as the
            // default icon tint.
            switch (State)
            {
                case EntryState.Ok:
                    return ColorsService.Success.ToColor();
                case EntryState.Error:
                    return ColorsService.Complementary.ToColor();
                case EntryState.Focused:
                    return ColorsService.Secondary.ToColor();
                default:
                    return ColorsService.BaseLighten40.ToColor();
            }
        }

        /// <summary>
        /// Appended after the eye, so extra icons sit at the row's right end; each call adds
        /// another 24 dp view.
        /// </summary>
        public void AddRigthIcon(Drawable drawable)
        {
            var image = new ImageView(Context)
            {
                LayoutParameters = new LinearLayout.LayoutParams(Extensions.DpsToPixels(24, Context), Extensions.DpsToPixels(24, Context))
                {
                    RightMargin = Extensions.DpsToPixels(10, Context)
                }
            };
            image.SetImageDrawable(drawable);
            inputLayout.AddView(image);
        }

        /// <summary>
        /// Public way to rerun UpdateView, for example after assigning Validation.
        /// </summary>
        public void Evaluate()
        {
            UpdateView();
        }
    }
}
