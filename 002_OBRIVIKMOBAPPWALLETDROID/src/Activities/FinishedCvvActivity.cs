/*
 * Displays the confirmation that the dynamic CVV was turned on, filled by FinishedCvvViewModel
 * through the IFinishedCvvView properties. OnCreate finds the views and binds the two buttons to
 * the view model's EnrolledStoresCommand and CvvCommand. The setters then write straight into
 * those views, so they need OnCreate to have run and must be called on the UI thread.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;

using OBRIVIK.MOB.APP.WALLET.DROID.Controls;
using OBRIVIK.MOB.APP.WALLET.ViewModels;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Activities
{
    /// <summary>
    /// Shown once the dynamic CVV is turned on: an image, a subtitle and a message, and the two ways on, the
    /// enrolled stores and the CVV itself.
    /// </summary>
    [Activity(Theme = "@style/Obrivik.Mob.App.Wallet.Base", ScreenOrientation = ScreenOrientation.Portrait)]
    public class FinishedCvvActivity : BaseActivity<FinishedCvvViewModel>, IFinishedCvvView
    {
        #region Fields

        private ImageView imageView;
        private ObrivikLabel subtitleLabel;
        private ObrivikLabel messageLabel;
        private ObrivikButton enrolledStoresButton;
        private ObrivikButton cvvButton;
        /// <summary>
        /// Backing values for the two image properties: the views keep only the drawable, so the
        /// names are held here for the getters.
        /// </summary>
        private string imageName;
        private string cvvButtonIcon;
        #endregion

        #region Properties

        public string ImageName
        {
            get => imageName;
            set
            {
                imageName = value;
                // The view model supplies a name, which is turned into a drawable each time it is
                // set.
                imageView.SetImageDrawable(value.GetDrawable());
            }
        }

        public string Subtitle
        {
            get => subtitleLabel.Text;
            set => subtitleLabel.Text = value;
        }

        public string Message
        {
            get => messageLabel.Text;
            set => messageLabel.Text = value;
        }

        public string EnrolledStoresButtonText
        {
            get => enrolledStoresButton.Text;
            set => enrolledStoresButton.Text = value;
        }

        public string CvvButtonText
        {
            get => cvvButton.Text;
            set => cvvButton.Text = value;
        }

        /// <summary>
        /// The drawable's name; the icon shows left of the button's text.
        /// </summary>
        public string CvvButtonIcon
        {
            get => cvvButtonIcon;
            set
            {
                cvvButtonIcon = value;
                cvvButton.Drawable = value.GetDrawable();
            }
        }
        #endregion

        #region Methods

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The view model gets this view before any view is found, so the setters cannot be
            // used until OnCreate has finished.
            ViewModel.View = this;
            // Titled with the activate-CVV string and given a back icon.
            SetContentView(Resource.Layout.activity_finished_cvv, StringsService.ActivateCvvViewTitle, Resource.Drawable.ic_back);

            imageView = FindViewById<ImageView>(Resource.Id.imageView);
            subtitleLabel = FindViewById<ObrivikLabel>(Resource.Id.subtitleLabel);
            messageLabel = FindViewById<ObrivikLabel>(Resource.Id.messageLabel);

            enrolledStoresButton = FindViewById<ObrivikButton>(Resource.Id.enrolledStoresButton);
            enrolledStoresButton.OnClickCommand = ViewModel.EnrolledStoresCommand;

            cvvButton = FindViewById<ObrivikButton>(Resource.Id.cvvButton);
            // Each button's command is taken from the view model once, here.
            cvvButton.OnClickCommand = ViewModel.CvvCommand;
        }
        #endregion
    }
}
