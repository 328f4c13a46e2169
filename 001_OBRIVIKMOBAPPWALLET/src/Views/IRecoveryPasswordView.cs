/*
 * Describes a form with one username field, its validator and Ok flag, and a flag enabling the
 * recovery action.
 */
using System;
using OBRIVIK.MOB.APP.WALLET.Models;

namespace OBRIVIK.MOB.APP.WALLET.Views
{
    public interface IRecoveryPasswordView : IView
    {
        string Username { get; set; }
        Func<string, ControlValidation> UsernameValidation { get; set; }
        bool IsUsernameOk { get;}

        bool CanRecoveryPassword { get; set; }
    }
}
