/*
 * Describes a password form with a password and a confirmation, each with a validator and Ok flag.
 * It adds five EntryState values, one for each rule: no symbols, an uppercase, a number, a
 * lowercase and length.
 */
using System;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Models;

namespace OBRIVIK.MOB.APP.WALLET.Views
{
    public interface IPasswordValidatorView : IView
    {
        string Password { get; set; }
        Func<string, ControlValidation> PasswordValidation { get; set; }
        bool IsPasswordOk { get; }

        string PasswordConfirmation { get; set; }
        Func<string, ControlValidation> PasswordConfirmationValidation { get; set; }
        bool IsPasswordConfirmationOk { get; }

        /// <summary>
        /// Each EntryState is settable, so the rule states are pushed into the view by its caller.
        /// </summary>
        EntryState ValidationWithoutSymbols { get; set; }
        EntryState ValidationAnUppercase { get; set; }
        EntryState ValidationANumber { get; set; }
        EntryState ValidationALowercase { get; set; }
        EntryState ValidationLength { get; set; }

        bool CanContinue { get; set; }
    }
}
