/*
 * Two e-mail entries feed the view model: any text or validation-state change in either one runs
 * its commands, and the view model answers through CanContinue and the two error setters. The
 * keyboard action on the first field moves focus to the second. On the second field it hides the
 * keyboard and continues only when the button is enabled. OnCreate attaches the view and sets the
 * layout before looking up the controls, and every property here reads those controls.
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
    /// Change the account's main e-mail: the new address twice. A code sent to the new address
    /// confirms the change on the next screens.
    /// </summary>
    [Activity(Theme = "@style/Obrivik.Mob.App.Wallet.Base", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ChangeMainEmailActivity : BaseActivity<ChangeMainEmailViewModel>, IChangeMainEmailView
    {
        #region Fields

        private ObrivikEntry emailEntry;
        private ObrivikEntry emailConfirmationEntry;
        private ObrivikButton continueButton;
        #endregion

        #region Properties

        public string Email
        {
            get => emailEntry.Text;
            set => emailEntry.Text = value;
        }

        /// <summary>
        /// Handed straight to the entry, which applies it to its own text.
        /// </summary>
        public Func<string, ControlValidation> EmailValidation
        {
            get => emailEntry.Validation;
            set => emailEntry.Validation = value;
        }

        /// <summary>
        /// As on the other forms, read from the text as it is typed, so Continue is enabled as
        /// soon as both addresses are valid and equal.
        /// </summary>
        public bool IsEmailOk => IsValid(emailEntry);

        public string EmailConfirmation
        {
            get => emailConfirmationEntry.Text;
            set => emailConfirmationEntry.Text = value;
        }

        public Func<string, ControlValidation> EmailConfirmationValidation
        {
            get => emailConfirmationEntry.Validation;
            set => emailConfirmationEntry.Validation = value;
        }

        public bool IsEmailConfirmationOk => IsValid(emailConfirmationEntry);

        /// <summary>
        /// This is the continue button's Enabled flag itself; no separate state is kept, so reading
        /// it returns what was last set.
        /// </summary>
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
            // No left command is passed, so the back icon runs the view model's back command.
            SetContentView(Resource.Layout.activity_change_main_email, StringsService.MyAccountChangeMainEmailMenuItem, Resource.Drawable.ic_back);

            emailEntry = FindViewById<ObrivikEntry>(Resource.Id.emailEntry);
            emailConfirmationEntry = FindViewById<ObrivikEntry>(Resource.Id.emailConfirmationEntry);
            continueButton = FindViewById<ObrivikButton>(Resource.Id.continueButton);
            continueButton.OnClickCommand = ViewModel.ContinueCommand;

            // Both entries get the same setup and handlers, so a change to either one re-runs the
            // view model's checks.
            foreach (var entry in new[] { emailEntry, emailConfirmationEntry })
            {
                entry.SetupForEmail();
                entry.StateChanged += (s, e) => ViewModel.StatusEntryChangedCommand.Execute(null);
                entry.TextChanged += (s, e) => ViewModel.TextEntryChangedCommand.Execute(null);
            }

            // Only moves focus; nothing is validated or sent from the first field.
            emailEntry.EditorAction += (s, e) => emailConfirmationEntry.RequestFocus();
            emailConfirmationEntry.EditorAction += (s, e) =>
            {
                HideKeyboard();
                // Checks the enabled state, so the keyboard cannot continue when the button would
                // be disabled.
                if (CanContinue)
                {
                    ViewModel.ContinueCommand.Execute(null);
                }
            };
        }

        /// <summary>
        /// Shown under the new address: the server will not take it (it belongs to an account).
        /// </summary>
        public void SetErrorEmail(string error)
        {
            emailEntry.ShowError(error);
        }

        public void SetErrorEmailConfirmation(string error)
        {
            // Works like SetErrorEmail, but the error appears under the confirmation field.
            emailConfirmationEntry.ShowError(error);
        }

        /// <summary>
        /// Uses the entry's own validity flag instead of running Validation on the text again.
        /// </summary>
        private static bool IsValid(ObrivikEntry entry)
        {
            return entry.IsTextValid;
        }
        #endregion
    }
}
