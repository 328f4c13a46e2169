/*
 * Shows notifications as cells inside a linear layout and lets the user select some of them for
 * deletion. The view model drives the screen through the view-interface methods: ShowNotifications
 * rebuilds the list, SetSelectionMode switches the cells and the select-all header, and the Update
 * methods adjust the icons and the delete button. The selectAll flag is shared by the header
 * toggle and by each cell's selection handler, so the header shows whether every cell is selected.
 * OnCreate must run first, because every other member relies on the views it looks up.
 */
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

using OBRIVIK.MOB.APP.WALLET.DROID.Controls;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.ViewModels;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Activities
{
    [Activity(Theme = "@style/Obrivik.Mob.App.Wallet.Base", ScreenOrientation = ScreenOrientation.Portrait)]
    public class NotificationsActivity : BaseActivity<NotificationsViewModel>, INotificationsView
    {
        private ObrivikButton deleteButton;
        private LinearLayout emptyView;
        private ObrivikButton goToHomeButton;

        private LinearLayout notificationsLy;

        private View selectAllLayout;
        private ImageView selectAllImageView;
        private TextView selectAllTextView;

        private bool selectAll;

        /// <summary>
        /// Returns the notification of each selected cell, in layout order, or an empty list when
        /// none is selected.
        /// </summary>
        public IList<NotificationDto> GetCheckedNotifications()
        {
            return notificationsLy
                .GetNotificationCells()
                .Where(x => x.IsSelected)
                .Select(x => x.Notification)
                .ToList();
        }

        public bool SelectAll
        {
            get { return selectAll; }
            // The setter also swaps the radio icon, tinted primary when on and base when off, so
            // it needs selectAllImageView to be found already.
            set
            {
                selectAll = value;
                var image = selectAll ? Resource.Drawable.radio_button_on : Resource.Drawable.radio_button_off;
                var color = selectAll ? ColorsService.Primary : ColorsService.Base;
                selectAllImageView.SetImageDrawable(image.GetDrawable(color.ToColor()));
            }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Registers this activity with the view model so that it can call back into the
            // INotificationsView methods.
            ViewModel.View = this;

            SetContentView(Resource.Layout.activity_notifications, StringsService.NotificationsViewTitle,
                Resource.Drawable.ic_back);

            // The toolbar trash icon and the bottom delete button both run the same view-model
            // command.
            InitializeRightButton(Resource.Drawable.ic_trash, ViewModel.OnDeleteIconClickedCommand);

            deleteButton = FindViewById<ObrivikButton>(Resource.Id.deleteButton);
            deleteButton.OnClickCommand = ViewModel.OnDeleteIconClickedCommand;

            goToHomeButton = FindViewById<ObrivikButton>(Resource.Id.GoHomeButton);
            goToHomeButton.OnClickCommand = ViewModel.OnBackCommand;

            notificationsLy = FindViewById<LinearLayout>(Resource.Id.notificationsLy);

            InitSelectAllHeader();

            // Set only after InitSelectAllHeader, because the setter uses selectAllImageView.
            SelectAll = false;
        }

        private void InitSelectAllHeader()
        {
            selectAllLayout = FindViewById(Resource.Id.selectAllLayout);
            selectAllImageView = FindViewById<ImageView>(Resource.Id.selectAllImageView);
            selectAllTextView = FindViewById<TextView>(Resource.Id.selectAllTextView);

            selectAllTextView.SetFont(Resource.Font.montserrat_light, 11);
            selectAllTextView.SetTextColor(ColorsService.Base.ToColor());
            selectAllTextView.Text = StringsService.NotificationsViewSelectAll;

            // A tap flips the flag and then pushes the new value to every cell, so all cells end
            // up selected or all cleared.
            selectAllImageView.Click += (s, e) =>
            {
                SelectAll = !SelectAll;
                notificationsLy.GetNotificationCells().ForEach(x => x.IsSelected = selectAll);
            };

            // The header starts collapsed until selection mode is turned on.
            HideSelectAllHeader();
        }

        public void HideSelectAllHeader()
        {
            selectAllImageView.Fade(true);
            // The layout collapses to zero height only after the text fade completes, so the
            // contents disappear before the space closes.
            selectAllTextView.Fade(true,
                () => { selectAllLayout.AnimateHeight(0); });
        }

        public void ShowSelectAllHeader()
        {
            // Each entry into selection mode starts with the header unchecked.
            SelectAll = false;
            // This is the reverse of hiding: the layout expands to 30 dp first, and only then do
            // the image and text fade in.
            selectAllLayout.AnimateHeight(this.DpsToPixels(30), () =>
            {
                selectAllImageView.Fade(false);
                selectAllTextView.Fade(false);
            });
        }

        public void UpdateBackIcon(string imageName)
        {
            closeButton.Background = imageName
                .GetDrawable(ColorsService.Complementary.ToColor());
        }

        public void UpdateDeleteButton(bool isVisible, bool isEnabled)
        {
            // Gone removes the button from the layout instead of leaving an empty gap.
            deleteButton.Visibility = isVisible ? ViewStates.Visible : ViewStates.Gone;
            deleteButton.Enabled = isEnabled;
        }

        public void UpdateDeleteIcon(bool enabled)
        {
            // Rebuilds the toolbar button, tinted complementary when enabled and base otherwise.
            InitializeRightButton(Resource.Drawable.ic_trash, ViewModel.OnDeleteIconClickedCommand,
                enabled ? ColorsService.Complementary : ColorsService.Base);
        }

        public void UpdateNotification(NotificationDto notification)
        {
            // Cells are matched by Identifier, and a notification with no matching cell is
            // ignored.
            var cell = notificationsLy
                .GetNotificationCells()
                .FirstOrDefault(x => x.Notification.Identifier == notification.Identifier);
            if (cell != null) cell.Notification = notification;
        }

        public void SetSelectionMode(bool isSelection)
        {
            notificationsLy.GetNotificationCells().ForEach(x => x.IsSelectable = isSelection);
            if (isSelection)
                ShowSelectAllHeader();
            else
                HideSelectAllHeader();
        }

        public void ShowNotifications(IList<NotificationDto> notifications)
        {
            // The clear and each AddView below are all posted to the UI thread in order, so new
            // cells land after the old ones are removed.
            RunOnUiThread(() => { notificationsLy.RemoveAllViews(); });

            if (notifications.Any())
            {
                notifications.ToList().ForEach(notification =>
                {
                    // For three items, the first gets isFirst, the third gets isLast, and the
                    // middle gets neither; a single item gets both.
                    var isFirst = notifications.FirstOrDefault() == notification;
                    var isLast = notifications.LastOrDefault() == notification;

                    var cell = new NotificationCell(this, notification, isFirst, isLast);

                    // Any change tells the view model and recomputes SelectAll, so the header
                    // turns on only when every cell is selected.
                    cell.IsSelectedChanged += (s, e) =>
                    {
                        ViewModel.CheckedItemsChangedCommand.Execute(null);
                        SelectAll = notificationsLy.GetNotificationCells().All(x => x.IsSelected);
                    };
                    // Each handler captures its own notification and passes it to the click
                    // command.
                    cell.Tapped += (s, e) => { ViewModel.OnNotificationClickedCommand.Execute(notification); };

                    RunOnUiThread(() => { notificationsLy.AddView(cell); });

                });

                RunOnUiThread(() => { goToHomeButton.Visibility = ViewStates.Gone; });
            }
            else
                RunOnUiThread(() =>
                {
                    // Reusing the cached empty view is possible because RemoveAllViews detached it
                    // from this layout.
                    notificationsLy.AddView(GetEmptyView());
                    goToHomeButton.Visibility = ViewStates.Visible;
                });
        }

        /// <summary>
        /// Builds the empty-state view once and then returns the same instance on later calls.
        /// </summary>
        private View GetEmptyView()
        {
            if (emptyView != null)
                return emptyView;

            emptyView = new LinearLayout(this);
            emptyView.SetLayoutParamsMatchWrap();
            emptyView.Orientation = Orientation.Vertical;

            var imageFrame = new MaskableFrameLayout(this);
            imageFrame.SetLayoutParamsMatchWrap();
            // The image is clipped to the shape of the alert mask drawable.
            imageFrame.SetDrawableMaskId(Resource.Drawable.alert_mask);

            var emptyImage = new ImageView(this);
            emptyImage.SetLayoutParamsMatchWrap();
            emptyImage.Background = Resource.Drawable.alert_no_notifications.GetDrawable();

            imageFrame.AddView(emptyImage);

            var emptyLabel = new TextView(this);
            emptyLabel.SetLayoutParamsMatchWrap();
            emptyLabel.Gravity = GravityFlags.Center;
            emptyLabel.SetPadding(20, 20, this);
            emptyLabel.SetFont(Resource.Font.churchward_lorina_regular, 30);
            emptyLabel.SetTextColor(ColorsService.Primary.ToColor());
            emptyLabel.Text = StringsService.NoNotifications;

            emptyView.AddViews(imageFrame, emptyLabel);

            return emptyView;
        }
    }
}
