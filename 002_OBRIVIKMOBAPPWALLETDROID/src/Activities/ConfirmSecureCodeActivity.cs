using System;

using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;

using OBRIVIK.MOB.APP.WALLET.DROID.Controls;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.ViewModels;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Activities
{
    /// <summary>
    /// Entry of an e-mailed one-time code, shared by every flow that asks for one. The
    /// registration code also shows the masked e-mail (revealed for a moment by the eye) and the
    /// countdown before a new code can be requested. There is no back button: the view model
    /// disables back.
    /// </summary>
    [Activity(Theme = "@style/Obrivik.Mob.App.Wallet.Base", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ConfirmSecureCodeActivity : BaseActivity<ConfirmSecureCodeViewModel>, IConfirmSecureCodeView
    {
        #region Constants

        private const int CODE_LENGTH = 6;
        #endregion

        #region Fields

        private TextView bodyLabel;
        private View emailLayout;
        private TextView emailLabel;
        private ImageView showEmailButton;
        private TextView subBodyLabel;
        private ObrivikEntry codeEntry;
        private TextView messageLabel;
        private TextView sendNewCodeSuccessLabel;
        private TextView sendNewCodeLabel;
        private ObrivikButton sendNewCodeButton;
        private ObrivikButton confirmButton;
        private bool isRegister;
        #endregion

        #region Properties

        public string CodeNumber
        {
            get => codeEntry.Text;
            set => codeEntry.Text = value;
        }

        public Func<string, ControlValidation> CodeNumberValidation
        {
            get => codeEntry.Validation;
            set => codeEntry.Validation = value;
        }

        /// <summary>
        /// A full-length code that passes the validation, when one is set.
        /// </summary>
        public bool IsCodeOk => codeEntry.Text?.Length == CODE_LENGTH && (codeEntry.Validation == null || codeEntry.Validation(codeEntry.Text).Validation);

        public bool CanConfirm
        {
            get => confirmButton.Enabled;
            set => confirmButton.Enabled = value;
        }

        public bool CanRequestNewCode
        {
            get => sendNewCodeButton.Enabled;
            set => sendNewCodeButton.Enabled = value;
        }

        /// <summary>
        /// The line above the resend button ("didn't get the code?" while counting down); empty
        /// hides it.
        /// </summary>
        public string SendNewCodeLabel
        {
            get => sendNewCodeLabel.Text;
            set => SetLabelText(sendNewCodeLabel, value);
        }

        /// <summary>
        /// The resend button's text, which carries the countdown during registration.
        /// </summary>
        public string SendNewCodeButton
        {
            get => sendNewCodeButton.Text;
            set => sendNewCodeButton.Text = value;
        }

        /// <summary>
        /// Only the registration code shows the e-mail row.
        /// </summary>
        public bool IsRegister
        {
            get => isRegister;
            set
            {
                isRegister = value;
                emailLayout.Visibility = isRegister ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        public string BodyText
        {
            get => bodyLabel.Text;
            set => SetLabelText(bodyLabel, value);
        }

        public string EmailLabel
        {
            get => emailLabel.Text;
            set => emailLabel.Text = value;
        }

        public string SubBodyText
        {
            get => subBodyLabel.Text;
            set => SetLabelText(subBodyLabel, value);
        }

        public bool IsShowEmailButtonVisible
        {
            get => showEmailButton.Visibility == ViewStates.Visible;
            set => showEmailButton.Visibility = value ? ViewStates.Visible : ViewStates.Invisible;
        }
        #endregion

        #region Methods

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            ViewModel.View = this;
            // No left button: the code can only be left through the flow's own continuation.
            SetContentView(Resource.Layout.activity_confirm_secure_code, StringsService.RecoverUserPasswordViewTitle);

            bodyLabel = FindViewById<TextView>(Resource.Id.bodyLabel);
            emailLayout = FindViewById(Resource.Id.emailLayout);
            emailLabel = FindViewById<TextView>(Resource.Id.emailLabel);
            subBodyLabel = FindViewById<TextView>(Resource.Id.subBodyLabel);
            messageLabel = FindViewById<TextView>(Resource.Id.messageLabel);
            sendNewCodeSuccessLabel = FindViewById<TextView>(Resource.Id.sendNewCodeSuccessLabel);
            sendNewCodeLabel = FindViewById<TextView>(Resource.Id.sendNewCodeLabel);
            SubBodyText = StringsService.ConfirmSecureCodeSubBody;

            showEmailButton = FindViewById<ImageView>(Resource.Id.showEmailButton);
            showEmailButton.SetImageDrawable(Resource.Drawable.ic_eye.GetDrawable(ColorsService.Secondary.ToColor()));
            showEmailButton.Click += (s, e) => ViewModel.ShowEmailCommand.Execute(null);

            sendNewCodeButton = FindViewById<ObrivikButton>(Resource.Id.sendNewCodeButton);
            sendNewCodeButton.OnClickCommand = ViewModel.ResendCodeCommand;

            confirmButton = FindViewById<ObrivikButton>(Resource.Id.confirmButton);
            confirmButton.OnClickCommand = ViewModel.ConfirmCommand;

            codeEntry = FindViewById<ObrivikEntry>(Resource.Id.codeEntry);
            codeEntry.InputType = InputTypes.ClassNumber;
            codeEntry.EditText.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(CODE_LENGTH) });
            codeEntry.TextChanged += (s, e) => ViewModel.FieldsChangedCommand.Execute(null);
            codeEntry.EditorAction += (s, e) =>
            {
                HideKeyboard();
                if (CanConfirm)
                {
                    ViewModel.ConfirmCommand.Execute(null);
                }
            };
        }

        /// <summary>
        /// The messages the view model gives are plain text; an error message is also marked on
        /// the code field. An empty message hides the label and clears the mark.
        /// </summary>
        public void ShowMessage(string html, bool isError = false)
        {
            SetLabelText(messageLabel, html);
            messageLabel.SetTextColor((isError ? ColorsService.Complementary : ColorsService.Primary).ToColor());
            if (isError)
            {
                codeEntry.ShowError();
            }
            else if (codeEntry.HasError)
            {
                codeEntry.HideError();
            }
        }

        public void ShowSendNewCodeSuccess(string message)
        {
            sendNewCodeSuccessLabel.SetTextColor(ColorsService.Success.ToColor());
            SetLabelText(sendNewCodeSuccessLabel, message);
        }

        public void HideSendNewCodeSuccess()
        {
            SetLabelText(sendNewCodeSuccessLabel, string.Empty);
        }

        /// <summary>
        /// An empty text collapses the label, so no blank gap is left.
        /// </summary>
        private static void SetLabelText(TextView label, string text)
        {
            label.Text = text;
            label.Visibility = string.IsNullOrEmpty(text) ? ViewStates.Gone : ViewStates.Visible;
        }
        #endregion
    }
}
