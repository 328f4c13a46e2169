using System.Collections.Generic;
using OBRIVIK.MOB.APP.WALLET.Models.Dtos;

namespace OBRIVIK.MOB.APP.WALLET.Models.Responses
{
    /// <summary>
    /// Fields every wallet API reply carries; only the first error of ErrorList is read.
    /// </summary>
    public class BaseResponse
    {
        #region Properties

        public bool? Success { get; set; }

        public IList<ErrorDto> ErrorList { get; set; }

        public string TokenSession { get; set; }

        #endregion
    }
}
