/*
 * Carries two integers, FechaCreacion, FechaModificacion, FechaCodigoError and CurrentDate as
 * DateTime values, and TimeLocked as an integer, for retrieving a code or password.
 */
using System;

namespace OBRIVIK.MOB.APP.WALLET.Models.Dtos
{
    public class RetrieveCodePasswordDto
    {
        public DateTime FechaCreacion { get; set; }
        public int CodigoGenerado { get; set; }
        public int CodigoError { get; set; }
        public DateTime FechaModificacion { get; set; }
        public DateTime FechaCodigoError { get; set; }
        public DateTime CurrentDate { get; set; }
        public int TimeLocked { get; set; }
    }
}
