/*
 * Base class for screens where the user chooses and confirms a password. Every text or status
 * change in either entry re-evaluates five rule indicators: length 8–12, at least one digit, one
 * lowercase letter, one uppercase letter, and letters and digits only. It then recomputes whether
 * Continue is enabled and copies both entries into the shared user object. Subclasses must assign
 * View and user before any change fires, and they implement ContinueAsync for the next step.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Input;
using OBRIVIK.MOB.APP.WALLET.Controls;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.ViewModels
{
    public abstract class PasswordValidatorViewModel : BaseViewModel
    {
        /// <summary>
        /// Bounds are inclusive: 8 and 12 characters pass, while 7 and 13 fail.
        /// </summary>
        protected const ushort PASSWORD_MIN_LENGTH = 8;
        protected const ushort PASSWORD_MAX_LENGTH = 12;

        /// <summary>
        /// Supplied by subclasses. OnFieldsChanged writes into it, so it must be set before the
        /// first field change.
        /// </summary>
        protected UserDto user;

        public IPasswordValidatorView View { get; set; }

        public ICommand StatusEntryChangedCommand { get; protected set; }
        public ICommand TextEntryChangedCommand { get; protected set; }
        public ICommand ContinueCommand { get; protected set; }

        protected PasswordValidatorViewModel()
        {
            // Status and text events both go to the same handler, so every kind of change runs the
            // full re-evaluation.
            StatusEntryChangedCommand = new Command(OnFieldsChanged);
            TextEntryChangedCommand = new Command(OnFieldsChanged);
            ContinueCommand = new Command(async () => await ContinueAsync());
        }

        protected void OnTextEntryChanged()
        {
            // A null or empty password resets all indicators to Inactive instead of showing five
            // errors.
            if (string.IsNullOrEmpty(View.Password))
            {
                View.ValidationALowercase = EntryState.Inactive;
                View.ValidationANumber = EntryState.Inactive;
                View.ValidationAnUppercase = EntryState.Inactive;
                View.ValidationLength = EntryState.Inactive;
                View.ValidationWithoutSymbols = EntryState.Inactive;
            }
            else
            {
                View.ValidationLength = View.Password.Length >= PASSWORD_MIN_LENGTH && View.Password.Length <= PASSWORD_MAX_LENGTH ? EntryState.Success : EntryState.Error;
                View.ValidationANumber = View.Password.Any(char.IsDigit) ? EntryState.Success : EntryState.Error;
                View.ValidationALowercase = View.Password.Any(char.IsLower) ? EntryState.Success : EntryState.Error;
                View.ValidationAnUppercase = View.Password.Any(char.IsUpper) ? EntryState.Success : EntryState.Error;
                // The regex needs at least one character, all ASCII letters or digits. For
                // example, "Abc12345" gives Success, while "Abc_1234" and "Ábc12345" give Error.
                View.ValidationWithoutSymbols = Regex.IsMatch(View.Password, @"^[a-zA-Z0-9]+$") && View.Password.All(char.IsLetterOrDigit) ? EntryState.Success : EntryState.Error;
            }
        }

        protected void OnFieldsChanged()
        {
            OnTextEntryChanged();

            // The enable state comes from the view's own validation results, not from the five
            // indicators set above.
            View.CanContinue = View.IsPasswordOk && View.IsPasswordConfirmationOk;
            // Mirrored on every change so the next screen, and a return to the previous one, see
            // the latest entries.
            user.Password = View.Password;
            user.PasswordConfirmation = View.PasswordConfirmation;
        }

        protected abstract System.Threading.Tasks.Task ContinueAsync();
    }
}
