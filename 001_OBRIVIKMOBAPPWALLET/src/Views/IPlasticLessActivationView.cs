/*
 * Describes an activation form with instruction and placeholder texts, a number field with its
 * validator and Ok flag, an accept check control, and an activate button with its enabled flag.
 */
using System;
using OBRIVIK.MOB.APP.WALLET.Controls;
using OBRIVIK.MOB.APP.WALLET.Models;

namespace OBRIVIK.MOB.APP.WALLET.Views
{
    public interface IPlasticLessActivationView : IView
    {
        string InstructionsLabel { get; set; }
        string NumberPlaceholder { get; set; }
        string Number { get; set; }
        Func<string, ControlValidation> NumberValidation { get; set; }
        bool IsNumberOk { get; }

        void ShowErrorIncorrectNumber(string error);

        ICheckableControl AcceptCheck { get; }
        string AcceptLabel { get; set; }

        bool CanActivate { get; set; }
        string ActivateButtonText { get; set; }

        /// <summary>
        /// Takes a ushort, so the length is at most 65535.
        /// </summary>
        void SetNumberMaxLength(ushort numberMaxLength);
    }
}
