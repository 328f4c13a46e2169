/*
 * A date input control for Android, made of a day text field, a month field that opens a popup
 * list of month names, and a year text field, placed between a placeholder label and an error
 * label that fades in and out. Setting Date fills the three fields. Focus changes, editor actions
 * and popup dismissal all call OnEntryFocusChange, which parses the fields back into a DateTime,
 * sets State and recolors the borders of all three inputs. Validation is a function supplied by
 * the caller and is applied to the parsed date only when focus leaves a control that is not empty.
 * The keyboard path runs day, then month popup, then year, and ends by raising EditorAction.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Animation;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using OBRIVIK.MOB.APP.WALLET.DROID.Helpers;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Services;
using Java.Lang;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Controls
{
    public class ObrivikDateEntry: LinearLayout
    {
        /// <summary>
        /// Text sizes passed to SetFont. PLACEHOLDER_SIZE is applied to the error label and
        /// ERROR_SIZE to the placeholder; both are 12.
        /// </summary>
        const int PLACEHOLDER_SIZE = 12;
        const int ERROR_SIZE = 12;
        const int FONT_SIZE = 16;

        TextView placeholder;
        TextView error;

        /// <summary>
        /// Localized month names in calendar order. A list index plus 1 is the month number, used
        /// both to show a date and to parse monthEntry back with IndexOf. It is only assigned at
        /// the end of Initialize.
        /// </summary>
        List<string> monthList;

        #region Controls
        RelativeLayout monthLy;
        TextView monthEntry;
        EditText yearEntry;
        EditText dayEntry;
        #endregion

        EntryState state;
        /// <summary>
        /// Null while the fields are incomplete or do not form a real date. OnEntryFocusChange
        /// rewrites it on every call.
        /// </summary>
        DateTime? date;

        Color whiteColor;

        static IColorsService ColorsService => ServiceLocator.Get<IColorsService>();
        static IStringsService StringsService => ServiceLocator.Get<IStringsService>();

        public string Placeholder {
            get => placeholder.Text;
            set => placeholder.Text = value;
        }

        public DateTime? Date {
            get => date;
            // The fields are written first, and then OnEntryFocusChange re-parses them, so the
            // stored date is the one read back from the texts. If yearEntry has no focus, this
            // also runs Validation and sets State.
            set {
                date = value;
                if(date == null) {
                    dayEntry.Text = string.Empty;
                    monthEntry.Text = string.Empty;
                    yearEntry.Text = string.Empty;
                } else {
                    dayEntry.Text = $"{date.Value.Day}";
                    // monthList is zero-based, so March (Month 3) reads index 2.
                    monthEntry.Text = monthList[date.Value.Month - 1];
                    yearEntry.Text = $"{date.Value.Year}";
                }
                OnEntryFocusChange(yearEntry);
            }
        }
        public event EventHandler<EventArgs> EditorAction;
        /// <summary>
        /// Called only when focus leaves a non-empty control. It receives null when the input is
        /// partial or impossible. If it is null, State and border colors stay as they were.
        /// </summary>
        public Func<DateTime?, ControlValidation> Validation { get; set; }

        public EntryState State {
            get => state;
            set {
                state = value;
                // Raised on every assignment, even when the value does not change.
                StateChanged?.Invoke(this, new EventArgs());
            }
        }

        public event EventHandler<EventArgs> StateChanged;

        public ObrivikDateEntry(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Initialize();
        }

        public ObrivikDateEntry(Context context) : base(context)
        {
            Initialize();
        }

        public ObrivikDateEntry(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public ObrivikDateEntry(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Initialize();
        }

        public ObrivikDateEntry(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Initialize();
        }

        /// <summary>
        /// The order of AddView calls gives the vertical order: placeholder, input row, error
        /// label. whiteColor must be set before the Init*Entry calls because they use it for the
        /// border drawables.
        /// </summary>
        void Initialize()
        {
            var colorOn = ColorsService.BaseLighten20.ToColor();
            var colorPrimary = ColorsService.Primary.ToColor();
            whiteColor = ColorsService.White.ToColor();

            this.SetLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            this.Orientation = Orientation.Vertical;

            InitPlaceholder();
            this.AddView(placeholder);

            LinearLayout entriesContainer = new LinearLayout(this.Context);
            // Fixed 50 dp row height. Across the row, the day, month and year inputs share the
            // width by weights 1, 2 and 1.
            entriesContainer.SetLayoutParams(ViewGroup.LayoutParams.MatchParent, 50.DpsToPixels(this.Context));

            InitDayEntry(colorPrimary, colorOn);
            InitMonthEntry(colorPrimary, colorOn);
            InitYearEntry(colorPrimary, colorOn);

            entriesContainer.AddView(dayEntry);
            entriesContainer.AddSeparator(10, this.Context);
            entriesContainer.AddView(monthLy);
            entriesContainer.AddSeparator(10, this.Context);
            entriesContainer.AddView(yearEntry);

            this.AddView(entriesContainer);

            InitError();
            this.AddView(error);

            monthList = new List<string>
            {
                StringsService.MonthNameJanuary,
                StringsService.MonthNameFebruary,
                StringsService.MonthNameMarch,
                StringsService.MonthNameApril,
                StringsService.MonthNameMay,
                StringsService.MonthNameJune,
                StringsService.MonthNameJuly,
                StringsService.MonthNameAugust,
                StringsService.MonthNameSeptember,
                StringsService.MonthNameOctober,
                StringsService.MonthNameNovember,
                StringsService.MonthNameDecember,
            };
        }

        /// <summary>
        /// Builds a new PopupMenu anchored to the month box on each call. Items are added in
        /// monthList order, so an item's position matches its monthList index.
        /// </summary>
        void ShowMonthPopUp()
        {
            var conWrapper = new ContextThemeWrapper(this.Context, Resource.Style.PopupStyle);
            var popup = new PopupMenu(conWrapper, monthLy);
            // Lets the dismiss handler tell a month selection apart from a plain dismissal,
            // because the menu also closes after an item click.
            var closedByItemClick = false;
            popup.SetOnMenuItemClickListener(new OnMenuItemClickListener(monthList)
            {
                OnItemClick = async (x) =>
                {
                    closedByItemClick = true;
                    monthEntry.Text = monthList[x];
                    // Waits 100 ms before moving focus to the year field. ConfigureAwait(true)
                    // keeps the continuation on the UI thread, where RequestFocus and ShowKeyboard
                    // must run.
                    await Task.Delay(100).ConfigureAwait(true);
                    yearEntry.RequestFocus();
                    WalletApplication.CurrentActivity.ShowKeyboard();
                }
            });
            monthList.ForEach(x =>
            {
                popup.Menu.Add(x);
            });
            popup.Show();
            popup.DismissEvent += (s, e) =>
            {
                // When the popup closes without a selection, the fields are re-evaluated using the
                // day field's focus state. If the day field has focus, this gives Entering;
                // otherwise it gives validation or Empty.
                if (!closedByItemClick)
                {
                    OnEntryFocusChange(dayEntry);
                }
            };
            // While the popup is open, the whole control is shown as being edited.
            State = EntryState.Entering;
            ShowFocus();
        }

        void InitPlaceholder()
        {
            placeholder = new TextView(this.Context);
            placeholder.SetLayoutParams(ViewGroup.LayoutParams.WrapContent, 20.DpsToPixels(this.Context));
            placeholder.Id = Android.Views.View.GenerateViewId();
            placeholder.SetFont(Resource.Font.montserrat_light, ERROR_SIZE);
            placeholder.SetTextColor(ColorsService.Primary.ToColor());
            placeholder.TextAlignment = TextAlignment.Center;
            placeholder.Gravity = GravityFlags.CenterVertical;
            placeholder.Clickable = false;
        }

        void InitError()
        {
            error = new TextView(this.Context);
            error.SetLinearLayoutParameters(ViewGroup.LayoutParams.WrapContent, 20.DpsToPixels(this.Context));
            error.Id = Android.Views.View.GenerateViewId();
            error.SetPadding(10, 0, this.Context);
            error.SetFont(Resource.Font.montserrat_light, PLACEHOLDER_SIZE);
            error.SetTextColor(ColorsService.Complementary.ToColor());
            error.TextAlignment = TextAlignment.Center;
            error.Gravity = GravityFlags.CenterVertical;
            error.Clickable = false;
        }

        /// <summary>
        /// Puts the error color on all three borders and fades in the message.
        /// </summary>
        void ShowError(string message)
        {
            var colorError = ColorsService.Complementary.ToColor();
            ShowHideError(true, message);
            monthLy.SetRoundDrawable(whiteColor, 10, colorError, this.Context);
            yearEntry.SetRoundDrawable(whiteColor, 10, colorError, this.Context);
            dayEntry.SetRoundDrawable(whiteColor, 10, colorError, this.Context);
        }

        /// <summary>
        /// Grey borders, as set when the control is built. This is used when all fields are empty.
        /// </summary>
        void Reset()
        {
            var colorGrey = ColorsService.BaseLighten40.ToColor();
            ShowHideError(false, string.Empty);
            monthLy.SetRoundDrawable(whiteColor, 10, colorGrey, this.Context);
            yearEntry.SetRoundDrawable(whiteColor, 10, colorGrey, this.Context);
            dayEntry.SetRoundDrawable(whiteColor, 10, colorGrey, this.Context);
        }

        void ShowFocus()
        {
            var colorFocus = ColorsService.Secondary.ToColor();
            ShowHideError(false, string.Empty);
            monthLy.SetRoundDrawable(whiteColor, 10, colorFocus, this.Context);
            yearEntry.SetRoundDrawable(whiteColor, 10, colorFocus, this.Context);
            dayEntry.SetRoundDrawable(whiteColor, 10, colorFocus, this.Context);
        }

        void ShowSuccess()
        {
            var colorSucess = ColorsService.Success.ToColor();
            ShowHideError(false, string.Empty);
            monthLy.SetRoundDrawable(whiteColor, 10, colorSucess, this.Context);
            yearEntry.SetRoundDrawable(whiteColor, 10, colorSucess, this.Context);
            dayEntry.SetRoundDrawable(whiteColor, 10, colorSucess, this.Context);
        }

        /// <summary>
        /// Works in two steps. First it parses the three fields into date. Then it picks State and
        /// border colors based on the focus of the given view, emptiness and Validation.
        /// </summary>
        void OnEntryFocusChange(View entry)
        {
            int day;
            int year;
            if (int.TryParse(dayEntry.Text, out day) && !string.IsNullOrEmpty(monthEntry.Text) && int.TryParse(yearEntry.Text, out year))
            {
                // If the month text is not in monthList, IndexOf returns -1, so monthNumber
                // becomes 0 and the DateTime constructor throws.
                int monthNumber = monthList.IndexOf(monthEntry.Text) + 1;
                try
                {
                    // An impossible combination throws and is caught, leaving date null. For
                    // example, day 31 with February gives DateTime(2024, 2, 31), which throws.
                    // Year 0 also throws.
                    this.date = new DateTime(year, monthNumber, day);
                }
                catch
                {
                    this.date = null;
                }
            }
            else
            {
                this.date = null;
            }
            // Only the view passed in is checked. Leaving the day field for the year field still
            // shows Entering, because the year call sees focus.
            if (entry.HasFocus)
            {
                State = EntryState.Entering;
                ShowFocus();
            }
            else
            {
                // This happens only when all three fields are blank. Any single filled field
                // counts as input and goes on to validation.
                if (IsEmpty())
                {
                    State = EntryState.Empty;
                    Reset();
                }
                else
                {
                    if (Validation != null)
                    {
                        var validationData = Validation(this.date);
                        if (validationData.Validation)
                        {
                            State = EntryState.Success;
                            ShowSuccess();
                        }
                        else
                        {
                            State = EntryState.Error;
                            ShowError(validationData.Message);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When showing, alpha fades from 0 to 1 over 300 ms and the text is set at the start, so
        /// the message fades in. When hiding, alpha fades from 1 to 0 and the text is cleared at
        /// the end, so the old message stays visible while it fades out.
        /// </summary>
        void ShowHideError(bool hasError, string message)
        {
            var animation = ObjectAnimator.OfFloat(error, "alpha", hasError ? 0 : 1, hasError ? 1 : 0);
            animation.SetDuration(300);
            animation.AnimationStart += (s, e) => { if (hasError) { error.Text = message; } };
            animation.AnimationEnd += (s, e) => { if (!hasError) { error.Text = message; } };
            animation.Start();
        }

        void InitDayEntry(Color textColor, Color hintColor)
        {
            this.dayEntry = new EditText(this.Context);
            dayEntry.SetLinearLayoutParameters(0, LayoutParams.MatchParent, 1.0f);
            dayEntry.SetPadding(10, 0, this.Context);
            dayEntry.SetFont(FONT_ID, FONT_SIZE);
            dayEntry.SetTextColor(textColor);
            dayEntry.SetHintTextColor(hintColor);
            dayEntry.SetRoundDrawable(whiteColor, 10, ColorsService.BaseLighten40.ToColor(), this.Context);
            // The phone input type brings up a numeric keypad. OnlyDigits and a 2-character limit
            // restrict the day to 0–99; DateTime rejects values out of range.
            dayEntry.InputType = Android.Text.InputTypes.ClassPhone;
            dayEntry.OnlyDigits();
            dayEntry.SetMaxLength(2);
            dayEntry.Hint = StringsService.RegisterViewDayPlaceholder;
            // Hides the keyboard, waits 300 ms and opens the month popup, which continues the
            // entry flow from day to month.
            dayEntry.EditorAction += async (s, e) => { WalletApplication.CurrentActivity.HideKeyboard(); await Task.Delay(300).ConfigureAwait(true); this.ShowMonthPopUp(); };
            // Both gaining and losing focus come here. Gaining focus shows Entering, and losing
            // focus triggers parsing and validation.
            dayEntry.FocusChange += (s, e) => OnEntryFocusChange(dayEntry);
            dayEntry.SetCursorColor(ColorsService.Secondary.ToColor());
        }

        void InitMonthEntry(Color textColor, Color hintColor)
        {
            monthLy = new RelativeLayout(this.Context);
            // Weight 2 makes the month box twice as wide as the day and year fields.
            monthLy.SetLinearLayoutParameters(0, LayoutParams.MatchParent, 2.0f);
            monthLy.SetRoundDrawable(whiteColor, 10, ColorsService.BaseLighten40.ToColor(), this.Context);
            monthLy.SetPadding(10, 10, this.Context);

            var arrow = new ImageView(this.Context);
            // A 24 dp arrow icon pinned to the end of the box and centered vertically.
            arrow.SetRelativeLayoutParameters(24.DpsToPixels(this.Context), 24.DpsToPixels(this.Context), new[] { LayoutRules.AlignParentEnd, LayoutRules.CenterVertical });
            arrow.Background = Extensions.GetDrawable(Resource.Drawable.ic_picker_down);
            monthLy.AddView(arrow);

            this.monthEntry = new TextView(this.Context);
            monthEntry.SetRelativeLayoutParameters(LayoutParams.MatchParent, LayoutParams.WrapContent, new[] { LayoutRules.CenterVertical });
            monthEntry.SetFont(FONT_ID, FONT_SIZE);
            monthEntry.SetTextColor(textColor);
            monthEntry.SetHintTextColor(hintColor);
            monthEntry.Background = new ColorDrawable(Color.Transparent);
            monthLy.AddView(monthEntry);
            // The click is handled on the container, not on the month label. monthEntry is a plain
            // TextView, so the month can only be chosen through the popup.
            monthLy.Click += (s, e) => ShowMonthPopUp();

            monthEntry.Hint = StringsService.RegisterViewMonthPlaceholder;
        }

        void InitYearEntry(Color textColor, Color hintColor)
        {
            this.yearEntry = new EditText(this.Context);
            yearEntry.SetLinearLayoutParameters(0, LayoutParams.MatchParent, 1);
            yearEntry.SetPadding(10, 0, this.Context);
            yearEntry.SetFont(FONT_ID, FONT_SIZE);
            yearEntry.SetTextColor(textColor);
            yearEntry.SetHintTextColor(hintColor);
            yearEntry.SetRoundDrawable(whiteColor, 10, ColorsService.BaseLighten40.ToColor(), this.Context);
            yearEntry.OnlyDigits();
            // Four digits allow years 0–9999. Year 0 parses as an integer but fails in the
            // DateTime constructor, so date becomes null.
            yearEntry.SetMaxLength(4);
            // Delegates run in the order they were subscribed. This handler re-parses and
            // validates first, so subscribers to the public EditorAction see the updated Date and
            // State.
            yearEntry.EditorAction += (s, e) => { WalletApplication.CurrentActivity.HideKeyboard(); OnEntryFocusChange(yearEntry); };
            yearEntry.EditorAction += (s, e) => EditorAction?.Invoke(this, EventArgs.Empty);
            yearEntry.FocusChange += (s, e) => OnEntryFocusChange(yearEntry);
            yearEntry.Hint = StringsService.RegisterViewYearPlaceholder;
            yearEntry.SetCursorColor(ColorsService.Secondary.ToColor());
        }

        /// <summary>
        /// True only when the day, month and year texts are all null or empty.
        /// </summary>
        bool IsEmpty() => string.IsNullOrEmpty(yearEntry.Text) && string.IsNullOrEmpty(dayEntry.Text) && string.IsNullOrEmpty(monthEntry.Text);

        /// <summary>
        /// A static field, so it is set before any instance constructor runs Initialize, which
        /// reads it through the Init*Entry calls.
        /// </summary>
        static readonly int FONT_ID = Resource.Font.montserrat_regular;
    }
}
