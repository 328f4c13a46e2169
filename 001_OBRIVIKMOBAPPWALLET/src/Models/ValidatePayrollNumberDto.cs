using System;

namespace OBRIVIK.MOB.APP.WALLET.Models
{
    /// <summary>
    /// Lock details of a failed payroll number check; TimeLocked is in hours.
    /// </summary>
    public class ValidatePayrollNumberDto
    {
        #region Properties

        public DateTime CurrentDate { get; set; }

        public DateTime FechaValidacionError { get; set; }

        public int TimeLocked { get; set; }

        #endregion
    }
}
