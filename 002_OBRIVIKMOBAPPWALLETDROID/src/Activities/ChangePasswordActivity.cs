/*
 * Binds the change-password view model to three password entries and a continue button. OnCreate
 * sets the view, finds the controls and hooks each entry's state and text events to view model
 * commands. Those commands can read the validity flags and set CanContinue. The keyboard action
 * moves focus down the fields and submits from the last one. Each entry checks its text with the
 * Validation function the view model assigns, and the flags report that result.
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
    /// Change the password while signed in: the current password, the new one and its
    /// confirmation. A code sent by e-mail confirms the change on the next screens.
    /// </summary>
    [Activity(Theme = "@style/Obrivik.Mob.App.Wallet.Base", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ChangePasswordActivity : BaseActivity<ChangePasswordViewModel>, IChangePasswordView
    {
        #region Fields

        /// <summary>
        /// Found in OnCreate; every property below needs them set.
        /// </summary>
        private ObrivikEntry oldPasswordEntry;
        private ObrivikEntry passwordEntry;
        private ObrivikEntry passwordConfirmationEntry;
        private ObrivikButton continueButton;
        #endregion

        #region Properties

        public string OldPassword
        {
            get => oldPasswordEntry.Text;
            set => oldPasswordEntry.Text = value;
        }

        public Func<string, ControlValidation> OldPasswordValidation
        {
            get => oldPasswordEntry.Validation;
            set => oldPasswordEntry.Validation = value;
        }

        /// <summary>
        /// As on the other forms, read from the text as it is typed, so Continue is enabled as
        /// soon as the three fields are valid.
        /// </summary>
        public bool OldPasswordOk => IsValid(oldPasswordEntry);

        public string Password
        {
            get => passwordEntry.Text;
            set => passwordEntry.Text = value;
        }

        public Func<string, ControlValidation> PasswordValidation
        {
            get => passwordEntry.Validation;
            set => passwordEntry.Validation = value;
        }

        public bool IsPasswordOk => IsValid(passwordEntry);

        public string PasswordConfirmation
        {
            get => passwordConfirmationEntry.Text;
            set => passwordConfirmationEntry.Text = value;
        }

        public Func<string, ControlValidation> PasswordConfirmationValidation
        {
            get => passwordConfirmationEntry.Validation;
            set => passwordConfirmationEntry.Validation = value;
        }

        public bool IsPasswordConfirmationOk => IsValid(passwordConfirmationEntry);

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

            // Set before the commands are read in the lines that follow.
            ViewModel.View = this;
            SetContentView(Resource.Layout.activity_change_password, StringsService.MyAccountChangePassword, Resource.Drawable.ic_back);

            oldPasswordEntry = FindViewById<ObrivikEntry>(Resource.Id.oldPasswordEntry);
            passwordEntry = FindViewById<ObrivikEntry>(Resource.Id.passwordEntry);
            passwordConfirmationEntry = FindViewById<ObrivikEntry>(Resource.Id.passwordConfirmationEntry);
            continueButton = FindViewById<ObrivikButton>(Resource.Id.continueButton);
            continueButton.OnClickCommand = ViewModel.ContinueCommand;

            // All three get the same setup: masked input, with both events forwarded, so any edit
            // re-runs the view model's checks.
            foreach (var entry in new[] { oldPasswordEntry, passwordEntry, passwordConfirmationEntry })
            {
                entry.IsPassword = true;
                entry.StateChanged += (s, e) => ViewModel.StatusEntryChangedCommand.Execute(null);
                entry.TextChanged += (s, e) => ViewModel.TextEntryChangedCommand.Execute(null);
            }

            // The keyboard action on the first two fields moves focus instead of submitting; only
            // the confirmation field can submit.
            oldPasswordEntry.EditorAction += (s, e) => passwordEntry.RequestFocus();
            passwordEntry.EditorAction += (s, e) => passwordConfirmationEntry.RequestFocus();
            passwordConfirmationEntry.EditorAction += (s, e) =>
            {
                // The keyboard is hidden even when Continue is disabled.
                HideKeyboard();
                // Continues from the keyboard only when the button is enabled, matching a tap.
                if (CanContinue)
                {
                    ViewModel.ContinueCommand.Execute(null);
                }
            };
        }

        /// <summary>
        /// Shown under the current password: the server found it wrong.
        /// </summary>
        public void SetErrorPassword(string error)
        {
            // The server's message goes on the current-password entry, not on the new ones.
            oldPasswordEntry.ShowError(error);
        }

        /// <summary>
        /// Shared by the three validity flags; each reads its entry's IsTextValid.
        /// </summary>
        private static bool IsValid(ObrivikEntry entry)
        {
            return entry.IsTextValid;
        }
        #endregion
    }
}
