/*
 * Shows one notification for NotificationDetailViewModel. OnCreate binds the view model, gives the
 * title, date and body labels their fonts and colours, and wires the accept button to
 * OnAcceptCommand. The view model fills the notification property and then calls
 * ShowNotificationAsync to put it on screen. It calls ShowDeleteIcon when deleting is offered.
 * ShowNotificationAsync uses the labels found in OnCreate, so it must come after it.
 */
using System.Threading.Tasks;

using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

using OBRIVIK.MOB.APP.WALLET.DROID.Controls;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.ViewModels;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Activities
{
    /// <summary>
    /// One notification: title, date, image (when it has one) and body, with an accept button that
    /// opens its link; the delete icon shows only when the view model asks for it.
    /// </summary>
    [Activity(Theme = "@style/Obrivik.Mob.App.Wallet.Base", ScreenOrientation = ScreenOrientation.Portrait)]
    public class NotificationDetailActivity : BaseActivity<NotificationDetailViewModel>, INotificationDetailView
    {
        #region Fields

        TextView titleLabel;
        TextView dateLabel;
        TextView bodyLabel;
        ImageView imageView;
        #endregion

        #region Properties

        /// <summary>
        /// Set by the view model before ShowNotificationAsync; changing it alone redraws nothing.
        /// </summary>
        public NotificationDto notification { get; set; }
        #endregion

        #region Methods

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            ViewModel.View = this;
            SetContentView(Resource.Layout.activity_notification_detail, StringsService.NotificationsViewTitle, Resource.Drawable.ic_back);

            titleLabel = FindViewById<TextView>(Resource.Id.titleLabel);
            titleLabel.SetFont(Resource.Font.montserrat_bold, 16);
            titleLabel.SetTextColor(ColorsService.Secondary.ToColor());

            dateLabel = FindViewById<TextView>(Resource.Id.dateLabel);
            dateLabel.SetFont(Resource.Font.montserrat_regular, 10);
            dateLabel.SetTextColor(ColorsService.BaseLighten40.ToColor());

            bodyLabel = FindViewById<TextView>(Resource.Id.bodyLabel);
            bodyLabel.SetFont(Resource.Font.montserrat_light, 14);
            bodyLabel.SetTextColor(ColorsService.Base.ToColor());

            imageView = FindViewById<ImageView>(Resource.Id.imageView);

            var acceptButton = FindViewById<ObrivikButton>(Resource.Id.acceptButton);
            acceptButton.OnClickCommand = ViewModel.OnAcceptCommand;
        }

        public async Task ShowNotificationAsync()
        {
            // A missing notification or title shows as empty text rather than null.
            titleLabel.Text = notification?.Title ?? string.Empty;
            dateLabel.Text = notification.GetDateString();
            bodyLabel.Text = notification?.Body ?? string.Empty;

            // An image counts as present only when Multimedia is non-empty; for example, an empty
            // string hides the image view.
            var hasImage = !string.IsNullOrEmpty(notification?.Multimedia);
            // Gone, not Invisible, so the body moves up when there is no image.
            imageView.Visibility = hasImage ? ViewStates.Visible : ViewStates.Gone;
            if (hasImage)
            {
                // Awaited, so the task returned to the caller completes only after the image has
                // been set.
                await imageView.SetDrawableAsync(notification.Multimedia);
            }
        }

        public void ShowDeleteIcon()
        {
            // The trash icon becomes the right-hand toolbar button and runs OnDeleteCommand when
            // tapped.
            InitializeRightButton(Resource.Drawable.ic_trash, ViewModel.OnDeleteCommand);
        }
        #endregion
    }
}
