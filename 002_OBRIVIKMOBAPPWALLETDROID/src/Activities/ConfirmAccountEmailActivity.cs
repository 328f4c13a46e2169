/*
 * Binds the e-mail confirmation view model to one e-mail entry and a continue button. Both edits
 * and state changes of the entry run FieldsChangedCommand, where the view model can read
 * IsUsernameCorrect and set CanContinue. The keyboard action submits only while Continue is
 * enabled.
 */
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
    /// The signed-in user retypes the account e-mail before a code is sent for a sensitive
    /// action; the title comes from the caller.
    /// </summary>
    [Activity(Theme = "@style/Obrivik.Mob.App.Wallet.Base", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ConfirmAccountEmailActivity : BaseActivity<ConfirmAccountEmailViewModel>, IConfirmAccountEmailView
    {
        #region Fields

        private ObrivikEntry usernameEntry;
        private ObrivikButton continueButton;
        #endregion

        #region Properties

        public string Username
        {
            get => usernameEntry.Text;
            set => usernameEntry.Text = value;
        }

        public Func<string, ControlValidation> UsernameValidation
        {
            get => usernameEntry.Validation;
            set => usernameEntry.Validation = value;
        }

        /// <summary>
        /// Read from the text as it is typed, as on the login screen.
        /// </summary>
        public bool IsUsernameCorrect => usernameEntry.IsTextValid;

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
            // An empty title is passed when the layout is set.
            SetContentView(Resource.Layout.activity_confirm_account_email, string.Empty, Resource.Drawable.ic_back);

            continueButton = FindViewById<ObrivikButton>(Resource.Id.continueButton);
            continueButton.OnClickCommand = ViewModel.ContinueCommand;
            // Starts disabled, so Continue stays off until a field event lets the view model
            // enable it.
            continueButton.Enabled = false;

            usernameEntry = FindViewById<ObrivikEntry>(Resource.Id.usernameEntry);
            // The entry is set up for e-mail input before the handlers are attached.
            usernameEntry.SetupForEmail();
            usernameEntry.StateChanged += (s, e) => ViewModel.FieldsChangedCommand.Execute(null);
            // Both events run the same command; the password screen instead uses one command for
            // each event.
            usernameEntry.TextChanged += (s, e) => ViewModel.FieldsChangedCommand.Execute(null);
            usernameEntry.EditorAction += (s, e) =>
            {
                // The keyboard is hidden whether or not the form can continue.
                HideKeyboard();
                if (CanContinue)
                {
                    ViewModel.ContinueCommand.Execute(null);
                }
            };
        }
        #endregion
    }
}
