/*
 * Marketplace payload made of a user, a location, a card list and, for each service (Minu,
 * ServicesPay, SmartTicket, Lockton, Medicato, Wos), a flag with its data. The properties keep
 * their wire names unmapped, unlike the renamed pairs in CardDto.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace OBRIVIK.MOB.APP.WALLET.Models.Dtos
{
    /// <summary>
    /// Marketplace
    /// </summary>
    public class MarketPlaceDto
    {

        #region Properties

        public UserMarketPlaceDto User { get; set; }

        public LocationDto Location { get; set; }

        public IList<CardMarketPlaceDto> CardList { get; set; }

        public bool HasMinu { get; set; }

        public Uri MinuData { get; set; }

        public bool HasServicesPay { get; set; }

        public Uri ServicesPayData { get; set; }

        public bool HasSmartTicket { get; set; }

        public Uri SmartTicketData { get; set; }

        public bool HasLockton { get; set; }

        public Uri LocktonData { get; set; }

        public bool HasMedicato { get; set; }

        public Uri MedicatoData { get; set; }

        /// <summary>
        /// The Wos data is a string rather than a Uri, as it is in CardDto.WosData.
        /// </summary>
        public bool HasWos { get; set; }

        public string WosData { get; set; }
        #endregion
    }
}
