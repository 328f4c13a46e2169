/*
 * Error with its message, code and type all kept as strings, none of them parsed or checked here.
 */
namespace OBRIVIK.MOB.APP.WALLET.Models.Dtos
{
    /// <summary>
    /// Marketplace error
    /// </summary>
    public class ErrorDto
    {
        #region Properties
        public string Message { get; set; }

        public string Code { get; set; }

        public string Type { get; set; }
        #endregion
    }
}
