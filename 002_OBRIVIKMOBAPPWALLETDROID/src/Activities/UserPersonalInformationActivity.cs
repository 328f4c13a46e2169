/*
 * Generic base activity for entering a first name, last name and date of birth. The view model
 * reads and writes the controls' live values and validators through IUserPersonalInformationView,
 * and enables continuing through CanContinue. The control fields are protected and never assigned
 * in this class. A subclass must look them up before any property is touched, or the properties
 * fail on null.
 */
using System;

using Android.Graphics;
using Android.Widget;

using OBRIVIK.MOB.APP.WALLET.DROID.Controls;
using OBRIVIK.MOB.APP.WALLET.DROID.Helpers;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.ViewModels;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Activities
{
    public class UserPersonalInformationActivity<VM> : BaseActivity<VM>, IUserPersonalInformationView
        where VM : BaseViewModel, new()
    {
        protected ObrivikEntry firstNameEntry;
        protected ObrivikEntry lastNameEntry;
        protected ObrivikDateEntry dateOfBirthEntry;
        protected ObrivikButton continueButton;

        public bool CanContinue
        {
            get => continueButton.Enabled;
            set => continueButton.Enabled = value;
        }

        public string FirstName
        {
            get => firstNameEntry.Text;
            set => firstNameEntry.Text = value;
        }

        public Func<string, ControlValidation> FirstNameValidation
        {
            get => firstNameEntry.Validation;
            set => firstNameEntry.Validation = value;
        }

        public bool IsFirstNameOk => firstNameEntry.State == EntryState.Success;

        public string LastName
        {
            get => lastNameEntry.Text;
            set => lastNameEntry.Text = value;
        }

        public Func<string, ControlValidation> LastNameValidation
        {
            get => lastNameEntry.Validation;
            set => lastNameEntry.Validation = value;
        }

        public bool IsLastNameOk => lastNameEntry.State == EntryState.Success;

        /// <summary>
        /// Nullable, so a date entry with no date chosen yields null. The validator also receives
        /// that null and must handle it.
        /// </summary>
        public DateTime? DateOfBirth
        {
            get => dateOfBirthEntry.Date;
            set => dateOfBirthEntry.Date = value;
        }

        public Func<DateTime?, ControlValidation> DateOfBirthValidation
        {
            get => dateOfBirthEntry.Validation;
            set => dateOfBirthEntry.Validation = value;
        }

        /// <summary>
        /// True only in the Success state, so an entry not yet evaluated counts as not acceptable.
        /// </summary>
        public bool IsDateOfBirthOk => dateOfBirthEntry.State == EntryState.Success;
    }
}
