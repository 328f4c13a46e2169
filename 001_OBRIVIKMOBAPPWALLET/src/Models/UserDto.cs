/*
 * Holds the user fields that Newtonsoft.Json reads and writes, from credentials and device data to
 * sign-in counters and MFA methods. Two members are treated apart in JSON. Identifier is renamed
 * on the wire. Status is computed, ignored by the serializer and backed by StatusNullable, which
 * owns the "Status" key. Nullable dates, counts and times stay null when the JSON leaves them out,
 * while booleans and integers fall back to false and 0.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using OBRIVIK.MOB.APP.WALLET.Enums;

namespace OBRIVIK.MOB.APP.WALLET.Models
{
    /// <summary>
    /// The signed-in user as the server sends it and as the session keeps it; Identifier travels as "Identification".
    /// </summary>
    public class UserDto
    {
        #region Properties

        [JsonProperty("Identification")]
        public string Identifier { get; set; }

        public string Email { get; set; }

        public string Password { get; set; }

        public string PasswordConfirmation { get; set; }

        public string Name { get; set; }

        public string SurNameFather { get; set; }

        public string CodePassword { get; set; }

        public DateTime? DateOfBirth { get; set; }

        public string EmployerNumber { get; set; }

        public string PayrollNumber { get; set; }

        public string DevicePlataform { get; set; }

        public string DeviceIdentifier { get; set; }

        public string DeviceModel { get; set; }

        public string FacebookIdentifier { get; set; }

        public string AppleIdentifier { get; set; }

        public int LoginType { get; set; }

        public int AddedByUserId { get; set; }

        /// <summary>
        /// A missing Status falls back to None.
        /// </summary>
        [JsonIgnore]
        public UserStatus Status => StatusNullable ?? UserStatus.None;

        /// <summary>
        /// Nullable, so JSON without a status or with a null one still deserializes; code reads the
        /// value through Status instead.
        /// </summary>
        [JsonProperty("Status")]
        public UserStatus? StatusNullable { get; set; }

        public DateTime? LastAccessDate { get; set; }

        public string AccessPlatform { get; set; }

        public bool HasPassword { get; set; }

        public bool HasAnyVirtualCard { get; set; }

        public bool IsLoginWithBiometrics { get; set; }

        public int? LoginFailedAttemptsCount { get; set; }

        public TimeSpan? TimeRemainingToUnlock { get; set; }

        public IList<VerificationMethodDto> MfaMethods { get; set; }

        #endregion
    }
}
