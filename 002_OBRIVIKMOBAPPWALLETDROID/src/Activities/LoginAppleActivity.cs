using System;

using Android.App;
using Android.Content.PM;
using Android.OS;

using OBRIVIK.MOB.APP.WALLET.DROID.Controls;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.ViewModels;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Activities
{
    /// <summary>
    /// Sign-in with Apple in the in-app browser. The view model checks every URL the page goes to
    /// and, on the success redirect, hands back the token, which this screen passes to the waiting
    /// login screen before closing. Back steps through the page history first.
    /// </summary>
    [Activity(Theme = "@style/Obrivik.Mob.App.Wallet.Base", ScreenOrientation = ScreenOrientation.Portrait)]
    public class LoginAppleActivity : BaseActivity<LoginAppleViewModel>, ILoginAppleView
    {
        #region Fields

        private InternalBrowser webView;
        #endregion

        #region Properties

        /// <summary>
        /// Held by the browser, whose client asks it before each navigation; a false answer drops
        /// the navigation.
        /// </summary>
        public Func<string, bool> CanNavigateAction
        {
            get => webView.CanNavigateAction;
            set => webView.CanNavigateAction = value;
        }
        #endregion

        #region Methods

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            ViewModel.View = this;
            SetContentView(Resource.Layout.activity_login_apple, StringsService.LoginViewAppleButtonText, Resource.Drawable.ic_back);

            webView = FindViewById<InternalBrowser>(Resource.Id.webView);
        }

        public void LoadAppleLogin(string link)
        {
            webView.LoadUrl(link);
        }

        /// <summary>
        /// The token is handed over before the pop, because the login screen completes the same
        /// wait with no token as soon as it is shown again.
        /// </summary>
        public void CloseAppleLogin(string result)
        {
            LoginActivity.AppleLoginResult?.TrySetResult(result);
            ServiceLocator.Get<INavigationService>().Pop();
        }

        public bool CanGoBack()
        {
            return webView.CanGoBack();
        }

        public void GoBack()
        {
            webView.GoBack();
        }
        #endregion
    }
}
