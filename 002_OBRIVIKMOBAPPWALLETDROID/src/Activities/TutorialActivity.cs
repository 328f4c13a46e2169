/*
 * Shows the tutorial menu: a centred welcome message, a question, and a list of tappable option
 * rows built in code. The view model supplies all three through properties. Setting OptionList
 * builds one row per item, each running its item's command when tapped. The labels are found in
 * OnCreate, so the properties must be set afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Webkit;
using Android.Widget;
using AndroidX.VectorDrawable.Graphics.Drawable;
using OBRIVIK.MOB.APP.WALLET.DROID.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.ViewModels;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Activities
{
    [Activity(Theme = "@style/Obrivik.Mob.App.Wallet.Base", ScreenOrientation = ScreenOrientation.Portrait)]
    public class TutorialActivity : BaseActivity<TutorialViewModel>, ITutorialView
    {
        private IList<ItemList> optionList;
        private TextView welcomeLabel;
        private TextView questionLabel;

        public string WelcomeMessage
        {
            get => welcomeLabel.Text;
            set => welcomeLabel.Text = value;
        }

        public string Question
        {
            get => questionLabel.Text;
            set => questionLabel.Text = value;
        }

        public IList<ItemList> OptionList
        {
            get => optionList;
            // Builds the rows before storing the list. Rows are added to optionsLy and earlier
            // rows are not removed, so each assignment appends another set.
            set
            {
                LoadOptionList(value);
                optionList = value;
            }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Sets the back-reference first, so the view model can reach this view once it is
            // ready.
            ViewModel.View = this;
            SetContentView(Resource.Layout.activity_tutorial, StringsService.MoreViewItemTutorial, Resource.Drawable.ic_back);

            welcomeLabel = FindViewById<TextView>(Resource.Id.welcomeLabel);
            welcomeLabel.SetFont(Resource.Font.montserrat_medium, 24);
            welcomeLabel.SetTextColor(ColorsService.Primary.ToColor());
            welcomeLabel.TextAlignment = Android.Views.TextAlignment.Center;

            questionLabel = FindViewById<TextView>(Resource.Id.questionLabel);
            questionLabel.SetFont(Resource.Font.montserrat_medium, 18);
            questionLabel.SetTextColor(ColorsService.BaseDarken70.ToColor());
            questionLabel.TextAlignment = Android.Views.TextAlignment.Center;

            // Creates a WebView and loads the bundled SvgLoader.html asset.
            WebView myWebView = new WebView(this);
            myWebView.LoadUrl($"file:///android_asset/{"SvgLoader.html"}");
        }

        private void LoadOptionList(IList<ItemList> appOptionList)
        {
            LinearLayout optionsLy = FindViewById<LinearLayout>(Resource.Id.optionsLy);

            appOptionList.ToList()
                .ForEach(x =>
                {
                    // Puts a 10-unit separator between rows by skipping it for the item that
                    // equals the list's first element. For three items this gives row, gap, row,
                    // gap, row. An empty list adds nothing.
                    if (x != appOptionList.First())
                    {
                        optionsLy.AddSeparator(10, this);
                    }

                    optionsLy.AddView(GetOptionItem(x.Text, x.Command));
                });
        }

        private Android.Views.View GetOptionItem(string text, System.Windows.Input.ICommand command)
        {
            Color textColor = ColorsService.Complementary.ToColor();
            Color arrowColor = ColorsService.Base.ToColor();

            LinearLayout itemLayout = new LinearLayout(this);
            // Width -1 is Android's MATCH_PARENT, and the height is 60 dp.
            itemLayout.SetLayoutParams(-1, 60.DpsToPixels(this));
            itemLayout.SetGravity(Android.Views.GravityFlags.CenterVertical);
            itemLayout.Background = ColorsService.White.ToColorDrawable();
            // The rounded outline, with a 10 dp radius, combined with the 2 dp elevation gives
            // each row a card-like rounded shadow.
            itemLayout.OutlineProvider = new RoundedCornerViewOutlineProvider(10.DpsToPixels(this));
            itemLayout.Elevation = 2.DpsToPixels(this);

            TextView textView = new TextView(this);
            // A zero width with weight 1, and -2 as WRAP_CONTENT for the height, lets the text
            // take whatever space the arrow and spacers leave.
            textView.SetLinearLayoutParameters(0, -2, 1);
            textView.Text = text;
            textView.SetTextColor(textColor);
            textView.SetFont(Resource.Font.montserrat_medium, 16);

            ImageView imageView = new ImageView(this);
            imageView.SetLinearLayoutParameters(24.DpsToPixels());
            // Reuses the back icon rotated 180 degrees, so it points forward as a disclosure
            // arrow.
            imageView.Rotation = 180;
            Drawable drawable = VectorDrawableCompat.Create(Resources, Resource.Drawable.ic_back, null).WithTint(arrowColor);
            imageView.SetImageDrawable(drawable);

            // The row's children run: 20-unit spacer, text, arrow, 20-unit spacer.
            itemLayout.AddSeparator(20, this);
            itemLayout.AddView(textView);
            itemLayout.AddView(imageView);
            itemLayout.AddSeparator(20, this);

            // A null command makes the tap do nothing.
            itemLayout.Click += (s, e) => command?.Execute(null);

            return itemLayout;
        }
    }
}
