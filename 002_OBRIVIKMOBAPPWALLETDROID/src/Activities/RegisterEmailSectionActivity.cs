using System;

using Android.App;
using Android.Content.PM;
using Android.OS;

using OBRIVIK.MOB.APP.WALLET.DROID.Controls;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.ViewModels;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Activities
{
    /// <summary>
    /// First registration step: the e-mail, checked with the server before the password step. A
    /// taken e-mail is shown on the field with the server's message, icon and colour.
    /// </summary>
    [Activity(Theme = "@style/Obrivik.Mob.App.Wallet.Base", ScreenOrientation = ScreenOrientation.Portrait)]
    public class RegisterEmailSectionActivity : BaseActivity<RegisterEmailSectionViewModel>, IRegisterEmailSectionView
    {
        #region Fields

        private ObrivikEntry emailEntry;
        private ObrivikButton continueButton;
        #endregion

        #region Properties

        public string Email
        {
            get => emailEntry.Text;
            set => emailEntry.Text = value;
        }

        public Func<string, ControlValidation> EmailValidation
        {
            get => emailEntry.Validation;
            set => emailEntry.Validation = value;
        }

        /// <summary>
        /// Read from the text as it is typed, as on the login screen, so Continue is enabled while
        /// the field still has focus.
        /// </summary>
        public bool IsEmailOk => emailEntry.IsTextValid;

        public bool CanContinue
        {
            get => continueButton.Enabled;
            set => continueButton.Enabled = value;
        }
        #endregion

        #region Methods

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            ViewModel.View = this;
            SetContentView(Resource.Layout.activity_register_email_section, StringsService.RegisterEmailSectionView, Resource.Drawable.ic_back);

            continueButton = FindViewById<ObrivikButton>(Resource.Id.continueButton);
            continueButton.OnClickCommand = ViewModel.ContinueCommand;

            emailEntry = FindViewById<ObrivikEntry>(Resource.Id.emailEntry);
            emailEntry.SetupForEmail();
            emailEntry.StateChanged += (s, e) => ViewModel.FieldsChangedCommand.Execute(null);
            emailEntry.TextChanged += (s, e) => ViewModel.FieldsChangedCommand.Execute(null);
            emailEntry.EditorAction += (s, e) =>
            {
                HideKeyboard();
                // Continues from the keyboard only when the button is enabled, matching a tap.
                if (CanContinue)
                {
                    ViewModel.ContinueCommand.Execute(null);
                }
            };
        }

        public void ShowErrorEmailAvailavility(string error, string iconName, string hexColor)
        {
            emailEntry.ShowError(error, iconName, hexColor);
        }
        #endregion
    }
}
