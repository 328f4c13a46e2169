/*
 * Describes a form with email and confirmation fields, each with a settable validator and a
 * read-only Ok flag. It also has a CanContinue flag and separate error setters for each field.
 */
using System;
using OBRIVIK.MOB.APP.WALLET.Models;

namespace OBRIVIK.MOB.APP.WALLET.Views
{
    public interface IChangeMainEmailView : IView
    {
        string Email { get; set; }
        Func<string, ControlValidation> EmailValidation { get; set; }
        bool IsEmailOk { get; }

        string EmailConfirmation { get; set; }
        Func<string, ControlValidation> EmailConfirmationValidation { get; set; }
        bool IsEmailConfirmationOk { get; }

        bool CanContinue { get; set; }

        void SetErrorEmail(string error);
        void SetErrorEmailConfirmation(string error);
    }
}
