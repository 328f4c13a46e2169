using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android;
using Android.Animation;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Locations;
using Android.OS;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Webkit;
using Android.Widget;
using AndroidX.AppCompat.Content.Res;
using AndroidX.Core.Content;
using AndroidX.Core.Content.Resources;
using AndroidX.Core.Graphics.Drawable;
using AndroidX.VectorDrawable.Graphics.Drawable;
using OBRIVIK.MOB.APP.WALLET.DROID.Controls;
using OBRIVIK.MOB.APP.WALLET.DROID.Controls.Map;
using OBRIVIK.MOB.APP.WALLET.DROID.Helpers;
using OBRIVIK.MOB.APP.WALLET.DROID.Helpers.JSInterface;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Models.Dtos;
using OBRIVIK.MOB.APP.WALLET.Services;
using Exception = System.Exception;

namespace OBRIVIK.MOB.APP.WALLET.DROID
{
    public static class Extensions
    {
        /// <summary>
        /// Two minutes in milliseconds (1000 * 60 * 2 = 120000), the same unit as Location.Time.
        /// </summary>
        const long twoMinutes = 1000 * 60 * 2;

        /// <summary>
        /// Layout sizes for SetLayoutParams and the layout parameter constructors.
        /// </summary>
        public const int MATCH_PARENT = ViewGroup.LayoutParams.MatchParent;
        public const int WRAP_CONTENT = ViewGroup.LayoutParams.WrapContent;

        /// <summary>
        /// Set Status Bar Color
        /// </summary>
        /// <param name="activity"></param>
        /// <param name="color"></param>
        public static void SetStatusBarColor(this Activity activity, Color color)
        {
            if (activity == null)
                return;

            // The status bar colour is ignored while TranslucentStatus is set and
            // DrawsSystemBarBackgrounds is off.
            activity.Window.ClearFlags(WindowManagerFlags.TranslucentStatus);
            activity.Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            activity.Window.SetStatusBarColor(color);
        }

        /// <summary>
        /// Convert string value to Color
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static Color ToColor(this string color)
        {
            return color.ToColor(255);
        }

        /// <summary>
        /// Convert string value to Color with alpha
        /// </summary>
        /// <param name="color"></param>
        /// <param name="alpha"></param>
        /// <returns></returns>
        public static Color ToColor(this string color, byte alpha)
        {
            // Expects hex without "#", e.g. "FF0000". Any alpha in the string is overwritten by
            // the alpha argument, and invalid text makes ParseColor throw.
            var colorValue = Color.ParseColor("#" + color);
            colorValue.A = alpha;
            return colorValue;
        }

        /// <summary>
        /// Convert string value to ColorDrawable
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static ColorDrawable ToColorDrawable(this string color)
        {
            return color.ToColorDrawable(255);
        }

        /// <summary>
        /// Convert string value to ColorDrawable with alpha
        /// </summary>
        /// <param name="color"></param>
        /// <param name="alpha"></param>
        /// <returns></returns>
        public static ColorDrawable ToColorDrawable(this string color, byte alpha)
        {
            return new ColorDrawable(color.ToColor(alpha));
        }

        /// <summary>
        /// Convert string value to ColorStateList
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static ColorStateList ToColorStateList(this string color)
        {
            return ColorStateList.ValueOf(color.ToColor());
        }

        /// <summary>
        /// Dps to pixels
        /// </summary>
        /// <param name="dps"></param>
        /// <returns></returns>
        public static int DpsToPixels(this int dps)
        {
            return dps.DpsToPixels(WalletApplication.CurrentActivity);
        }

        /// <summary>
        /// Dps to pixels
        /// </summary>
        /// <param name="dps"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public static int DpsToPixels(this int dps, Context context)
        {
            // Truncates toward zero, e.g. 3 dp at density 1.5 gives 4.5 and becomes 4 px.
            return (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, dps, context?.Resources?.DisplayMetrics);
        }

        /// <summary>
        /// Dps to pixels
        /// </summary>
        /// <param name="context"></param>
        /// <param name="dps"></param>
        /// <returns></returns>
        public static int DpsToPixels(this Context context, int dps)
        {
            return dps.DpsToPixels(context);
        }

        #region SetLayoutParams

        /// <summary>
        /// Set view params
        /// </summary>
        /// <param name="view"></param>
        /// <param name="widthAndHeight"></param>
        public static void SetLayoutParams(this View view, int widthAndHeight)
        {
            view.SetLayoutParams(widthAndHeight, widthAndHeight);
        }

        /// <summary>
        /// Set view params
        /// </summary>
        /// <param name="view"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public static void SetLayoutParams(this View view, int width, int height)
        {
            view.SetLayoutParams(width, height, 0);
        }

