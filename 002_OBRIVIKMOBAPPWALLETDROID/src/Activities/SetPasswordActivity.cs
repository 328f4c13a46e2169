/*
 * Shows the password screen with a read-only email field at the top, using the change-password
 * layout. The view model sets and reads the email through Email, which reads and writes the
 * entry's text directly. The entry is only located in OnCreate, so Email works after OnCreate has
 * run.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using OBRIVIK.MOB.APP.WALLET.DROID.Controls;
using OBRIVIK.MOB.APP.WALLET.ViewModels;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Activities
{
    [Activity(Theme = "@style/Obrivik.Mob.App.Wallet.Base", ScreenOrientation = ScreenOrientation.Portrait)]
    public class SetPasswordActivity : PasswordValidatorActivity<SetPasswordViewModel>, ISetPasswordView
    {
        private ObrivikEntry emailEntry;

        public string Email
        {
            get => emailEntry.Text;
            set => emailEntry.Text = value;
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            ViewModel.View = this;
            SetContentView(Resource.Layout.activity_change_user_password, StringsService.SetPasswordViewTitle, Resource.Drawable.ic_back);

            InitEmailEntry();
            // Runs after the email entry is set up, leaving the base class's validation controls
            // to be found in the same content view.
            InitControlReferences();
        }

        private void InitEmailEntry()
        {
            emailEntry = FindViewById<ObrivikEntry>(Resource.Id.emailEntry);
            emailEntry.Placeholder = StringsService.SetPasswordViewEmailPlaceholder;

            // Disabled and centred, the entry only displays the address and cannot be edited.
            emailEntry.Enabled = false;
            emailEntry.EditText.TextAlignment = Android.Views.TextAlignment.Center;
            emailEntry.Visibility = Android.Views.ViewStates.Visible;
        }
    }
}
