using System.Collections.Generic;
using OBRIVIK.MOB.APP.WALLET.Models.Dtos;

namespace OBRIVIK.MOB.APP.WALLET.Models
{
    /// <summary>
    /// The Ticket Car filter of the map: fuels, card technologies and sort flags.
    /// </summary>
    public class TicketCarFilter
    {
        #region Properties

        public IList<int> Fuels { get; set; }

        public IList<CardTechnologyDto> CardTechnologies { get; set; }

        public bool Cheapest { get; set; }

        public bool Closest { get; set; }

        #endregion
    }
}