        /// <summary>
        /// Set view params with weight
        /// </summary>
        /// <param name="view"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="weight"></param>
        public static void SetLayoutParams(this View view, int width, int height, float weight)
        {
            if (view == null)
                return;

            // TableLayout.LayoutParams derives from LinearLayout.LayoutParams, so a positive
            // weight is honoured by LinearLayout parents. A weight of zero or less gives plain
            // width/height params with no weight.
            view.LayoutParameters = weight <= 0 ? new ViewGroup.LayoutParams(width, height) : new TableLayout.LayoutParams(width, height, weight);
        }

        /// <summary>
        /// Set view params Match wrap
        /// </summary>
        /// <param name="view"></param>
        public static void SetLayoutParamsMatchWrap(this View view)
        {
            view.SetLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
        }

        /// <summary>
        /// Set view params Match match
        /// </summary>
        /// <param name="view"></param>
        public static void SetLayoutParamsMatchMatch(this View view)
        {
            view.SetLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
        }

        /// <summary>
        /// Set view params Wrap wrap
        /// </summary>
        /// <param name="view"></param>
        public static void SetLayoutParamsWrapWrap(this View view)
        {
            view.SetLayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
        }

        /// <summary>
        /// Set view params Wrap match
        /// </summary>
        /// <param name="view"></param>
        public static void SetLayoutParamsWrapMatch(this View view)
        {
            view.SetLayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent);
        }

        #endregion SetLayoutParams

        /// <summary>
        /// Set drawable with tint
        /// </summary>
        /// <param name="drawable"></param>
        /// <param name="tint"></param>
        /// <returns></returns>
        public static Drawable WithTint(this Drawable drawable, Color tint)
        {
            // Wrap plus Mutate gives this drawable its own state, so the tint does not spread to
            // other drawables loaded from the same resource.
            var result = DrawableCompat.Wrap(drawable).Mutate();
            DrawableCompat.SetTint(result, tint);
            result.InvalidateSelf();
            return result;
        }

        #region SetLinearLayoutParameters

        /// <summary>
        /// Set LayoutParameters width-height-weight
        /// </summary>
        /// <param name="view"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="weight"></param>
        public static void SetLinearLayoutParameters(this View view, int width, int height, float weight)
        {
            if (view != null)
                view.LayoutParameters = new LinearLayout.LayoutParams(width, height, weight);
        }

        /// <summary>
        /// Set LayoutParameters width-height
        /// </summary>
        /// <param name="view"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public static void SetLinearLayoutParameters(this View view, int width, int height)
        {
            if (view != null)
                view.LayoutParameters = new LinearLayout.LayoutParams(width, height);
        }

        /// <summary>
        /// Set LayoutParameters widthAndHeight
        /// </summary>
        /// <param name="view"></param>
        /// <param name="widthAndHeight"></param>
        public static void SetLinearLayoutParameters(this View view, int widthAndHeight)
        {
            if (view != null)
                view.SetLinearLayoutParameters(widthAndHeight, widthAndHeight);
        }

        #endregion

        #region SetRelativeLayoutParameters

        /// <summary>
        /// Set LayoutParameters height-width
        /// </summary>
        /// <param name="view"></param>
        /// <param name="heightAndWidth"></param>
        /// <param name="rules"></param>
        public static void SetRelativeLayoutParameters(this View view, int heightAndWidth, params LayoutRules[] rules)
        {
            view.SetRelativeLayoutParameters(heightAndWidth, heightAndWidth, rules);
        }

        /// <summary>
        /// Set LayoutParameters height-width
        /// </summary>
        /// <param name="view"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="rules"></param>
        public static void SetRelativeLayoutParameters(this View view, int width, int height, params LayoutRules[] rules)
        {
            // With no rules, the view's LayoutParameters are left unchanged.
            if (view != null && rules != null && rules.Length > 0)
            {
                var parameters = new RelativeLayout.LayoutParams(width, height);

                foreach (var rule in rules)
                {
                    parameters.AddRule(rule);
                }

                view.LayoutParameters = parameters;
            }
        }

        #endregion SetRelativeLayoutParameters

        #region SetPadding

        /// <summary>
        /// Set padding in dp
        /// </summary>
        /// <param name="view"></param>
        /// <param name="leftInDps"></param>
        /// <param name="topInDps"></param>
        /// <param name="rightInDps"></param>
        /// <param name="bottomInDps"></param>
        /// <param name="context"></param>
        public static void SetPadding(this View view, int leftInDps, int topInDps, int rightInDps, int bottomInDps, Context context)
        {
            if (view != null)
                view.SetPadding(leftInDps.DpsToPixels(context), topInDps.DpsToPixels(context), rightInDps.DpsToPixels(context), bottomInDps.DpsToPixels(context));
        }

        /// <summary>
        /// Set padding in dp
        /// </summary>
        /// <param name="view"></param>
        /// <param name="horizontalInDps"></param>
        /// <param name="verticalInDps"></param>
        /// <param name="context"></param>
        public static void SetPadding(this View view, int horizontalInDps, int verticalInDps, Context context)
        {
            if (view != null)
                view.SetPadding(horizontalInDps.DpsToPixels(context), verticalInDps.DpsToPixels(context), horizontalInDps.DpsToPixels(context), verticalInDps.DpsToPixels(context));
        }

