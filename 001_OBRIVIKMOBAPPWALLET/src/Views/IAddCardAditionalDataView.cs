/*
 * Describes a form with an employee number and a nullable date of birth, each with a settable
 * validator and a read-only Ok flag, plus a settable CanContinue flag.
 */
using System;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Models.Dtos;

namespace OBRIVIK.MOB.APP.WALLET.Views
{
    public interface IAddCardAditionalDataView : IView
    {
        string EmployeeNumber { get; set; }
        Func<string, ControlValidation> EmployeeNumberValidation { get; set; }
        bool IsEmployeeNumberOk { get; }

        /// <summary>
        /// Nullable, so DateOfBirthValidation must accept null as input.
        /// </summary>
        DateTime? DateOfBirth { get; set; }
        Func<DateTime?, ControlValidation> DateOfBirthValidation { get; set; }
        bool IsDateOfBirthOk { get; }

        public bool CanContinue { get; set; }

    }
}
