/*
 * Describes a password change form with old password, new password and confirmation, each paired
 * with a settable validator and a read-only flag.
 */
using System;
using OBRIVIK.MOB.APP.WALLET.Models;

namespace OBRIVIK.MOB.APP.WALLET.Views
{
    public interface IChangePasswordView : IView
    {
        string OldPassword { get; set; }
        Func<string, ControlValidation> OldPasswordValidation { get; set; }
        /// <summary>
        /// Named without the Is prefix that the other two flags use.
        /// </summary>
        bool OldPasswordOk { get; }

        string Password { get; set; }
        Func<string, ControlValidation> PasswordValidation { get; set; }
        bool IsPasswordOk { get; }

        string PasswordConfirmation { get; set; }
        Func<string, ControlValidation> PasswordConfirmationValidation { get; set; }
        bool IsPasswordConfirmationOk { get; }

        bool CanContinue { get; set; }

        /// <summary>
        /// Only the new password field has an error setter.
        /// </summary>
        void SetErrorPassword(string error);
    }
}
