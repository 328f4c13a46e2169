/*
 * Builds one notification row in code and keeps its display in step with three pieces of state:
 * the notification, whether the list is in selection mode, and whether this row is selected. The
 * constructor lays out the radio, the text column and an optional separator, wires the click, then
 * shows the notification and the radio. Setting Notification redraws the texts, while IsSelected
 * and IsSelectable redraw the radio. The list learns of changes through IsSelectedChanged and
 * Tapped.
 */
using System;

using Android.Content;
using Android.Views;
using Android.Widget;

using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Services;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Controls
{
    /// <summary>
    /// One row of the notification list: a selection radio (shown only in selection mode), the
    /// title (bold until the notification has been seen), the body and the date. A tap toggles the
    /// selection in selection mode and raises Tapped otherwise.
    /// </summary>
    public class NotificationCell : LinearLayout
    {
        #region Constants

        private const int PADDING_DPS = 16;
        private const int RADIO_SIZE_DPS = 24;
        /// <summary>
        /// Longer bodies are cut to two lines and end with an ellipsis.
        /// </summary>
        private const int BODY_MAX_LINES = 2;
        #endregion

        #region Fields

        private readonly ImageView radioImageView;
        private readonly TextView titleLabel;
        private readonly TextView bodyLabel;
        private readonly TextView dateLabel;

        private NotificationDto notification;
        private bool isSelected;
        private bool isSelectable;
        #endregion

        #region Events

        public event EventHandler IsSelectedChanged;

        public event EventHandler Tapped;
        #endregion

        #region Properties

        /// <summary>
        /// Looked up on every read rather than cached.
        /// </summary>
        private static IColorsService ColorsService => ServiceLocator.Get<IColorsService>();

        public NotificationDto Notification
        {
            get => notification;
            set
            {
                notification = value;
                // Redraws the texts at once; the radio is not touched.
                ShowNotification();
            }
        }

        /// <summary>
        /// IsSelectedChanged is raised only when the value changes.
        /// </summary>
        public bool IsSelected
        {
            get => isSelected;
            set
            {
                // Setting the same value is ignored, so listeners are not told twice.
                if (isSelected == value)
                {
                    return;
                }

                isSelected = value;
                ShowRadio();
                IsSelectedChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Leaving selection mode clears the selection without raising IsSelectedChanged.
        /// </summary>
        public bool IsSelectable
        {
            get => isSelectable;
            set
            {
                isSelectable = value;
                if (!isSelectable)
                {
                    // The field is set directly, not through IsSelected, so no event is raised;
                    // the radio is still redrawn below.
                    isSelected = false;
                }

                // Gone rather than Invisible, so the texts take the radio's space outside
                // selection mode.
                radioImageView.Visibility = isSelectable ? ViewStates.Visible : ViewStates.Gone;
                ShowRadio();
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// The first cell gets extra space above it; every cell but the last ends with a separator
        /// line.
        /// </summary>
        public NotificationCell(Context context, NotificationDto notification, bool isFirst, bool isLast) : base(context)
        {
            Orientation = Orientation.Vertical;
            this.SetLayoutParamsMatchWrap();

            var row = new LinearLayout(context) { Orientation = Orientation.Horizontal };
            row.SetLayoutParamsMatchWrap();
            row.SetGravity(GravityFlags.CenterVertical);
            // The first row gets full top padding and the others half: with 16, that is 16 above
            // the first and 8 above the rest, plus 8 below each.
            row.SetPadding(PADDING_DPS, isFirst ? PADDING_DPS : PADDING_DPS / 2, PADDING_DPS, PADDING_DPS / 2, context);

            radioImageView = new ImageView(context) { Visibility = ViewStates.Gone };
            radioImageView.SetLinearLayoutParameters(RADIO_SIZE_DPS.DpsToPixels(context));

            var texts = new LinearLayout(context) { Orientation = Orientation.Vertical };
            // Zero width with weight 1 lets the text column fill whatever the radio leaves.
            texts.SetLinearLayoutParameters(0, Extensions.WRAP_CONTENT, 1);
            texts.SetPadding(PADDING_DPS / 2, 0, 0, 0, context);

            titleLabel = new TextView(context);
            titleLabel.SetTextColor(ColorsService.Secondary.ToColor());

            bodyLabel = new TextView(context);
            bodyLabel.SetMaxLines(BODY_MAX_LINES);
            bodyLabel.Ellipsize = Android.Text.TextUtils.TruncateAt.End;
            bodyLabel.SetFont(Resource.Font.montserrat_light, 12);
            bodyLabel.SetTextColor(ColorsService.Base.ToColor());

            dateLabel = new TextView(context);
            dateLabel.SetFont(Resource.Font.montserrat_regular, 10);
            dateLabel.SetTextColor(ColorsService.BaseLighten40.ToColor());

            texts.AddViews(titleLabel, bodyLabel, dateLabel);
            row.AddViews(radioImageView, texts);
            AddView(row);

            if (!isLast)
            {
                var separator = new View(context);
                separator.SetLayoutParams(Extensions.MATCH_PARENT, 1.DpsToPixels(context));
                separator.SetBackgroundColor(ColorsService.BaseLighten20.ToColor());
                AddView(separator);
            }

            Click += (s, e) =>
            {
                // The whole cell handles the click, so a tap anywhere on the row counts.
                if (IsSelectable)
                {
                    // Goes through the setter, so the radio redraws and IsSelectedChanged fires.
                    IsSelected = !IsSelected;
                }
                else
                {
                    Tapped?.Invoke(this, EventArgs.Empty);
                }
            };

            // Set through the property so the texts are drawn now; the radio is drawn next in its
            // unselected state.
            Notification = notification;
            ShowRadio();
        }
        #endregion

        #region Methods

        private void ShowNotification()
        {
            titleLabel.Text = notification?.Title ?? string.Empty;
            // Seen notifications use the regular font; unseen or missing ones stay bold.
            titleLabel.SetFont(notification?.IsSeen == true ? Resource.Font.montserrat_regular : Resource.Font.montserrat_bold, 14);
            bodyLabel.Text = notification?.Body ?? string.Empty;
            dateLabel.Text = notification.GetDateString();
        }

        private void ShowRadio()
        {
            // Selected rows get the filled radio in the primary colour, others the empty one in
            // the base colour.
            var image = isSelected ? Resource.Drawable.radio_button_on : Resource.Drawable.radio_button_off;
            var color = isSelected ? ColorsService.Primary : ColorsService.Base;
            radioImageView.SetImageDrawable(image.GetDrawable(color.ToColor()));
        }
        #endregion
    }
}