        /// <summary>
        /// Set padding
        /// </summary>
        /// <param name="view"></param>
        /// <param name="paddingInDps"></param>
        public static void SetPadding(this View view, int paddingInDps)
        {
            if (view != null)
                view.SetPadding(paddingInDps, paddingInDps, paddingInDps, paddingInDps);
        }

        #endregion SetPadding

        #region SetRoundDrawable

        /// <summary>
        /// Set round drawable
        /// </summary>
        /// <param name="view"></param>
        /// <param name="color"></param>
        /// <param name="cornerInDps"></param>
        /// <param name="context"></param>
        public static void SetRoundDrawable(this View view, Color color, int cornerInDps, Context context)
        {
            view.SetRoundDrawable(color, cornerInDps, color, context);
        }

        /// <summary>
        /// Set round drawable
        /// </summary>
        /// <param name="view"></param>
        /// <param name="color"></param>
        /// <param name="cornerInDps"></param>
        /// <param name="borderColor"></param>
        /// <param name="context"></param>
        public static void SetRoundDrawable(this View view, Color color, int cornerInDps, Color borderColor, Context context)
        {
            if (view != null)
            {
                GradientDrawable drawable = new GradientDrawable();
                drawable.SetCornerRadius(cornerInDps);
                drawable.SetColor(ColorStateList.ValueOf(color));
                drawable.SetStroke(1.DpsToPixels(context), ColorStateList.ValueOf(borderColor));

                view.Background = drawable;
            }
        }

        /// <summary>
        /// Set round drawable
        /// </summary>
        /// <param name="view"></param>
        /// <param name="color"></param>
        /// <param name="cornerRadius"></param>
        /// <param name="borderColor"></param>
        /// <param name="borderSize"></param>
        public static void SetRoundDrawable(this View view, Color color, float cornerRadius, Color borderColor, int borderSize)
        {
            if (view != null)
            {
                GradientDrawable drawable = new GradientDrawable();
                drawable.SetCornerRadius(cornerRadius);
                drawable.SetColor(ColorStateList.ValueOf(color));
                drawable.SetStroke(borderSize, ColorStateList.ValueOf(borderColor));

                view.Background = drawable;
            }
        }

        #endregion SetRoundDrawable

        /// <summary>
        /// Add space (which is actually an empty View) with the given size in dps
        /// </summary>
        /// <param name="viewGroup"></param>
        /// <param name="spaceInDps"></param>
        /// <param name="context"></param>
        public static void AddSeparator(this ViewGroup viewGroup, int spaceInDps, Context context)
        {
            if (viewGroup != null)
            {
                var separator = new View(context);
                // The separator is square, spaceInDps converted to pixels in both dimensions.
                separator.SetLayoutParams(spaceInDps.DpsToPixels(context));
                viewGroup.AddView(separator);
            }
        }

        /// <summary>
        /// Add separator with space
        /// </summary>
        /// <param name="viewGroup"></param>
        /// <param name="space"></param>
        public static void AddSeparator(this ViewGroup viewGroup, int space)
        {
            if (viewGroup != null)
            {
                var separator = new View(WalletApplication.CurrentActivity);
                // The separator is a square of "space" in raw pixels, unconverted.
                separator.SetLayoutParams(space);
                viewGroup.AddView(separator);
            }
        }

        /// <summary>
        /// Hide keyboard
        /// </summary>
        /// <param name="activity"></param>
        public static void HideKeyboard(this Activity activity)
        {
            if (activity != null)
            {
                var inputMethodService = activity.GetSystemService(Context.InputMethodService) as InputMethodManager;
                // The content view's token is used to hide the keyboard for the whole window.
                inputMethodService?.HideSoftInputFromWindow(activity.FindViewById(Android.Resource.Id.Content).WindowToken, HideSoftInputFlags.None);
                // Focus is cleared through the whole view tree, so no field regains the keyboard.
                activity.Window.DecorView.RootView.ClearFocusToAllViews();
            }
        }

        /// <summary>
        /// Show keyboard
        /// </summary>
        /// <param name="context"></param>
        public static void ShowKeyboard(this Context context)
        {
            if (context != null)
            {
                var manager = context.GetSystemService(Context.InputMethodService) as InputMethodManager;
                manager.ToggleSoftInput(ShowFlags.Forced, HideSoftInputFlags.None);
            }
        }

        /// <summary>
        /// Clear focus to all textviews inside of view
        /// </summary>
        /// <param name="view"></param>
        public static void ClearFocusToAllViews(this View view)
        {
            if (view != null)
            {
                view.ClearFocus();

                var viewGroup = view as ViewGroup;
                if (viewGroup != null)
                {
                    for (int i = 0; i < viewGroup.ChildCount; i++)
                    {
                        viewGroup.GetChildAt(i).ClearFocusToAllViews();
                    }
                }
            }
        }

