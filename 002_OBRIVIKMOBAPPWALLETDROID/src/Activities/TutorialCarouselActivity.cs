/*
 * Shows tutorial pages in a ViewPager with a row of dot indicators and a close button. The view
 * model assigns Instructions and Pages. Each assignment rebuilds the pager adapter and the dots,
 * so either order works, but viewPager must already exist from OnCreate. Paging recolours the dots
 * so the current page's dot is highlighted. Both the close button and the system back action go to
 * the view model's OnBackCommand.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.ViewPager.Widget;
using OBRIVIK.MOB.APP.WALLET.DROID.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.ViewModels;
using OBRIVIK.MOB.APP.WALLET.Views;
using Android.Graphics;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Activities
{
    [Activity(Theme = "@style/Obrivik.Mob.App.Wallet.Base", ScreenOrientation = ScreenOrientation.Portrait)]
    public class TutorialCarouselActivity : BaseActivity<TutorialCarouselViewModel>, ITutorialCarouselView
    {
        private ViewPager viewPager;
        private string instructions;
        private IList<ItemList> pages;
        /// <summary>
        /// Holds the dots in page order, so a dot's index matches its page position during
        /// recolouring.
        /// </summary>
        private readonly IList<View> dots = new List<View>();

        public string Instructions
        {
            get => instructions;
            set
            {
                instructions = value;
                OnDataChanged();
            }
        }

        public IList<ItemList> Pages
        {
            get => pages;
            set
            {
                pages = value;
                OnDataChanged();
            }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            ViewModel.View = this;
            SetContentView(Resource.Layout.activity_tutorial_carousel, string.Empty);
            this.SetStatusBarColor(ColorsService.BaseLighten80.ToColor());

            viewPager = FindViewById<ViewPager>(Resource.Id.pager);
            viewPager.PageSelected += (s, e) =>
            {
                // Each dot gets the Complementary colour if its index equals the selected page,
                // and Base otherwise. The 4 dp radius on an 8 dp dot makes it a circle.
                dots?.ToList().ForEach(dot =>
                {
                    string color = dots.IndexOf(dot) == e.Position ? ColorsService.Complementary : ColorsService.Base;
                    dot.SetRoundDrawable(color.ToColor(), 4.DpsToPixels(), this);
                });
            };

            ImageView closeImageView = FindViewById<ImageView>(Resource.Id.closeImageView);
            closeImageView.SetImageDrawable(Resource.Drawable.ic_close.GetDrawable());
            closeImageView.Click += (s,e) => OnBackPressed();
        }

        /// <summary>
        /// Replaces the default back handling, so leaving is decided by the view model and not by
        /// finishing the activity directly.
        /// </summary>
        public override void OnBackPressed()
        {
            ViewModel.OnBackCommand.Execute(null);
        }

        private void OnDataChanged()
        {
            // A new adapter is made on each change, so updated pages and instructions replace the
            // old ones together.
            viewPager.Adapter = new TutorialPagerAdapter(SupportFragmentManager)
            {
                Items = pages,
                Instructions = instructions
            };

            dots?.Clear();
            LinearLayout dotsLayout = FindViewById<LinearLayout>(Resource.Id.dotsLayout);
            dotsLayout.RemoveAllViews();
            // Separators bracket every dot. Three pages give gap, dot, gap, dot, gap, dot, gap.
            dotsLayout.AddSeparator(8, this);

            pages?.ToList().ForEach(_ =>
            {
                View newDot = new View(this);
                newDot.SetLayoutParams(8.DpsToPixels());
                newDot.SetRoundDrawable(ColorsService.Base.ToColor(), 4.DpsToPixels(), this);
                dots?.Add(newDot);
                dotsLayout.AddView(newDot);
                dotsLayout.AddSeparator(8, this);
            });

            // Highlights the first dot to match the pager's initial page. With no pages there is
            // no dot, and nothing happens.
            dots?.FirstOrDefault()?.SetRoundDrawable(ColorsService.Complementary.ToColor(), 4.DpsToPixels(), this);
        }
    }
}
