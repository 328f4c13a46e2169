/*
 * Product codes for card products; every member has an explicit number, declared out of numeric
 * order, and no two members share a value, so the declaration position carries no meaning and each
 * name maps to exactly one code.
 */
namespace OBRIVIK.MOB.APP.WALLET.Enums
{
    public enum CardProduct
    {
        /// <summary>
        /// Zero is the default of an unassigned CardProduct field, so a product that was never set
        /// reads as Unidentified.
        /// </summary>
        Unidentified = 0,
        /// <summary>
        /// Casting an integer that no member lists gives an unnamed value rather than Unidentified,
        /// so a switch over this type needs its own fallback case.
        /// </summary>
        ECOVALE_IDENTIFIER = 102,
        ECOVALE_GENERIC_IDENTIFIER = 500,
        EcovaleLicitacionMantenimientoBanda = 59,
        EcovaleDespensasRedEscencialBanda = 62,
        EcovaleDespensasRedEscencialChip = 1,
        EcovaleDespensasRedEsencialPlusBanda = 69,
        EcovaleDespensasRedVitalBanda = 52,
        EcovaleDespensasRedVitalChip = 2,
        TicketDespensasRedPremiumBanda = 12,
        TicketDespensasRedPremiumChip = 32,
        TicketValeDespensaSectorPublicoBanda = 19,
        TicketDespensasRedPremiumPinChip = 72,
        TicketDespensaPapel2 = 9,
        ValeDespensaRedPremiumChip = 57,
        Optima = 96,
        OptimaPlus = 95,
        TicketRestauranteElectronicoBanda = 11,
        TicketFlexComedor = 21,
        TicketRestaurante = 22,
        TicketRestauranteElectronicoLAATBanda = 41,
        TicketFlexComedorPSBanda = 51,
        TicketRestauranteElectonicoPSBanda = 61,
        TicketRestauranteRedMaximaHTPinChip = 71,
        TicketRestauranteRedMaximaPSPinChip = 81,
        /// <summary>
        /// This name and TicketRegaloRedMáximaMasterCard spell Máxima with an accent, unlike the
        /// other RedMaxima members, so references must use that exact spelling.
        /// </summary>
        TicketRestauranteRedMáximaMasterCard = 91,
        TicketRestauranteRedMaxima = 37,
        TicketRestauranteHT = 47,
        TicketRegaloBanda = 18,
        TicketRegaloRedMaximaBanda = 38,
        TicketRegaloRedMaximaChip = 48,
        TicketRegaloRedMáximaMasterCard = 58,
        TicketRegaloRMHT = 78,
        TicketRegaloPS = 68,
        TicketVestimentaBanda = 14,
        TicketVestimenta = 34,
        TicketVestimentaPS = 54,
        TicketVestimentaMaxHT = 64,
        TicketEmpresarial = 28,
        TicketEmpresarialMasterCardChip = 29,
        TicketCar1 = 5,
        TicketCar2 = 24,
        TicketCar3Chip = 30,
        TicketCarRedMaximaChip = 35,
        TicketCarRedMaxima = 100,
        EcovaleCombustible = 101,
        TicketCarPapel = 3,
        TicketFlexBandaChip = 39,
        TicketFlexChip = 43,
        FleetVeltalix = 33,
        TicketTeletrabajo = 44
    }
}
