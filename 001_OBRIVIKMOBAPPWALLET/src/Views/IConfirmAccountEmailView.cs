/*
 * Describes a form with one username field, its validator, a read-only IsUsernameCorrect flag and
 * a settable CanContinue flag.
 */
using System;
using OBRIVIK.MOB.APP.WALLET.Models;

namespace OBRIVIK.MOB.APP.WALLET.Views
{
    public interface IConfirmAccountEmailView : IView
    {
        string Username { get; set; }
        Func<string, ControlValidation> UsernameValidation { get; set; }
        bool IsUsernameCorrect { get; }

        bool CanContinue { get; set; }
    }
}
