/*
 * Shows each entry of the view model's verification method list as a tappable row with an icon, a
 * title and an italic description, and hands the chosen entry back to the view model. OnCreate
 * links the view model to this activity and finds the row container. It must therefore run before
 * CreateMethodsList, which the view interface exposes for building the rows. Releasing a touch on
 * a row executes the view model's secure code request command with that row's method.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using OBRIVIK.MOB.APP.WALLET.DROID.Controls;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Models.Dtos;
using OBRIVIK.MOB.APP.WALLET.ViewModels;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Activities
{
    [Activity(Theme = "@style/Obrivik.Mob.App.Wallet.Base", ScreenOrientation = ScreenOrientation.Portrait)]
    public class VerificationMethodActivity : BaseActivity<VerificationMethodViewModel>, IVerificationMethodView
    {
        /// <summary>
        /// Assigned in OnCreate; CreateMethodsList appends one row per method to it.
        /// </summary>
        LinearLayout verificationMethodsContainer;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Gives the view model this activity as its IVerificationMethodView, the route by
            // which CreateMethodsList can be reached.
            ViewModel.View = this;
            SetContentView(Resource.Layout.activity_verification_method, StringsService.VerifyAccountTitle, Resource.Drawable.ic_back);

            verificationMethodsContainer = FindViewById<LinearLayout>(Resource.Id.verificationMethodsContainer);
        }

        public void CreateMethodsList()
        {
            foreach (var method in ViewModel.VerificationMethodList)
            {
                var container = new LinearLayout(this);
                container.Orientation = Orientation.Horizontal;
                container.SetRoundDrawable(ColorsService.White.ToColor(), 20, this);
                var containerParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                // Margins are in pixels: 50 on each side and 10 above and below, which separates
                // the rows.
                containerParams.SetMargins(50, 10, 50, 10);

                var iconImage = new ImageView(this);
                // The icon is found at run time by drawable name, so method.Icon must match a
                // drawable resource in this package.
                iconImage.SetImageResource(Resources.GetIdentifier(method.Icon, "drawable", PackageName));
                var iconImageParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                iconImageParams.SetMargins(0, 40, 10, 40);

                var textContainer = new LinearLayout(this);
                textContainer.Orientation = Orientation.Vertical;
                textContainer.SetLayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent);
                var textContainerParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                textContainerParams.SetMargins(0, 40, 10, 40);

                var titleLabel = new ObrivikLabel(this);
                titleLabel.Text = method.Title;
                titleLabel.SetTextColor(ColorsService.Primary.ToColor());
                titleLabel.SetFont(Resource.Font.montserrat_light, 14);

                var descriptionLabel = new ObrivikLabel(this);
                descriptionLabel.SetTextColor(ColorsService.Primary.ToColor());
                descriptionLabel.SetFont(Resource.Font.montserrat_light, 10);
                descriptionLabel.SetTypeface(Android.Graphics.Typeface.Default, Android.Graphics.TypefaceStyle.Italic);
                descriptionLabel.Text = method.Description;

                textContainer.AddView(titleLabel);
                textContainer.AddView(descriptionLabel);

                container.AddView(iconImage, iconImageParams);
                container.AddView(textContainer, textContainerParams);

                // Only the Up action triggers, so one press runs the command once, on release, and
                // not on Down or Move. The lambda captures this iteration's method, so each row
                // sends its own entry.
                container.Touch += (s, e) => { if (e.Event.Action == MotionEventActions.Up) Container_Touch(method); };

                verificationMethodsContainer.AddView(container, containerParams);
            }
        }

        private void Container_Touch(VerificationMethodDto verificationMethod)
        {
            // The tapped DTO is the command parameter; the view model decides what follows.
            ViewModel.RequestSecureCodeCommand.Execute(verificationMethod);
        }
    }
}
