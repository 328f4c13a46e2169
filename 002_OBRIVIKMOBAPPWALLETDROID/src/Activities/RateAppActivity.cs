/*
 * Shows the rating form for RateAppViewModel: five star images, a message, a comment entry, and
 * Rate and Skip buttons. Tapping a star sets Rate to that star's position. The Rate setter redraws
 * all stars, picks the message and enables the Rate button in one place. The view model reads Rate
 * and Comment when SendButtonCommand runs, and Skip runs OnBackCommand. The star views must exist
 * before Rate is set, which is why Rate = 0 is the last step of OnCreate.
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
    /// Rate the app: one to five stars and an optional comment. The message above the stars
    /// follows the rating, and Rate is enabled once a star is chosen.
    /// </summary>
    [Activity(Theme = "@style/Obrivik.Mob.App.Wallet.Base", ScreenOrientation = ScreenOrientation.Portrait)]
    public class RateAppActivity : BaseActivity<RateAppViewModel>, IRateAppView
    {
        #region Fields

        private ImageView[] starImageViews;
        private TextView rateMessageLabel;
        private ObrivikEntry commentEntry;
        private ObrivikButton sendButton;
        /// <summary>
        /// Backs Rate; stars and message are redrawn only through the setter.
        /// </summary>
        private int rate;
        #endregion

        #region Properties

        /// <summary>
        /// The stars up to the rating are filled; 0 means none chosen.
        /// </summary>
        public int Rate
        {
            get => rate;
            set
            {
                rate = value;
                for (int index = 0; index < starImageViews.Length; index++)
                {
                    // Stars before the rating are coloured; for example, rate 3 colours indexes 0
                    // to 2 and greys 3 and 4. Both states use the same outlined drawable and
                    // differ only in tint.
                    string color = index < rate ? ColorsService.Secondary : ColorsService.BaseLighten40;
                    starImageViews[index].SetImageDrawable(Resource.Drawable.ic_star_outlined.GetDrawable(color.ToColor()));
                }

                // 1 or 2 gives the low message, 3 or 4 the medium one, anything above 4 the high
                // one, and 0 the unrated one.
                rateMessageLabel.Text = rate == 0 ? StringsService.RateAppUnratedMessage
                    : rate <= 2 ? StringsService.RateAppLowRatingMessage
                    : rate <= 4 ? StringsService.RateAppMediumRatingMessage
                    : StringsService.RateAppHighRatingMessage;
                // Sending needs a rating; the comment may stay empty.
                sendButton.Enabled = rate > 0;
            }
        }

        public string Comment
        {
            get => commentEntry.Text;
            set => commentEntry.Text = value;
        }
        #endregion

        #region Methods

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            ViewModel.View = this;
            SetContentView(Resource.Layout.activity_rate_app, StringsService.RateAppViewTitle, Resource.Drawable.ic_back);

            rateMessageLabel = FindViewById<TextView>(Resource.Id.rateMessageLabel);
            commentEntry = FindViewById<ObrivikEntry>(Resource.Id.commentEntry);
            commentEntry.EditorAction += (s, e) => HideKeyboard();

            sendButton = FindViewById<ObrivikButton>(Resource.Id.sendButton);
            sendButton.OnClickCommand = ViewModel.SendButtonCommand;
            FindViewById<ObrivikButton>(Resource.Id.skipButton).OnClickCommand = ViewModel.OnBackCommand;

            starImageViews = new[]
            {
                FindViewById<ImageView>(Resource.Id.star1ImageView),
                FindViewById<ImageView>(Resource.Id.star2ImageView),
                FindViewById<ImageView>(Resource.Id.star3ImageView),
                FindViewById<ImageView>(Resource.Id.star4ImageView),
                FindViewById<ImageView>(Resource.Id.star5ImageView),
            };

            for (int index = 0; index < starImageViews.Length; index++)
            {
                // Copied into a local on each pass, so each handler keeps its own star count
                // instead of sharing the loop variable.
                int stars = index + 1;
                starImageViews[index].Click += (s, e) => Rate = stars;
            }

            // Goes through the setter, so stars, message and button start in the unrated state
            // together.
            Rate = 0;
        }
        #endregion
    }
}
