/*
 * Describes the email step of registration; an availability error comes with its text, an icon
 * name and a hex color.
 */
using System;
using OBRIVIK.MOB.APP.WALLET.Models;

namespace OBRIVIK.MOB.APP.WALLET.Views
{
    public interface IRegisterEmailSectionView : IView
    {
        string Email { get; set; }
        Func<string, ControlValidation> EmailValidation { get; set; }
        bool IsEmailOk { get; }

        bool CanContinue { get; set; }
        void ShowErrorEmailAvailavility(string error, string iconName, string hexColor);
    }
}
