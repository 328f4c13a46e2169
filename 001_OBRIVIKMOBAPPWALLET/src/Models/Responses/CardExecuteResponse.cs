/*
 * Adds to the base response what a card operation can return; every property here is settable and
 * stays null when nothing is assigned to it.
 */
using System;
using System.Collections.Generic;
using OBRIVIK.MOB.APP.WALLET.Models.Dtos;

namespace OBRIVIK.MOB.APP.WALLET.Models.Responses
{
    /// <summary>
    /// The reply to a card operation.
    /// </summary>
    public class CardExecuteResponse : BaseResponse
    {
        #region Properties

        public IList<CardDto> Cards { get; set; }

        public LegalContainerDto LegalContainer { get; set; }

        public string CancellationFolio { get; set; }

        public Uri EcomponentUrl { get; set; }

        #endregion
    }
}
