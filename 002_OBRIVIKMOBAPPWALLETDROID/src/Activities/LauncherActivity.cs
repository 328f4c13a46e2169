using Android.App;
using Android.Content.PM;
using Android.OS;

using OBRIVIK.MOB.APP.WALLET.DROID.Controls;
using OBRIVIK.MOB.APP.WALLET.ViewModels;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Activities
{
    /// <summary>
    /// Start screen with the login and register buttons; the view model forwards to login by
    /// itself when navigation brought an e-mail, a second-factor user or an open session.
    /// </summary>
    [Activity(Theme = "@style/Obrivik.Mob.App.Wallet.Base", ScreenOrientation = ScreenOrientation.Portrait)]
    public class LauncherActivity : BaseActivity<LauncherViewModel>, IView
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            ViewModel.View = this;
            SetContentView(Resource.Layout.activity_launcher, string.Empty);

            FindViewById<ObrivikButton>(Resource.Id.loginButton).OnClickCommand = ViewModel.GoToLoginCommand;
            FindViewById<ObrivikButton>(Resource.Id.registerButton).OnClickCommand = ViewModel.GoToSignUpCommand;
        }
    }
}
