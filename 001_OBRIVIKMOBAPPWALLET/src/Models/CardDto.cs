/*
 * JSON model of a card as the wallet API returns it, read with Newtonsoft. Most wire fields are
 * nullable properties named through JsonProperty, and each has a JsonIgnore non-null view that
 * supplies a fallback such as Unknown, Undefined or false. The status arrives in one of two wire
 * fields: CardStatus for fleet cards and StatusIdentifier for the others. StatusNullable routes
 * reads and writes between them, using IsFleetVeltalix to pick the field. The remaining JsonIgnore
 * fields hold UI state that is never read from or written to JSON.
 */
using System;
using System.Collections.Generic;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using Newtonsoft.Json;
using OBRIVIK.MOB.APP.WALLET.Models.Dtos;

namespace OBRIVIK.MOB.APP.WALLET.Models
{
    public partial class CardDto
    {
        #region Properties

        public string Number { get; set; }

        /// <summary>
        /// When ProductIdentification is absent, Product reads as default(CardProduct), the enum's
        /// zero value.
        /// </summary>
        [JsonIgnore]
        public CardProduct Product => ProductNullable ?? default(CardProduct);

        [JsonProperty("ProductIdentification")]
        public CardProduct? ProductNullable { get; set; }

        /// <summary>
        /// Status goes through StatusNullable, so its value depends on the product as well as on
        /// the status fields. A null maps to Unknown.
        /// </summary>
        [JsonIgnore]
        public CardStatus Status => StatusNullable ?? CardStatus.Unknown;

        /// <summary>
        /// Reads the non-fleet wire field directly, without checking whether the card is a fleet
        /// card.
        /// </summary>
        [JsonIgnore]
        public CardStatusOtherProducts StatusOtherProducts => StatusOtherProductsNullable ?? CardStatusOtherProducts.Unknown;

        public string PhysicalCVV { get; set; }

        /// <summary>
        /// StatusNullable is JsonIgnore itself, so only the two underlying fields are serialized.
        /// </summary>
        [JsonIgnore]
        public CardStatus? StatusNullable
        {
            // The getter translates whichever wire field matches the product into the shared
            // CardStatus enum.
            get => this.IsFleetVeltalix()
                ? this.GetCardStatusForFleet()
                : this.GetCardStatusForOthers();

            set
            {
                // A null assignment is stored as the mapped Unknown value rather than clearing the
                // field, so the wire field is no longer null afterwards.
                var cardStatus = value ?? CardStatus.Unknown;

                // Because the branch follows IsFleetVeltalix, the product must already be set
                // before Status is assigned, or the wrong field will be written.
                if (this.IsFleetVeltalix())
                {
                    StatusFleetNullable = this.SetCardStatusFleet(cardStatus);
                }
                else
                {
                    StatusOtherProductsNullable = CardExtensions.SetCardStatusForOthers(cardStatus);
                }
            }
        }

        ///<summary>
        /// Status remapped for nectar and other cards
        /// </summary>
        [JsonProperty("StatusIdentifier")]
        public CardStatusOtherProducts? StatusOtherProductsNullable { get; set; }

        ///<summary>
        /// Status remapped for fleet cards
        /// </summary>
        [JsonProperty("CardStatus")]
        public CardStatusFleetProduct? StatusFleetNullable { get; set; }

        [JsonIgnore]
        public CardStatusFleetProduct StatusFleet => StatusFleetNullable ?? CardStatusFleetProduct.Unknown;

        /// <summary>
        /// Computed again on every read.
        /// </summary>
        [JsonIgnore]
        public string StatusText => this.GetStatusText();

        [JsonIgnore]
        ///<summary>
        /// Factory value from api
        /// </summary>
        public CardFactory Factory => FactoryNullable ?? CardFactory.Undefined;

        [JsonProperty("FactoryIdentifier")]
        public CardFactory? FactoryNullable { get; set; }

        /// <summary>
        /// If HasMinu is missing, this reads false.
        /// </summary>
        [JsonIgnore]
        public bool HasForwardPayment => HasForwardPaymentNullable ?? default(bool);

        [JsonProperty("HasMinu")]
        public bool? HasForwardPaymentNullable { get; set; }

        /// <summary>
        /// The wire names HasMinu and MinuData surface here under ForwardPayment names, while
        /// JsonProperty keeps the wire contract.
        /// </summary>
        [JsonProperty("MinuData")]
        public Uri ForwardPaymentUrl { get; set; }

