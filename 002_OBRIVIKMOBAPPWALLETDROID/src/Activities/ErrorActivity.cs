/*
 * Binds the full-screen error layout to its view model. OnCreate attaches this screen as the view,
 * inflates the layout with an empty title, looks up the image and message views, and gives the
 * retry button the view model's command. The ImageName and ErrorMessage setters write straight
 * into those views, so they only work once OnCreate has found them.
 */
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
    /// Full-screen error (no connection, server error, invalid data) with its image, message and a
    /// Retry button that closes the screen and runs the caller's action again.
    /// </summary>
    [Activity(Theme = "@style/Obrivik.Mob.App.Wallet.Base", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ErrorActivity : BaseActivity<ErrorViewModel>, IErrorView
    {
        #region Fields

        private ImageView imageView;
        private TextView errorMessageLabel;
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
                // Gone rather than Invisible, so a null or empty name leaves no blank space where
                // the image would be.
                imageView.Visibility = string.IsNullOrEmpty(value) ? ViewStates.Gone : ViewStates.Visible;
            }
        }

        public string ErrorMessage
        {
            get => errorMessageLabel.Text;
            set => errorMessageLabel.Text = value;
        }
        #endregion

        #region Methods

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            ViewModel.View = this;
            // The empty string gives this screen no title text.
            SetContentView(Resource.Layout.activity_error, string.Empty);

            imageView = FindViewById<ImageView>(Resource.Id.imageView);
            errorMessageLabel = FindViewById<TextView>(Resource.Id.errorMessageLabel);

            // The button runs RetryCommand itself, so this screen needs no click handler of its
            // own.
            FindViewById<ObrivikButton>(Resource.Id.retryButton).OnClickCommand = ViewModel.RetryCommand;
        }
        #endregion
    }
}
