using Android.App;
using Android.Content.PM;
using Android.OS;

using OBRIVIK.MOB.APP.WALLET.DROID.Controls;
using OBRIVIK.MOB.APP.WALLET.ViewModels;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Activities
{
    /// <summary>
    /// The signed-in user's name, surname and date of birth, editable, with the account e-mail
    /// shown for reference. Save is enabled once a field has changed and the names are valid.
    /// </summary>
    [Activity(Theme = "@style/Obrivik.Mob.App.Wallet.Base", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ProfileActivity : UserPersonalInformationActivity<ProfileViewModel>, IProfileView
    {
        #region Fields

        private ObrivikEntry emailEntry;
        #endregion

        #region Properties

        public string Email
        {
            get => emailEntry.Text;
            set => emailEntry.Text = value;
        }
        #endregion

        #region Methods

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            ViewModel.View = this;
            SetContentView(Resource.Layout.activity_profile, StringsService.ProfileViewTitle, Resource.Drawable.ic_back);

            // The e-mail is changed from its own screen, so here it is only shown.
            emailEntry = FindViewById<ObrivikEntry>(Resource.Id.emailEntry);
            emailEntry.Enabled = false;

            firstNameEntry = FindViewById<ObrivikEntry>(Resource.Id.firstNameEntry);
            lastNameEntry = FindViewById<ObrivikEntry>(Resource.Id.lastNameEntry);
            dateOfBirthEntry = FindViewById<ObrivikDateEntry>(Resource.Id.dateOfBirthEntry);
            dateOfBirthEntry.Placeholder = StringsService.RegisterViewDateOfBirthPlaceholder;
            continueButton = FindViewById<ObrivikButton>(Resource.Id.continueButton);
            continueButton.OnClickCommand = ViewModel.ContinueCommand;

            // The keyboard's action key moves on to the next name; on the last name it closes the
            // keyboard, which validates both names and so updates the save button.
            firstNameEntry.EditorAction += (s, e) => lastNameEntry.RequestFocus();
            lastNameEntry.EditorAction += (s, e) => HideKeyboard();

            firstNameEntry.StateChanged += (s, e) => ViewModel.FieldsChangedCommand.Execute(null);
            lastNameEntry.StateChanged += (s, e) => ViewModel.FieldsChangedCommand.Execute(null);
            dateOfBirthEntry.StateChanged += (s, e) => ViewModel.FieldsChangedCommand.Execute(null);
        }
        #endregion
    }
}
