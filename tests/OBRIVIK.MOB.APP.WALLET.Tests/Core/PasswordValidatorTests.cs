/*
 * Drives the registration password step through its view model with a fake view, then reads back
 * the five rule states and the continue flag that the view model wrote onto that view.
 * EnterPassword builds a fresh view model for every case. It attaches the view, loads it,
 * navigates it with a user, sets both fields and runs the text-changed command once. The fake
 * view's field-ok flags call the validation functions the view model assigned, so those functions
 * must exist before anything reads the flags.
 */
using System;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.ViewModels;
using OBRIVIK.MOB.APP.WALLET.Views;
using Xunit;

namespace OBRIVIK.MOB.APP.WALLET.Tests.Core
{
    /// <summary>
    /// The live password rules and the continue state of the registration password step
    /// (PasswordValidatorViewModel through RegisterPasswordSectionViewModel).
    /// </summary>
    public class PasswordValidatorTests
    {
        /// <summary>
        /// Short aliases keep each InlineData row on one line; Inactive is the state expected while
        /// nothing has been typed.
        /// </summary>
        const EntryState Success = EntryState.Success;
        const EntryState Error = EntryState.Error;
        const EntryState Inactive = EntryState.Inactive;

        /// <summary>
        /// The rows fix the length range at 8 to 12: "Abcdef1" (7) and "Abcdefgh12345" (13) fail,
        /// while "Abcdef12" (8) and "Abcdefgh1234" (12) pass. A space, a "!" or an accented letter
        /// each fails the no-symbols rule, and an empty password leaves every rule Inactive rather
        /// than Error.
        /// </summary>
        [Theory]
        // password, then the state of: length, number, lowercase, uppercase, without symbols
        [InlineData("", Inactive, Inactive, Inactive, Inactive, Inactive)]
        [InlineData("Abcdef12", Success, Success, Success, Success, Success)]
        [InlineData("Abcdefgh1234", Success, Success, Success, Success, Success)]
        [InlineData("Abcdef1", Error, Success, Success, Success, Success)]
        [InlineData("Abcdefgh12345", Error, Success, Success, Success, Success)]
        [InlineData("Abcdefgh", Success, Error, Success, Success, Success)]
        [InlineData("ABCDEFG1", Success, Success, Error, Success, Success)]
        [InlineData("abcdefg1", Success, Success, Success, Error, Success)]
        [InlineData("Abcdef1!", Success, Success, Success, Success, Error)]
        [InlineData("Abcd ef1", Success, Success, Success, Success, Error)]
        [InlineData("Abcdéf12", Success, Success, Success, Success, Error)]
        public void PasswordRules(string password, EntryState length, EntryState number, EntryState lowercase, EntryState uppercase, EntryState withoutSymbols)
        {
            // The confirmation equals the password, so only the per-rule states vary between rows.
            var view = EnterPassword(password, password);

            // Comparing tuples reports all five states in one failure message instead of stopping
            // at the first mismatch.
            Assert.Equal(
                (length, number, lowercase, uppercase, withoutSymbols),
                (view.ValidationLength, view.ValidationANumber, view.ValidationALowercase, view.ValidationAnUppercase, view.ValidationWithoutSymbols));
        }

        /// <summary>
        /// Continue needs a password that passes every rule and an identical confirmation. A
        /// mismatch, an empty confirmation, a symbol or an accented letter each keeps it false,
        /// even when both fields match.
        /// </summary>
        [Theory]
        [InlineData("Abcdef12", "Abcdef12", true)]
        [InlineData("Abcdef12", "Abcdef13", false)]
        [InlineData("Abcdef12", "", false)]
        [InlineData("Abcdef1!", "Abcdef1!", false)]
        [InlineData("Abcdéf12", "Abcdéf12", false)]
        [InlineData("", "", false)]
        public void CanContinue(string password, string confirmation, bool expected)
        {
            Assert.Equal(expected, EnterPassword(password, confirmation).CanContinue);
        }

        /// <summary>
        /// Opens the step with a user from the e-mail step, then types both fields as the screen does.
        /// </summary>
        private static TestPasswordView EnterPassword(string password, string confirmation)
        {
            // Platform setup runs for every case before the view model is created.
            TestPlatform.Init();
            var view = new TestPasswordView();
            // View is assigned before OnViewLoaded. IsPasswordOk and IsPasswordConfirmationOk
            // invoke the Func properties, so they throw if the view model never assigned them.
            var viewModel = new RegisterPasswordSectionViewModel { View = view };
            viewModel.OnViewLoaded();
            // An empty UserDto is passed under RegisterEmailSectionViewModel.PARAM_USER, the key
            // the e-mail step uses for its parameter.
            viewModel.Navigated(new NavigationParameters { { RegisterEmailSectionViewModel.PARAM_USER, new UserDto() } });

            // Both fields are set before a single command run, so the rules are evaluated once, on
            // the final text.
            view.Password = password;
            view.PasswordConfirmation = confirmation;
            viewModel.TextEntryChangedCommand.Execute(null);
            return view;
        }

        /// <summary>
        /// The password screen: each field is ok when the validation the view model gave it passes.
        /// </summary>
        private class TestPasswordView : IRegisterPasswordSectionView
        {
            public string Title { get; set; }
            public string Password { get; set; }
            public Func<string, ControlValidation> PasswordValidation { get; set; }
            /// <summary>
            /// Evaluated on every read against the current Password, using whichever validation the
            /// view model assigned last.
            /// </summary>
            public bool IsPasswordOk => PasswordValidation(Password).Validation;
            public string PasswordConfirmation { get; set; }
            public Func<string, ControlValidation> PasswordConfirmationValidation { get; set; }
            public bool IsPasswordConfirmationOk => PasswordConfirmationValidation(PasswordConfirmation).Validation;
            /// <summary>
            /// These five states and CanContinue are written by the view model and only read by the
            /// tests.
            /// </summary>
            public EntryState ValidationWithoutSymbols { get; set; }
            public EntryState ValidationAnUppercase { get; set; }
            public EntryState ValidationANumber { get; set; }
            public EntryState ValidationALowercase { get; set; }
            public EntryState ValidationLength { get; set; }
            public bool CanContinue { get; set; }
        }
    }
}
