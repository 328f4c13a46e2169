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
    /// Full-screen alert: image, message, an optional highlighted text (for example the e-mail the
    /// alert is about) and an accept button; the cancel button shows only when the view model
    /// gives it a text. The title is the toolbar's.
    /// </summary>
    [Activity(Theme = "@style/Obrivik.Mob.App.Wallet.Base", ScreenOrientation = ScreenOrientation.Portrait)]
    public class AlertActivity : BaseActivity<AlertViewModel>, IAlertView
    {
        #region Fields

        private ImageView imageView;
        private TextView messageLabel;
        private TextView inputTextLabel;
        private ObrivikButton acceptButton;
        private ObrivikButton cancelButton;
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

        public string Message
        {
            get => messageLabel.Text;
            set => SetLabelText(messageLabel, value);
        }

        public string AcceptButtonText
        {
            get => acceptButton.Text;
            set => acceptButton.Text = value;
        }

        /// <summary>
        /// The view model sets this only together with a cancel action, so the button is shown
        /// only when a text is given.
        /// </summary>
        public string CancelButtonText
        {
            get => cancelButton.Text;
            set
            {
                cancelButton.Text = value;
                cancelButton.Visibility = string.IsNullOrEmpty(value) ? ViewStates.Gone : ViewStates.Visible;
            }
        }

        /// <summary>
        /// The value the alert is about (the new or cancelled account's e-mail), shown under the
        /// message; empty hides it.
        /// </summary>
        public string InputText
        {
            get => inputTextLabel.Text;
            set => SetLabelText(inputTextLabel, value);
        }
        #endregion

        #region Methods

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            ViewModel.View = this;
            SetContentView(Resource.Layout.activity_alert, string.Empty);

            imageView = FindViewById<ImageView>(Resource.Id.imageView);
            messageLabel = FindViewById<TextView>(Resource.Id.messageLabel);
            inputTextLabel = FindViewById<TextView>(Resource.Id.inputTextLabel);

            acceptButton = FindViewById<ObrivikButton>(Resource.Id.acceptButton);
            acceptButton.OnClickCommand = ViewModel.ContinueCommand;

            cancelButton = FindViewById<ObrivikButton>(Resource.Id.cancelButton);
            cancelButton.OnClickCommand = ViewModel.CancelCommand;
        }

        /// <summary>
        /// An empty text collapses the label, so no blank gap is left.
        /// </summary>
        private static void SetLabelText(TextView label, string text)
        {
            label.Text = text;
            label.Visibility = string.IsNullOrEmpty(text) ? ViewStates.Gone : ViewStates.Visible;
        }
        #endregion
    }
}
