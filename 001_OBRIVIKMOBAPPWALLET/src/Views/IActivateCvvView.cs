/*
 * Describes a card form with card number, expiration month, expiration year and CVV as strings.
 * Each field is paired with a settable validator returning ControlValidation and a read-only Ok
 * flag. Callers set CanRequestCode and ExpirationDateError and call ShowMessage.
 */
using System;
using OBRIVIK.MOB.APP.WALLET.Models;

namespace OBRIVIK.MOB.APP.WALLET.Views
{
    public interface IActivateCvvView : IView
    {
        string CardNumber { get; set; }
        Func<string, ControlValidation> CardNumberValidation { get; set; }
        bool IsCardNumberOk { get;}

        string ExpirationMonth { get; set; }
        Func<string, ControlValidation> ExpirationMonthValidation { get; set; }
        bool IsExpirationMonthOk { get; }

        string ExpirationYear { get; set; }
        Func<string, ControlValidation> ExpirationYearValidation { get; set; }
        bool IsExpirationYearOk { get; }

        string Cvv { get; set; }
        Func<string, ControlValidation> CvvValidation { get; set; }
        bool IsCvvOk { get; }

        bool CanRequestCode { get; set; }
        /// <summary>
        /// IsInvalidMonth and IsInvalidYear have no setter, so their values come from the
        /// implementing view.
        /// </summary>
        bool IsInvalidMonth { get; }
        bool IsInvalidYear { get; }
        string ExpirationDateError { get; set; }

        void ShowMessage(string message);
    }
}
