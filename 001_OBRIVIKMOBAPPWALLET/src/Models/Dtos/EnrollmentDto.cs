/*
 * Enrollment details nested in CardDto: status, lock window dates, a dynamic CVV with its expiry
 * time, a message and a token.
 */
using System;
using OBRIVIK.MOB.APP.WALLET.Enums;
using Newtonsoft.Json;

namespace OBRIVIK.MOB.APP.WALLET.Models.Dtos
{
    public class EnrollmentDto
    {
        #region Properties

        public EnrollmentStatus Status { get; set; }

        public DateTime? StartDateLock { get; set; }

        public DateTime? EndDateLock { get; set; }

        public DateTime? CurrentDate { get; set; }

        [JsonProperty("DynamicCVV")]
        public string DynamicCvv { get; set; }

        /// <summary>
        /// Not nullable, so a missing value reads 0.
        /// </summary>
        [JsonProperty("ExpireTimeCVV")]
        public int ExpireTimeCvv { get; set; }

        public string EnrollmentMessage { get; set; }

        public string Token { get; set; }

        #endregion
    }
}
