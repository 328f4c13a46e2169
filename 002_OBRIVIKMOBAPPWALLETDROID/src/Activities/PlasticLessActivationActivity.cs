/*
 * Lets PlasticLessActivationViewModel drive the activation form through
 * IPlasticLessActivationView. The view model sets the instructions, placeholder, number rule,
 * accept text and button text, and reads back the number, its validity and the accept check box.
 * Each edit or state change of the number entry runs NumberChangedCommand, after which the view
 * model updates CanActivate. The activate button runs ActivateCommand. Errors come back through
 * ShowErrorIncorrectNumber, and SetNumberMaxLength limits what can be typed.
 */
using System;

using Android.App;
using Android.Content.PM;
using Android.OS;

using OBRIVIK.MOB.APP.WALLET.Controls;
using OBRIVIK.MOB.APP.WALLET.DROID.Controls;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.ViewModels;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Activities
{
    /// <summary>
    /// Activates a card without plastic with the holder's payroll number and the accepted terms.
    /// </summary>
    [Activity(Theme = "@style/Obrivik.Mob.App.Wallet.Base", ScreenOrientation = ScreenOrientation.Portrait)]
    public class PlasticLessActivationActivity : BaseActivity<PlasticLessActivationViewModel>, IPlasticLessActivationView
    {
        #region Fields

        ObrivikLabel instructionsLabel;
        ObrivikEntry numberEntry;
        ObrivikCheckBox acceptCheckBox;
        ObrivikLabel acceptLabel;
        ObrivikButton activateButton;

        #endregion

        #region Properties

        public string InstructionsLabel { get => instructionsLabel.Text; set => instructionsLabel.Text = value; }

        public string NumberPlaceholder { get => numberEntry.Placeholder; set => numberEntry.Placeholder = value; }

        public string Number { get => numberEntry.Text; set => numberEntry.Text = value; }

        public Func<string, ControlValidation> NumberValidation
        {
            get => numberEntry.Validation;
            set => numberEntry.Validation = value;
        }

        /// <summary>
        /// Read from the text as it is typed, not from the entry's state, which stays Focused while
        /// the field has focus.
        /// </summary>
        public bool IsNumberOk => numberEntry.Validation != null && numberEntry.Validation(numberEntry.Text).Validation;

        /// <summary>
        /// The view model sees only the checkable interface of the Android check box.
        /// </summary>
        public ICheckableControl AcceptCheck => acceptCheckBox;

        public string AcceptLabel { get => acceptLabel.Text; set => acceptLabel.Text = value; }

        public bool CanActivate { get => activateButton.Enabled; set => activateButton.Enabled = value; }

        public string ActivateButtonText { get => activateButton.Text; set => activateButton.Text = value; }

        #endregion

        #region Lifecycle

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The view is attached first: the entry's handlers run the view model's commands.
            ViewModel.View = this;
            SetContentView(Resource.Layout.activity_plastic_less_activation, StringsService.PlasticLessActivationTitle, Resource.Drawable.ic_back);

            instructionsLabel = FindViewById<ObrivikLabel>(Resource.Id.instructionsLabel);
            acceptCheckBox = FindViewById<ObrivikCheckBox>(Resource.Id.acceptCheckBox);
            acceptLabel = FindViewById<ObrivikLabel>(Resource.Id.acceptLabel);

            numberEntry = FindViewById<ObrivikEntry>(Resource.Id.numberEntry);
            numberEntry.TextChanged += (s, e) => ViewModel.NumberChangedCommand.Execute(null);
            numberEntry.StateChanged += (s, e) => ViewModel.NumberChangedCommand.Execute(null);
            // The action key only hides the keyboard; activating needs the button.
            numberEntry.EditorAction += (s, e) => HideKeyboard();

            activateButton = FindViewById<ObrivikButton>(Resource.Id.activateButton);
            activateButton.OnClickCommand = ViewModel.ActivateCommand;
        }

        #endregion

        #region Methods

        public void ShowErrorIncorrectNumber(string error)
        {
            // The entry shows the given text as it stands; this view does not build the message.
            numberEntry.ShowError(error);
        }

        public void SetNumberMaxLength(ushort numberMaxLength)
        {
            // Applied to the inner edit text, so longer input cannot be typed; for example, a
            // limit of 8 stops input at 8 characters.
            numberEntry.EditText.SetMaxLength(numberMaxLength);
        }

        #endregion
    }
}
