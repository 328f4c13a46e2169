/*
 * Response wrapper with a success flag and the legal links. Legales is null when the wire omits
 * it.
 */
using System.Collections.Generic;

namespace OBRIVIK.MOB.APP.WALLET.Models.Dtos
{
    public class LegalContainerDto
    {
        #region Properties

        public bool Success { get; set; }

        public IEnumerable<LegalLinkDto> Legales { get; set; }

        #endregion
    }
}
