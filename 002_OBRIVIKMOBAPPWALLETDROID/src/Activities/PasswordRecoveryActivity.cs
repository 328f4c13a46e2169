/*
 * Gives PasswordRecoveryViewModel a view over one e-mail entry and the recovery button. Every
 * change of the entry's text or state runs UsernameChangedCommand. The view model then reads
 * IsUsernameOk and sets CanRecoveryPassword; the button starts disabled until then. The keyboard's
 * action key hides the keyboard and sends the request only while the button is enabled.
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
    /// Forgotten password: the e-mail (prefilled from the login screen) to which the recovery
    /// code is sent.
    /// </summary>
    [Activity(Theme = "@style/Obrivik.Mob.App.Wallet.Base", ScreenOrientation = ScreenOrientation.Portrait)]
    public class PasswordRecoveryActivity : BaseActivity<PasswordRecoveryViewModel>, IRecoveryPasswordView
    {
        #region Fields

        private ObrivikEntry usernameEntry;
        private ObrivikButton recoveryButton;
        #endregion

        #region Properties

        public string Username
        {
            get => usernameEntry.Text;
            set => usernameEntry.Text = value;
        }

        public Func<string, ControlValidation> UsernameValidation
        {
            // The view model supplies the rule; the entry applies it to its own text.
            get => usernameEntry.Validation;
            set => usernameEntry.Validation = value;
        }

        /// <summary>
        /// Read from the text as it is typed, as on the login screen.
        /// </summary>
        public bool IsUsernameOk => usernameEntry.IsTextValid;

        public bool CanRecoveryPassword
        {
            get => recoveryButton.Enabled;
            set => recoveryButton.Enabled = value;
        }
        #endregion

        #region Methods

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            ViewModel.View = this;
            SetContentView(Resource.Layout.activity_password_recovery, StringsService.RecoveryPasswordViewTitle, Resource.Drawable.ic_back);

            recoveryButton = FindViewById<ObrivikButton>(Resource.Id.recoveryButton);
            recoveryButton.OnClickCommand = ViewModel.RecoveryPasswordCommand;
            // Disabled at start, so nothing can be sent before the first validation.
            recoveryButton.Enabled = false;

            usernameEntry = FindViewById<ObrivikEntry>(Resource.Id.usernameEntry);
            usernameEntry.SetupForEmail();
            // State changes run the same command as typing, so the button follows focus changes as
            // well as edits.
            usernameEntry.StateChanged += (s, e) => ViewModel.UsernameChangedCommand.Execute(null);
            usernameEntry.TextChanged += (s, e) => ViewModel.UsernameChangedCommand.Execute(null);
            usernameEntry.EditorAction += (s, e) =>
            {
                HideKeyboard();
                // Checked so the keyboard action never sends what the disabled button would
                // refuse.
                if (CanRecoveryPassword)
                {
                    ViewModel.RecoveryPasswordCommand.Execute(null);
                }
            };
        }
        #endregion
    }
}
