/*
 * Hosts an InternalBrowser that the view model drives. It loads URLs, queries and performs back
 * navigation, filters navigation through CanNavigateAction, and swaps the back button icon. A
 * translucent progress overlay is shown when a page starts loading and hidden when it finishes.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Webkit;
using Android.Widget;
using OBRIVIK.MOB.APP.WALLET.DROID.Controls;
using OBRIVIK.MOB.APP.WALLET.ViewModels;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Activities
{
    [Activity(Theme = "@style/Obrivik.Mob.App.Wallet.Base", ScreenOrientation = ScreenOrientation.Portrait)]
    public class WebViewActivity : BaseActivity<WebViewViewModel>, IWebViewView
    {
        private InternalBrowser webView;
        private Android.Views.View progressView;

        /// <summary>
        /// Passes straight through to the browser, so it can only be used after OnCreate has found
        /// webView.
        /// </summary>
        public Func<string, bool> CanNavigateAction
        {
            get => webView.CanNavigateAction;
            set => webView.CanNavigateAction = value;
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            ViewModel.View = this;
            SetContentView(Resource.Layout.activity_web_view, StringsService.AppName, Resource.Drawable.ic_back);

            webView = FindViewById<InternalBrowser>(Resource.Id.webView);
            InitProgress();

            // InitProgress runs before these handlers are attached, so progressView is set when
            // they fire.
            webView.OnPageStartedEvent += (s, e) =>
            {
                progressView.Visibility = Android.Views.ViewStates.Visible;
            };

            webView.OnPageFinished += (s, e) =>
            {
                progressView.Visibility = Android.Views.ViewStates.Gone;
            };
        }

        public void LoadUrl(Uri url)
        {
            // A null URL is ignored. Otherwise the absolute form of the URI is loaded.
            if (url != null)
            {
                webView.LoadUrl(url.AbsoluteUri);
            }
        }

        public bool CanGoBack()
        {
            return webView.CanGoBack();
        }

        public void GoBack()
        {
            webView.GoBack();
        }

        public void ChangeBackButtonIcon(string imageName)
        {
            // closeButton comes from the base activity. The named image is applied as its
            // background, tinted Complementary.
            closeButton.Background = imageName.GetDrawable(ColorsService.Complementary.ToColor());
        }

        public void InitProgress()
        {
            progressView = FindViewById(Resource.Id.progressLy);
            // Making the overlay clickable lets it consume taps, so content underneath does not
            // react while a page loads.
            progressView.Clickable = true;

            var transparentWhiteColor = ColorsService.White.ToColor();
            // Alpha 200 out of 255 leaves the white overlay slightly see-through.
            transparentWhiteColor.A = 200;
            progressView.SetBackgroundColor(transparentWhiteColor);
        }
    }
}
