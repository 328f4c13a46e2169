using Android.App;
using Android.Content.PM;
using Android.OS;

using OBRIVIK.MOB.APP.WALLET.ViewModels;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Activities
{
    /// <summary>
    /// Second registration step: the password and its confirmation with the rule icons. It uses
    /// the new-password layout with the registration placeholders; its e-mail entry stays hidden.
    /// </summary>
    [Activity(Theme = "@style/Obrivik.Mob.App.Wallet.Base", ScreenOrientation = ScreenOrientation.Portrait)]
    public class RegisterPasswordSectionActivity : PasswordValidatorActivity<RegisterPasswordSectionViewModel>, IRegisterPasswordSectionView
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            ViewModel.View = this;
            SetContentView(Resource.Layout.activity_change_user_password, StringsService.RegisterPasswordSectionView, Resource.Drawable.ic_back);

            InitControlReferences();
            passwordEntry.Placeholder = StringsService.RegisterViewPasswordPlacehoder;
            passwordConfirmationEntry.Placeholder = StringsService.RegisterViewPasswordConfirmationPlaceholder;
            continueButton.Text = StringsService.RegisterViewContinueButton;
        }
    }
}