        [JsonIgnore]
        public bool HasServicesPay => HasServicesPayNullable ?? default(bool);

        [JsonProperty("HasServicesPay")]
        public bool? HasServicesPayNullable { get; set; }

        [JsonProperty("ServicesPayData")]
        public Uri ServicesPayUrl { get; set; }
        [JsonIgnore]
        public bool HasSmartTicket => HasSmartTicketNullable ?? default(bool);

        [JsonProperty("HasSmartTicket")]
        public bool? HasSmartTicketNullable { get; set; }

        [JsonIgnore]
        public bool HasNectar => HasNectarNullable ?? default(bool);

        [JsonProperty("HasNectar")]
        public bool? HasNectarNullable { get; set; }

        [JsonProperty("NectarIosData")]
        public string NectarIosData { get; set; }

        [JsonProperty("NectarAndroidData")]
        public Uri NectarAndroidUrl { get; set; }

        [JsonProperty("SmartTicketData")]
        public Uri SmartTicketUrl { get; set; }

        [JsonIgnore]
        public bool HasLockton => HasLocktonNullable ?? default(bool);

        [JsonProperty("HasLockton")]
        public bool? HasLocktonNullable { get; set; }

        [JsonProperty("UrlLockton")]
        public Uri LocktonUrl { get; set; }

        [JsonIgnore]
        public bool HasMedicato => HasMedicatoNullable ?? default(bool);

        [JsonProperty("HasMedicato")]
        public bool? HasMedicatoNullable { get; set; }

        [JsonProperty("MedicatoData")]
        public Uri MedicatoUrl { get; set; }

        [JsonProperty("Wos")]
        public string WosData { get; set; }

        [JsonProperty("ExpirationMonth")]
        public string ExpirationMonth { get; set; }

        [JsonProperty("ExpirationYear")]
        public string ExpirationYear { get; set; }

        /// <summary>
        /// Has no non-null view, so null means the API did not send the flag.
        /// </summary>
        [JsonProperty("IsPlasticlessCard")]
        public bool? PlasticLessFlag { get; set; }

        public string Balance { get; set; }

        [JsonIgnore]
        public CardTechnology Technology => TechnologyNullable ?? CardTechnology.Undefined;

        [JsonProperty("CardTechnologyTypeIdentification")]
        public CardTechnology? TechnologyNullable { get; set; }

        [JsonProperty("CardTypeList")]
        public List<CardTechnologyFleet> FleetTechnologys { get; set; }

        public EnrollmentDto Enrollment { get; set; }

        /// <summary>
        /// JsonIgnore means deserialization never fills this, so only app code sets it.
        /// </summary>
        [JsonIgnore]
        public bool? IsAdditional { get; set; }

        [JsonProperty("ulrLanding")]
        public Uri LandingUrl { get; set; }

        [JsonProperty("ulrLandingExtension")]
        public string LandingParametersExtension { get; set; }

        /// <summary>
        /// This and the following JsonIgnore fields describe how a failed or loading card is shown,
        /// not data from the API.
        /// </summary>
        [JsonIgnore]
        public string Error { get; set; }

        [JsonIgnore]
        public bool ShowProgress { get; set; }

        [JsonIgnore]
        public string ErrorImageName { get; set; }

        [JsonIgnore]
        public string ErrorInstruction { get; set; }

        [JsonIgnore]
        public ApiResponseType ErrorType { get; set; }

        [JsonIgnore]
        public string LastUpdate { get; set; }

        #endregion

        #region Constructors
        public CardDto()
        {

        }

        /// <summary>
        /// Only Number is set, so every nullable field stays null and each non-null view returns
        /// its fallback.
        /// </summary>
        public CardDto(string cardNumber)
        {
            Number = cardNumber;
        }
        #endregion
    }

    public partial class CardDto
    {
        public string TokenType { get; set; }

        /// <summary>
        /// The wire name IsItLegal maps to IsFintech. Because the property is not nullable, a
        /// missing value reads false.
        /// </summary>
        [JsonProperty("IsItLegal")]
        public bool IsFintech { get; set; }

        /// <summary>
        /// If has value this is a locked card
        /// </summary>
        [JsonProperty("TimeRemainingToUnlock")]
        public TimeSpan? TimeRemainingToUnlock { get; set; }

        #region Additionals

        /// <summary>
        /// Never sent or read over JSON.
        /// </summary>
        [JsonIgnore]
        public LockMessageDto LockMessage { get; set; }

        #endregion
    }
}