        /// <summary>
        /// Extension: OnlyDigits editText
        /// </summary>
        /// <param name="editText"></param>
        public static void OnlyDigits(this EditText editText)
        {
            if (editText != null)
            {
                editText.InputType = InputTypes.ClassNumber | InputTypes.TextFlagNoSuggestions;

                // Holds the text from before each edit so that an edit adding a non-digit can be
                // undone. Restoring fires the watcher again, but the restored text passes the
                // digit check, so it does not loop.
                var yearPrev = editText.Text;
                editText.AddTextChangedListener(new TextWatcher
                {
                    BeforeTextChangedAction = (s, start, count, after) =>
                    {
                        yearPrev = editText.Text;
                    },
                    AfterTextChangedAction = (s) =>
                    {
                        // InputType alone does not stop pasted or programmatic non-digits, which
                        // this check catches. Empty text is allowed.
                        if (!string.IsNullOrEmpty(editText.Text) && !editText.Text.All(char.IsDigit))
                        {
                            editText.Text = yearPrev;
                            // Setting Text resets the caret, so it is put back at the end.
                            editText.SetSelection(editText.Text.Length);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Set max length TextView
        /// </summary>
        /// <param name="textView"></param>
        /// <param name="maxLength"></param>
        public static void SetMaxLength(this TextView textView, int maxLength)
        {
            if (textView != null)
                textView.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(maxLength) });
        }

        /// <summary>
        /// Set cursor color
        /// </summary>
        /// <param name="view"></param>
        /// <param name="color"></param>
        public static void SetCursorColor(this View view, Color color)
        {
            if (view == null)
                return;

            try
            {
                // Reads private TextView and Editor fields by reflection. Any failure, including a
                // missing field, is swallowed by the empty catch and leaves the cursor as it was.
                var tImageCursorField = Java.Lang.Class.FromType(typeof(Android.Widget.TextView)).GetDeclaredField("mCursorDrawableRes");
                tImageCursorField.Accessible = true;
                int cursorDrawableID = tImageCursorField.GetInt(view);

                var tEditor = Java.Lang.Class.FromType(typeof(Android.Widget.TextView)).GetDeclaredField("mEditor");
                tEditor.Accessible = true;
                var tEditorInstance = tEditor.Get(view);

                Drawable cursorDrawable = ContextCompat.GetDrawable(view.Context, cursorDrawableID);
                PorterDuffColorFilter filter = new PorterDuffColorFilter(color, PorterDuff.Mode.SrcIn);
                cursorDrawable.SetColorFilter(filter);

                // The editor's cursor field expects an array, and both slots get the same tinted
                // drawable.
                Drawable[] drawables = new Drawable[2];
                drawables[0] = cursorDrawable;
                drawables[1] = cursorDrawable;
                var tFieldInstance = tEditorInstance.Class.GetDeclaredField("mCursorDrawable");
                tFieldInstance.Accessible = true;

                tFieldInstance.Set(tEditorInstance, drawables);
            }
            catch
            {
            }
        }

        #region Show hide ViewPager as button

        /// <summary>
        /// Create image button from int resources
        /// </summary>
        /// <param name="drawableId"></param>
        /// <param name="sizeInDp"></param>
        /// <param name="tint"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public static ImageButton AsImageButton(this int drawableId, int sizeInDp, Color tint, Action action)
        {
            var ib = new ImageButton(WalletApplication.CurrentActivity);
            // The size is a square in pixels, and the tinted drawable is set as the background.
            ib.SetLinearLayoutParameters((int)sizeInDp.DpsToPixels(WalletApplication.CurrentActivity));
            ib.Background = drawableId.GetDrawable(tint);
            ib.Click += (s, e) =>
            {
                action?.Invoke();
            };

            return ib;
        }

        /// <summary>
        /// Show view view Pager
        /// </summary>
        /// <param name="viewFlipper"></param>
        /// <param name="viewIndex"></param>
        public static void Show(this ViewAnimator viewFlipper, int viewIndex)
        {
            // The comparison runs on the calling thread. Only the change is posted to the UI
            // thread.
            if (viewFlipper.DisplayedChild != viewIndex)
            {
                WalletApplication.CurrentActivity.RunOnUiThread(() =>
                {
                    viewFlipper.DisplayedChild = viewIndex;
                });
            }
        }

        #endregion

        /// <summary>
        /// Set Height onView
        /// </summary>
        /// <param name="view"></param>
        /// <param name="height"></param>
        /// <param name="dps"></param>
        public static void SetHeight(this View view, int height, bool dps)
        {
            if (view != null)
            {
                var layoutParameters = view.LayoutParameters;
                // Requires the view to already have LayoutParameters, and the height is changed in
                // place on them.
                layoutParameters.Height = dps ? height.DpsToPixels(WalletApplication.CurrentActivity) : height;
                view.LayoutParameters = layoutParameters;
            }
        }

        /// <summary>
        /// Convert name image to drawable
        /// </summary>
        /// <param name="drawableName"></param>
        /// <returns></returns>
        public static Drawable GetDrawable(this string drawableName)
        {
            // An empty or null name yields a transparent drawable rather than null. An unknown
            // name resolves to id 0 through GetIdentifier.
            if (string.IsNullOrEmpty(drawableName) || drawableName.Length == 0)
                return new ColorDrawable(Color.Transparent);

            int resourse = WalletApplication.CurrentActivity.Resources.GetIdentifier(drawableName, "drawable", WalletApplication.CurrentActivity.PackageName);
            return resourse.GetDrawable();
        }

        /// <summary>
        /// Convert name image to drawable
        /// </summary>
        /// <param name="drawableName"></param>
        /// <param name="tint"></param>
        /// <returns></returns>
        public static Drawable GetDrawable(this string drawableName, Color tint)
        {
            if (string.IsNullOrEmpty(drawableName) || drawableName.Length == 0)
                return new ColorDrawable(Color.Transparent);

            int resourse = WalletApplication.CurrentActivity.Resources.GetIdentifier(drawableName, "drawable", WalletApplication.CurrentActivity.PackageName);
            return resourse.GetDrawable(tint);
        }

        /// <summary>
        /// Convert id image to drawable
        /// </summary>
        /// <param name="drawableId"></param>
        /// <returns></returns>
        public static Drawable GetDrawable(this int drawableId)
        {
            try
            {
                // VectorDrawableCompat.Create throws for non-vector resources, which are then
                // loaded through AppCompatResources.
                return VectorDrawableCompat.Create(WalletApplication.CurrentActivity.Resources, drawableId, null);
            }
            catch
            {
                return AppCompatResources.GetDrawable(WalletApplication.CurrentActivity, drawableId);
            }
        }

        /// <summary>
        /// Convert id image to drawable
        /// </summary>
        /// <param name="drawableId"></param>
        /// <param name="tint"></param>
        /// <returns></returns>
        public static Drawable GetDrawable(this int drawableId, Color tint)
        {
            // Mutated copy, so tinting one loaded instance leaves others from the same id
            // untouched.
            var drawable = DrawableCompat.Wrap(drawableId.GetDrawable()).Mutate();
            DrawableCompat.SetTint(drawable, tint);
            drawable.InvalidateSelf();
            return drawable;
        }

        /// <summary>
        /// Fade animation
        /// </summary>
        /// <param name="view"></param>
        /// <param name="isOut"></param>
        public static void Fade(this View view, bool isOut)
        {
            view.Fade(isOut, null);
        }

        /// <summary>
        /// Fade animation
        /// </summary>
        /// <param name="view"></param>
        /// <param name="isOut"></param>
        /// <param name="EndAction"></param>
        public static void Fade(this View view, bool isOut, Action EndAction)
        {
            if (view == null)
                return;

            // If the view is already at the target alpha, nothing animates and EndAction is never
            // invoked.
            var whereAlpha = isOut ? 0 : 1;
            if (!view.Alpha.IsEqualTo(whereAlpha))
            {
                var animation = ObjectAnimator.OfFloat(view, "alpha", isOut ? 1 : 0, isOut ? 0 : 1);
                animation.SetDuration(300);
                animation.AnimationStart += (s, e) =>
                {
                    // Clickability is switched when the animation starts, so a fading-out view
                    // stops taking taps at once.
                    view.Clickable = !isOut;
                };
                animation.AnimationEnd += (s, e) =>
                {
                    EndAction?.Invoke();
                };
                animation.Start();

            }
        }

        /// <summary>
        /// Animate view height
        /// </summary>
        /// <param name="view"></param>
        /// <param name="newHeight"></param>
        public static void AnimateHeight(this View view, int newHeight)
        {
            view.AnimateHeight(newHeight, null);
        }

        /// <summary>
        /// Animate view height
        /// </summary>
        /// <param name="view"></param>
        /// <param name="newHeight"></param>
        /// <param name="EndAction"></param>
        public static void AnimateHeight(this View view, int newHeight, Action EndAction)
        {
            // Compares the laid-out height, but animates from the LayoutParameters height. These
            // differ for MatchParent (-1) or WrapContent (-2).
            if (view.Height != newHeight)
            {
                var layoutParams = view.LayoutParameters;

                var animator = ValueAnimator.OfInt(layoutParams.Height, newHeight);
                animator.Update += (s, e) =>
                {
                    // Each frame writes the value back and reassigns LayoutParameters to trigger a
                    // new layout.
                    layoutParams.Height = (int)animator.GetAnimatedValue(string.Empty);
                    view.LayoutParameters = layoutParams;
                };
                animator.AnimationEnd += (s, e) =>
                {
                    EndAction?.Invoke();
                };

                animator.SetDuration(300);
                animator.Start();
            }
        }

        /// <summary>
        /// Animate view width
        /// </summary>
        /// <param name="view"></param>
        /// <param name="newWidth"></param>
        /// <param name="endAction"></param>
        public static void AnimateWidth(this View view, int newWidth, Action endAction)
        {
            view.AnimateWidth(newWidth, endAction, duration: 300);
        }

        /// <summary>
        /// Animate view width
        /// </summary>
        /// <param name="view"></param>
        /// <param name="newWidth"></param>
        /// <param name="endAction"></param>
        /// <param name="duration"></param>
        public static void AnimateWidth(this View view, int newWidth, Action endAction, int duration)
        {
            // Same as AnimateHeight: laid-out width decides, LayoutParameters width is the start
            // value.
            if (view.Width != newWidth)
            {
                var layoutParams = view.LayoutParameters;

                var animator = ValueAnimator.OfInt(layoutParams.Width, newWidth);
                animator.Update += (s, e) =>
                {
                    layoutParams.Width = (int)animator.GetAnimatedValue(string.Empty);
                    view.LayoutParameters = layoutParams;
                };
                animator.AnimationEnd += (s, e) =>
                {
                    endAction?.Invoke();
                };

                animator.SetDuration(duration);
                animator.Start();
            }
        }

        /// <summary>
        /// Set the font and size TextView
        /// </summary>
        /// <param name="textView"></param>
        /// <param name="fontId"></param>
        /// <param name="size"></param>
        public static void SetFont(this TextView textView, int fontId, int size)
        {
            if (textView != null)
            {
                textView.Typeface = fontId.GetFont();
                textView.SetTextSize(ComplexUnitType.Sp, size);
            }
        }

        /// <summary>
        /// Gest font type
        /// </summary>
        /// <param name="fontId"></param>
        /// <returns></returns>
        public static Typeface GetFont(this int fontId)
        {
            return ResourcesCompat.GetFont(WalletApplication.CurrentActivity, fontId);
        }

        /// <summary>
        /// Move button x
        /// </summary>
        /// <param name="view"></param>
        /// <param name="newX"></param>
        public static void MoveOnX(this View view, float newX)
        {
            // Starts from the current X, so a call during a running move continues from the
            // current position. Earlier animators are not cancelled.
            ValueAnimator animator = ValueAnimator.OfFloat(view.GetX(), newX);
            animator.Update += (s, e) =>
            {
                view.SetX((float)animator.GetAnimatedValue(string.Empty));
            };

            animator.SetDuration(300);
            animator.Start();
        }

        /// <summary>
        /// Add list view's
        /// </summary>
        /// <param name="viewGroup"></param>
        /// <param name="views"></param>
        public static void AddViews(this ViewGroup viewGroup, params View[] views)
        {
            views.ToList().ForEach(x => viewGroup.AddView(x));
        }

        /// <summary>
        /// Add views separated with space
        /// </summary>
        /// <param name="viewGroup"></param>
        /// <param name="space"></param>
        /// <param name="view"></param>
        /// <param name="views"></param>
        public static void AddViewsWithSpace(this ViewGroup viewGroup, int space, View view, params View[] views)
        {
            viewGroup.AddView(view);
            // Each extra view gets a spacer before it, so a first view plus two more gives view,
            // space, view, space, view.
            views.ToList().ForEach(x =>
            {
                viewGroup.AddSeparator(space);
                viewGroup.AddView(x);
            });
        }

        /// <summary>
        /// Set up for email
        /// </summary>
        /// <param name="entry"></param>
        public static void SetupForEmail(this ObrivikEntry entry)
        {
            if (entry == null)
                return;

            var editText = entry.EditText;
            if (editText == null)
                return;

            editText.SetupForEmail();
        }

        /// <summary>
        /// Setup for email
        /// </summary>
        /// <param name="editText"></param>
        public static void SetupForEmail(this TextView editText)
        {
            if (editText != null)
            {
                editText.InputType = InputTypes.TextVariationEmailAddress | InputTypes.ClassText;
                // The autofill setting exists only from API 26 (O).
                if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                {
                    editText.ImportantForAutofill = ImportantForAutofill.No;
                }
            }
        }

        /// <summary>
        /// Get notification cells in view group
        /// </summary>
        /// <param name="viewGroup"></param>
        /// <returns></returns>
        public static List<NotificationCell> GetNotificationCells(this ViewGroup viewGroup)
        {
            List<NotificationCell> list = new List<NotificationCell>();

            for (int i = 0; viewGroup != null && i < viewGroup.ChildCount; i++)
            {
                var notificationCell = viewGroup.GetChildAt(i) as NotificationCell;
                if (notificationCell != null)
                    list.Add(notificationCell);
            }

            return list;
        }

        /// <summary>
        /// Get string extra from intent
        /// </summary>
        /// <param name="intent"></param>
        /// <param name="key"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static string GetStringExtra(this Intent intent, string key, string defaultValue)
        {
            // A missing key returns the default value. A key that is present with a null value
            // returns null.
            if (intent?.Extras == null || !intent.Extras.ContainsKey(key))
                return defaultValue;

            return intent.Extras.GetString(key);
        }

        /// <summary>
        /// Set drawable from svg or as a simple image
        /// </summary>
        /// <param name="imageView"></param>
        /// <param name="image"></param>
        /// <returns></returns>
        public static async Task SetDrawableAsync(this ImageView imageView, string image)
        {
            await imageView.SetDrawableAsync(image, false).ConfigureAwait(false);
        }

        /// <summary>
        /// Set drawable from svg or as a simple image reloading image with svg on layout changed if reload parameter is true
        /// </summary>
        /// <param name="imageView"></param>
        /// <param name="image"></param>
        /// <param name="reloadOnLayoutChanged"></param>
        /// <returns></returns>
        public static async Task SetDrawableAsync(this ImageView imageView, string image, bool reloadOnLayoutChanged)
        {
            // An absolute URL is loaded from the network by FFImageLoading. The reload flag does
            // not apply in this case.
            if (Uri.IsWellFormedUriString(image, UriKind.Absolute))
            {
                FFImageLoading.ImageService.Instance
                    .LoadUrl(image)
                    .Into(imageView);
                return;
            }

            // Asset check first, so an SVG with the same name takes precedence over a drawable
            // resource.
            var svgName = await image.GetSvgNameIfExistAsync().ConfigureAwait(true);
            if (svgName != null)
            {
                imageView.SetDrawableFromSvg(svgName);

                if (reloadOnLayoutChanged)
                {
                    // Needed because MeasuredHeight is 0 before the first layout. Each call adds
                    // another handler, and none is removed.
                    imageView.LayoutChange += (s, e) =>
                    {
                        imageView.SetDrawableFromSvg(svgName);
                    };
                }
            }
            else
                imageView.SetImageDrawable(image.GetDrawable());
        }

        /// <summary>
        /// Set svg from file name
        /// </summary>
        /// <param name="imageView"></param>
        /// <param name="svgName"></param>
        public static void SetDrawableFromSvg(this ImageView imageView, string svgName)
        {
            if (imageView != null && !string.IsNullOrEmpty(svgName))
            {
                // Width 0 with the measured height makes the SVG render at the view's height with
                // its own aspect ratio.
                var resolver = new FFImageLoading.Svg.Platform.SvgDataResolver(0, imageView.MeasuredHeight, false);

                FFImageLoading.ImageService.Instance
                    .LoadFileFromApplicationBundle(svgName)
                    .WithCustomDataResolver(resolver)
                    .Into(imageView);
            }
        }

        /// <summary>
        /// Get svg file name if exist
        /// </summary>
        /// <param name="imageName"></param>
        /// <returns></returns>
        static async Task<string> GetSvgNameIfExistAsync(this string imageName)
        {
            // Lists only the root of the assets folder on every call, so SVGs must sit at the root
            // and be named "<image>.svg".
            var files = await WalletApplication.CurrentActivity.Assets.ListAsync(string.Empty).ConfigureAwait(false);
            var svgName = $"{imageName}.svg";
            return files.Contains(svgName) ? svgName : null;
        }

        /// <summary>
        /// Add marker to map
        /// </summary>
        /// <param name="map"></param>
        /// <param name="lat"></param>
        /// <param name="lng"></param>
        /// <param name="icon"></param>
        /// <param name="activity"></param>
        /// <param name="establishment"></param>
        /// <returns></returns>
        public static IMarker AddMarker(this IMapControl map, double lat, double lng, Bitmap icon, Activity activity, EstablishmentDto establishment)
        {
            if (map == null || icon == null || activity == null)
                return null;

            IMarker marker = null;

            try
            {
                // Skips map work on a destroyed activity. The result is then null, as it is when
                // the map call throws.
                if (!activity.IsDestroyed)
                {
                    marker = map.AddMarker(lat, lng, icon);
                    // The tag holds the establishment identifier, or 0 when there is no
                    // establishment, for lookup on tap.
                    marker.Tag = establishment?.Identifier ?? 0;
                }
            }
            catch (Exception ex)
            {
                ex.Track();
            }

            return marker;
        }

        /// <summary>
        /// Set icon to marker
        /// </summary>
        /// <param name="marker"></param>
        /// <param name="icon"></param>
        /// <param name="activity"></param>
        public static void SetIcon(this IMarker marker, Bitmap icon, Activity activity)
        {
            if (marker == null || icon == null || activity == null)
                return;

            try
            {
                // A destroyed activity leaves the marker icon unchanged.
                if (!activity.IsDestroyed)
                    marker.SetIcon(icon);
            }
            catch (Exception ex)
            {
                ex.Track();
            }
        }

        /// <summary>
        /// Is better location
        /// </summary>
        /// <param name="location"></param>
        /// <param name="bestLocation"></param>
        /// <returns></returns>
        public static bool IsBetterLocation(this Location location, Location bestLocation)
        {
            // ref: https://developer.android.com/guide/topics/location/strategies

            if (location == null || bestLocation == null)
                return true;

            // Check whether the new location fix is newer or older
            var timeDelta = location.Time - bestLocation.Time;
            // Location.Time is in milliseconds. A fix 150000 ms newer than the best one passes
            // this 120000 ms limit and wins, whatever its accuracy.
            var isSignificantlyNewer = timeDelta > twoMinutes;
            var isSignificantlyOlder = timeDelta < -1 * twoMinutes;
            var isNewer = timeDelta > 0;
            if (isSignificantlyNewer)
                return true;
            else if (isSignificantlyOlder)
                return false;

            // Check whether the new location fix is more or less accurate
            var accuracyDelta = (int)(location.Accuracy - bestLocation.Accuracy);
            // Accuracy is a radius in metres, so a positive delta means the new fix is worse. The
            // int cast truncates, so a 0.7 m difference counts as equal accuracy.
            var isLessAccurate = accuracyDelta > 0;
            var isMoreAccurate = accuracyDelta < 0;
            // Example: new accuracy 250 m against best 30 m gives a delta of 220. That is over
            // 200, so even a newer fix from the same provider is rejected.
            var isSignificantlyLessAccurate = accuracyDelta > 200;

            // Determine location quality using a combination of timeliness and accuracy
            if (isMoreAccurate)
                return true;
            else if (isNewer && !isLessAccurate)
                return true;
            else if (isNewer && !isSignificantlyLessAccurate && location.IsFromSameProvider(bestLocation))
                return true;

            // Reached when the new fix is older or less accurate, and the newer-from-same-provider
            // exception does not apply.
            return false;
        }

        /// <summary>
        /// Is from same provides
        /// </summary>
        /// <param name="location"></param>
        /// <param name="bestLocation"></param>
        /// <returns></returns>
        static bool IsFromSameProvider(this Location location, Location bestLocation)
        {
            // Returns false when either location or either provider is null. Provider names are
            // compared case-insensitively.
            return location?.Provider?.Equals(bestLocation?.Provider, StringComparison.OrdinalIgnoreCase) ?? false;
        }

        /// <summary>
        /// Get marker icon from establishment
        /// </summary>
        /// <param name="establishment"></param>
        /// <param name="isSelected"></param>
        /// <returns></returns>
        public static Bitmap GetMarkerIcon(this EstablishmentDto establishment, bool isSelected)
        {
            if (establishment == null)
                return null;

            var drawable = establishment.PinImageName.GetDrawable();
            // Tinting is applied to the drawable itself before drawing it into the bitmap.
            if (establishment.IsNeedApplyTintToPin)
                drawable.SetTintList(establishment.PinTintColorString.ToColorStateList());

            // A selected pin is drawn at 1.5 times its intrinsic size and truncated, e.g. 40x61
            // becomes 60x91.
            var width = isSelected ? (int)(drawable.IntrinsicWidth * 1.5) : drawable.IntrinsicWidth;
            var height = isSelected ? (int)(drawable.IntrinsicHeight * 1.5) : drawable.IntrinsicHeight;

            Canvas canvas = new Canvas();
            // ARGB_8888 keeps the pin's transparency around its shape.
            Bitmap bitmap = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
            canvas.SetBitmap(bitmap);
            drawable.SetBounds(0, 0, width, height);
            drawable.Draw(canvas);

            return bitmap;
        }

        /// <summary>
        /// Show error page in webView
        /// </summary>
        /// <param name="webView"></param>
        /// <param name="btnCloseAction"></param>
        /// <param name="btnRetryAction"></param>
        public static void SetErrorPageWebView(this WebView webView, Action btnCloseAction, Action btnRetryAction)
        {
            try
            {
                if (webView == null)
                    return;

                var stringsService = ServiceLocator.Get<IStringsService>();
                var messageText = stringsService.ErrorViewNoNetworkError;
                var retryText = stringsService.SwipeToRefresh;
                var cancelText = stringsService.ErrorViewCancelButtonText;

                var jsInterface = new WebViewErrorJSInterface(btnCloseAction, btnRetryAction);
                var uriFile = Android.Net.Uri.FromFile(new Java.IO.File("android_asset/Content/WebViewErrorPage.html"));
                // The strings are placed into the query unchanged and read by the page.
                var uri = $"{uriFile}?message={messageText}&btnCancelText={cancelText}&btnRetryText={retryText}";
                // The error page calls the close and retry actions through the "CSharp" object. It
                // must be registered before the page loads.
                webView.AddJavascriptInterface(jsInterface, "CSharp");
                webView.LoadUrl(uri);
            }
            catch (System.Exception ex)
            {
                ex.Track();
            }
        }
    }
}
