/*
 * Second add-card screen that wires an employee number entry, a date of birth entry and a continue
 * button to AddCardAdditionalDataViewModel through IAddCardAditionalDataView. The view model
 * supplies each field's validation and reads back the values and the ok flags. Every text or state
 * change in either field runs its FieldsChangedCommand, and CanContinue maps straight onto the
 * button's enabled state. All the properties reach into controls found in OnCreate, so they work
 * only after those lookups.
 */
using System;

using Android.App;
using Android.Content.PM;
using Android.OS;

using OBRIVIK.MOB.APP.WALLET.DROID.Controls;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.ViewModels;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Activities
{
    /// <summary>
    /// Second step of adding a card whose product asks for the holder's employee number and date
    /// of birth.
    /// </summary>
    [Activity(Theme = "@style/Obrivik.Mob.App.Wallet.Base", ScreenOrientation = ScreenOrientation.Portrait)]
    public class AddCardAdditionalDataActivity : BaseActivity<AddCardAdditionalDataViewModel>, IAddCardAditionalDataView
    {
        #region Fields

        /// <summary>
        /// These are null until OnCreate finds them, so any property read before that throws.
        /// </summary>
        ObrivikEntry employeeNumberEntry;
        ObrivikDateEntry dateOfBirthEntry;
        ObrivikButton continueButton;

        #endregion

        #region Properties

        public string EmployeeNumber { get => employeeNumberEntry.Text; set => employeeNumberEntry.Text = value; }

        /// <summary>
        /// The validation is stored on the entry itself; while it is null, IsEmployeeNumberOk stays
        /// false whatever is typed.
        /// </summary>
        public Func<string, ControlValidation> EmployeeNumberValidation
        {
            get => employeeNumberEntry.Validation;
            set => employeeNumberEntry.Validation = value;
        }

        /// <summary>
        /// Read from the text as it is typed, not from the entry's state, which stays Focused while
        /// the field has focus.
        /// </summary>
        public bool IsEmployeeNumberOk => !string.IsNullOrEmpty(employeeNumberEntry.Text)
                                          && employeeNumberEntry.Validation != null
                                          && employeeNumberEntry.Validation(employeeNumberEntry.Text).Validation;

        /// <summary>
        /// Null means no date chosen; the validation receives that null too.
        /// </summary>
        public DateTime? DateOfBirth { get => dateOfBirthEntry.Date; set => dateOfBirthEntry.Date = value; }

        public Func<DateTime?, ControlValidation> DateOfBirthValidation
        {
            get => dateOfBirthEntry.Validation;
            set => dateOfBirthEntry.Validation = value;
        }

        /// <summary>
        /// Unlike the employee number, this relies on the entry's own state, so it is true only
        /// when the date entry reports Success.
        /// </summary>
        public bool IsDateOfBirthOk => dateOfBirthEntry.State == EntryState.Success;

        public bool CanContinue { get => continueButton.Enabled; set => continueButton.Enabled = value; }

        #endregion

        #region Lifecycle

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The view is attached first: the fields' handlers run the view model's commands.
            ViewModel.View = this;
            SetContentView(Resource.Layout.activity_add_card_additional_data, StringsService.ActivateBanorteCardTitle, Resource.Drawable.ic_back);

            // The command is read once, so every handler below runs the same command instance.
            var fieldsChangedCommand = ViewModel.FieldsChangedCommand;

            employeeNumberEntry = FindViewById<ObrivikEntry>(Resource.Id.employeeNumberEntry);
            employeeNumberEntry.TextChanged += (s, e) => fieldsChangedCommand.Execute(null);
            employeeNumberEntry.StateChanged += (s, e) => fieldsChangedCommand.Execute(null);
            // The keyboard action only hides the keyboard; unlike a tap on the button, it never
            // continues.
            employeeNumberEntry.EditorAction += (s, e) => HideKeyboard();

            dateOfBirthEntry = FindViewById<ObrivikDateEntry>(Resource.Id.dateOfBirthEntry);
            dateOfBirthEntry.Placeholder = StringsService.ActivateBanorteCardBirthDate;
            // Only StateChanged is hooked for the date, so a new date reaches the view model only
            // if it changes the entry's state.
            dateOfBirthEntry.StateChanged += (s, e) => fieldsChangedCommand.Execute(null);

            continueButton = FindViewById<ObrivikButton>(Resource.Id.continueButton);
            // The button runs ContinueCommand itself; CanContinue only decides whether the button
            // is enabled.
            continueButton.OnClickCommand = ViewModel.ContinueCommand;

            // The command is static, so it is read from the view model type rather than from the
            // instance.
            var showEmployeeNumberInfoCommand = AddCardAdditionalDataViewModel.ShowEmployeeNumberInfoCommand;
            FindViewById<ObrivikImageView>(Resource.Id.employeeNumberInfoImageView).Click += (s, e) => showEmployeeNumberInfoCommand.Execute(null);
        }

        #endregion
    }
}
