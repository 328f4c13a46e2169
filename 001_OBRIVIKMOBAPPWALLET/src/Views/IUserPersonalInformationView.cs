/*
 * Shared base for the profile and registration personal forms: first name, last name and a
 * nullable date of birth. Each field has a validator and a read-only Ok flag, and the form adds a
 * CanContinue flag.
 */
using System;
using OBRIVIK.MOB.APP.WALLET.Models;

namespace OBRIVIK.MOB.APP.WALLET.Views
{
    public interface IUserPersonalInformationView : IView
    {
        string FirstName { get; set; }
        Func<string, ControlValidation> FirstNameValidation { get; set; }
        bool IsFirstNameOk { get; }

        string LastName { get; set; }
        Func<string, ControlValidation> LastNameValidation { get; set; }
        bool IsLastNameOk { get; }

        /// <summary>
        /// Nullable, so DateOfBirthValidation has to handle a null date.
        /// </summary>
        DateTime? DateOfBirth { get; set; }
        Func<DateTime?, ControlValidation> DateOfBirthValidation { get; set; }
        bool IsDateOfBirthOk { get; }

        bool CanContinue { get; set; }
    }
}
