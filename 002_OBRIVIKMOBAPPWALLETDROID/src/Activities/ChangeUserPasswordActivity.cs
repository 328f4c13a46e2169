using Android.App;
using Android.Content.PM;
using Android.OS;
using OBRIVIK.MOB.APP.WALLET.ViewModels;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Activities
{
    /// <summary>
    /// The new password after a recovery code was confirmed. There is no way back from here (the
    /// view model makes back do nothing), so the toolbar has no back button.
    /// </summary>
    [Activity(Theme = "@style/Obrivik.Mob.App.Wallet.Base", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ChangeUserPasswordActivity : PasswordValidatorActivity<ChangeUserPasswordViewModel>, IChangeUserPasswordView
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            ViewModel.View = this;
            SetContentView(Resource.Layout.activity_change_user_password, StringsService.ChangeUserPasswordViewTitle);

            InitControlReferences();
        }
    }
}
