using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

using OBRIVIK.MOB.APP.WALLET.DROID.Controls;
using OBRIVIK.MOB.APP.WALLET.ViewModels;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Activities
{
    /// <summary>
    /// Full-screen alert with image, a message the view model rewrites every second with the time
    /// left, and an accept button. The title is the toolbar's.
    /// </summary>
    [Activity(Theme = "@style/Obrivik.Mob.App.Wallet.Base", ScreenOrientation = ScreenOrientation.Portrait)]
    public class AlertWithTimerActivity : BaseActivity<AlertWithTimerViewModel>, IAlertWithTimerView
    {
        #region Fields

        private ImageView imageView;
        private TextView messageLabel;
        private ObrivikButton acceptButton;
        private string imageName;
        #endregion

        #region Properties

        /// <summary>
        /// An empty name hides the image.
        /// </summary>
        public string ImageName
        {
            get => imageName;
            set
            {
                imageName = value;
                imageView.SetImageDrawable(value.GetDrawable());
                imageView.Visibility = string.IsNullOrEmpty(value) ? ViewStates.Gone : ViewStates.Visible;
            }
        }

        /// <summary>
        /// Set by the view model's countdown, so the label is written on the UI thread.
        /// </summary>
        public string Message
        {
            get => messageLabel.Text;
            set => RunOnUiThread(() => messageLabel.Text = value);
        }

        public string AcceptButtonText
        {
            get => acceptButton.Text;
            set => acceptButton.Text = value;
        }
        #endregion

        #region Methods

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            ViewModel.View = this;
            SetContentView(Resource.Layout.activity_alert_with_timer, string.Empty);

            imageView = FindViewById<ImageView>(Resource.Id.imageView);
            messageLabel = FindViewById<TextView>(Resource.Id.messageLabel);

            acceptButton = FindViewById<ObrivikButton>(Resource.Id.acceptButton);
            acceptButton.OnClickCommand = ViewModel.ContinueCommand;
        }
        #endregion
    }
}
