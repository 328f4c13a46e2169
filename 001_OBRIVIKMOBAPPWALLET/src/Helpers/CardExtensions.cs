/*
 * Answers card questions for the wallet screens: which actions a card allows, which colour, image,
 * mask and label to show, and which status enum value to use for fleet and other products. Most
 * members are pure lookups over the card's product, factory, status, number and flags, read from
 * static tables or from maps built on each call. Colours and text come from services resolved
 * through ServiceLocator at the moment of use. Only AddAsync, ActivateCardAsync and RemoveAsync
 * change state: they call the card API and, on success, update the shared card cache. The map and
 * landing helpers either show an alert, open a landing page or push the map view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.ViewModels;

namespace OBRIVIK.MOB.APP.WALLET.Helpers
{
    /// <summary>
    /// Stateless apart from the lazily loaded relatedApps list, so every method can be called from
    /// anywhere with only a card or product value.
    /// </summary>
    public static class CardExtensions
    {
        /// <summary>
        /// Branch codes that IsEcovaleCombustible compares against the value GetBranch reads from
        /// the card number. A card whose branch is in this set gets the fuel image and colour
        /// instead of the pantry ones.
        /// </summary>
        private static readonly int[] ECOVALE_COMBUSTIBLE_BRANCHS = new int[] { 21, 25, 26, 27, 29, 28 };

        /// <summary>
        /// Zero-based start of the two branch digits inside the card number. For
        /// "1234562100000000", Substring(6, 2) gives "21".
        /// </summary>
        private const int BRANCH_FIRST = 6;
        private const int BRANCH_LENGTH = 2;
        /// <summary>
        /// Minimum number length GetMask accepts. Shorter or empty numbers produce an empty mask
        /// instead of a substring call on too few characters.
        /// </summary>
        private const int CARD_NUMBER_LENGTH = 16;
        /// <summary>
        /// Name returned by GetProductName for a card that IsTicketEmpresarialFintech accepts, in
        /// place of the name of the card's product group.
        /// </summary>
        private const string FINTECH_PRODUCT_NAME = "Empresarial Fintech";

        /// <summary>
        /// Image returned by GetProductImageName for the same fintech cards. The check runs before
        /// the PRODUCT_IMAGE_NAMES lookup, so it takes precedence over the
        /// product_ticket_empresarial entry for TicketEmpresarialMasterCardChip.
        /// </summary>
        private const string FINTECH_PRODUCT_IMAGE_NAME = "product_empresarial_fintech";

        /// <summary>
        /// Fixed display names that GetFixedProductName prefers over the cached group name. Several
        /// products share one label, such as the three that map to "Ecovale Despensas", and any
        /// product missing here falls back to the cache lookup.
        /// </summary>
        private static readonly Dictionary<CardProduct, string> PRODUCT_NAME = new Dictionary<CardProduct, string>
        {
            { CardProduct.ECOVALE_GENERIC_IDENTIFIER, "Ecovale PS" },
            { CardProduct.TicketCarRedMaximaChip, "Ticket Car" },
            { CardProduct.EcovaleDespensasRedVitalBanda, "Ecovale Despensas" },
            { CardProduct.EcovaleLicitacionMantenimientoBanda, "Ecovale Mantenimiento" },
            { CardProduct.EcovaleDespensasRedEscencialBanda, "Ecovale Despensas" },
            { CardProduct.EcovaleDespensasRedEsencialPlusBanda, "Ecovale Despensas" },
            { CardProduct.TicketTeletrabajo, "Teletrabajo Veltalix"},
            { CardProduct.TicketRegaloRedMáximaMasterCard, "Regalo Veltalix"},
            { CardProduct.TicketRestauranteRedMáximaMasterCard, "Ticket Restaurante"},
            { CardProduct.Optima, "Despensas Esencial"},
            { CardProduct.OptimaPlus, "Despensas Óptima"}
        };

        /// <summary>
        /// Product to image resource name for GetProductImageName. A product missing from the table
        /// yields an empty string, not a default image. ECOVALE_GENERIC_IDENTIFIER never reaches
        /// this table, because the branch-based check runs first.
        /// </summary>
        private static readonly Dictionary<CardProduct, string> PRODUCT_IMAGE_NAMES = new Dictionary<CardProduct, string>
        {
            { CardProduct.TicketCar1, "product_ticket_car" },
            { CardProduct.TicketCar2, "product_ticket_car" },
            { CardProduct.TicketCar3Chip, "product_ticket_car" },
            { CardProduct.TicketCarRedMaximaChip, "product_ticket_car" },
            { CardProduct.TicketCarRedMaxima, "product_ticket_car" },
            { CardProduct.TicketCarPapel, "product_ticket_car" },

            { CardProduct.TicketRegaloBanda, "product_ticket_regalo" },
            { CardProduct.TicketRegaloRedMaximaBanda, "product_ticket_regalo" },
            { CardProduct.TicketRegaloRedMaximaChip, "product_ticket_regalo" },
            { CardProduct.TicketRegaloRedMáximaMasterCard, "product_ticket_regalo" },
            { CardProduct.TicketRegaloRMHT, "product_ticket_regalo" },
            { CardProduct.TicketRegaloPS, "product_ticket_regalo" },

            { CardProduct.TicketRestauranteElectronicoBanda, "product_ticket_restaurante" },
            { CardProduct.TicketRestaurante, "product_ticket_restaurante" },
            { CardProduct.TicketFlexComedor, "product_ticket_restaurante" },
            { CardProduct.TicketRestauranteElectronicoLAATBanda, "product_ticket_restaurante" },
            { CardProduct.TicketFlexComedorPSBanda, "product_ticket_restaurante" },
            { CardProduct.TicketRestauranteElectonicoPSBanda, "product_ticket_restaurante" },
            { CardProduct.TicketRestauranteRedMaximaHTPinChip, "product_ticket_restaurante" },
            { CardProduct.TicketRestauranteRedMaximaPSPinChip, "product_ticket_restaurante" },
            { CardProduct.TicketRestauranteRedMáximaMasterCard, "product_ticket_restaurante" },
            { CardProduct.TicketRestauranteRedMaxima, "product_ticket_restaurante" },
            { CardProduct.TicketRestauranteHT, "product_ticket_restaurante" },
            { CardProduct.TicketFlexBandaChip, "product_ticket_restaurante" },
            { CardProduct.TicketFlexChip, "product_ticket_restaurante" },

            { CardProduct.TicketDespensasRedPremiumBanda, "product_ticket_despensa" },
            { CardProduct.TicketDespensasRedPremiumChip, "product_ticket_despensa" },
            { CardProduct.TicketDespensasRedPremiumPinChip, "product_ticket_despensa" },
            { CardProduct.TicketDespensaPapel2, "product_ticket_despensa" },
            { CardProduct.ValeDespensaRedPremiumChip, "product_ticket_despensa" },
            { CardProduct.Optima, "product_ticket_despensa" },
            { CardProduct.OptimaPlus, "product_ticket_despensa" },

            { CardProduct.EcovaleLicitacionMantenimientoBanda, "product_ticket_despensa_eco" },
            { CardProduct.EcovaleDespensasRedEscencialBanda, "product_ticket_despensa_eco" },
            { CardProduct.EcovaleDespensasRedEscencialChip, "product_ticket_despensa_eco" },
            { CardProduct.EcovaleDespensasRedVitalBanda, "product_ticket_despensa_eco" },
            { CardProduct.EcovaleDespensasRedVitalChip, "product_ticket_despensa_eco" },
            { CardProduct.ECOVALE_IDENTIFIER, "product_ticket_despensa_eco" },
            { CardProduct.ECOVALE_GENERIC_IDENTIFIER, "product_ticket_despensa_eco" },

            { CardProduct.TicketValeDespensaSectorPublicoBanda, "product_ticket_despensa_sec_pub" },
            { CardProduct.EcovaleDespensasRedEsencialPlusBanda, "product_ticket_despensa_eco" },
            { CardProduct.EcovaleCombustible, "product_ecovale_combustible" },

            { CardProduct.TicketEmpresarial, "product_ticket_empresarial" },
            { CardProduct.TicketEmpresarialMasterCardChip, "product_ticket_empresarial" },

            { CardProduct.TicketVestimentaBanda, "product_ticket_vestimenta" },
            { CardProduct.TicketVestimenta, "product_ticket_vestimenta" },
            { CardProduct.TicketVestimentaPS, "product_ticket_vestimenta" },
            { CardProduct.TicketVestimentaMaxHT, "product_ticket_vestimenta" },
            { CardProduct.FleetVeltalix, "product_fleet_veltalix" },

            { CardProduct.TicketTeletrabajo, "product_ticket_teletrabajo" }
        };

        /// <summary>
        /// Technology group to icon name for GetImageName. A group outside these three yields an
        /// empty string.
        /// </summary>
        private static readonly Dictionary<TechnologyGroup, string> TECHNOLOGY_IMAGE_NAMES = new Dictionary<TechnologyGroup, string>
        {
            { TechnologyGroup.Physical, "ic_fisica_lc" },
            { TechnologyGroup.Tag, "ic_tag_lc" },
            { TechnologyGroup.Presential, "ic_presencia_lc" }
        };

        /// <summary>
        /// Filled once from the "related_apps" file on the first GetRelatedApps call and reused for
        /// every later card.
        /// </summary>
        private static IList<RelatedApp> relatedApps;

        /// <summary>
        /// Each of these properties asks ServiceLocator again on every access, so the services must
        /// be registered before any method that reads them runs.
        /// </summary>
        private static IColorsService ColorsService => ServiceLocator.Get<IColorsService>();

        private static IStringsService Strings => ServiceLocator.Get<IStringsService>();

        private static ICacheService Cache => ServiceLocator.Get<ICacheService>();

        private static INavigationService NavigationService => ServiceLocator.Get<INavigationService>();

        private static IHudService HudService => ServiceLocator.Get<IHudService>();

        /// <summary>
        /// Lock is allowed only for Active or Locked cards that are neither Ticket Car nor
        /// FleetVeltalix. The one exception is an Active or Locked TicketCarRedMaximaChip card.
        /// </summary>
        public static bool CanLock(this CardDto card)
        {
            // Checked before the exclusion list because TicketCarRedMaximaChip is in the
            // IsTicketCar list. Without this early return, such cards could never be locked.
            if (IsRedMaximaActiveOrLocked(card)) return true;

            // Each lambda is one reason to refuse. Any() stops at the first one that returns true,
            // so later checks only run if earlier ones pass.
            var cantLock = new List<Func<bool>>
            {
                () => card.IsTicketCar(),
                () => card.IsFleetVeltalix(),
                () => card.Status != CardStatus.Active && card.Status != CardStatus.Locked
            };
            return cantLock.Any(x => x.Invoke()) == false;
        }

        /// <summary>
        /// A null card compares its null product against the enum value, which is false, so null
        /// yields false.
        /// </summary>
        private static bool IsRedMaximaActiveOrLocked(this CardDto card) => card?.Product == CardProduct.TicketCarRedMaximaChip && (card.Status == CardStatus.Active || card.Status == CardStatus.Locked);

        /// <summary>
        /// Cancel is refused for Ticket Car products, already canceled cards, each locked status
        /// and non-registered cards. Every other status, Active and Inactive included, passes.
        /// </summary>
        public static bool CanCancel(this CardDto card)
        {
            var cantCancel = new List<Func<bool>>
            {
                () => card.IsTicketCar(),
                () => card.Status == CardStatus.Canceled,
                () => card.Status == CardStatus.Locked,
                () => card.Status == CardStatus.LockedByAdministrator,
                () => card.Status == CardStatus.LockedByFraudPrevention,
                () => card.Status == CardStatus.NonRegistered
            };
            return cantCancel.Any(x => x.Invoke()) == false;
        }

        /// <summary>
        /// Removal is blocked by any locked status. For plastic-less cards it is also blocked while
        /// Inactive or Active. For example, a plastic-less card in status Canceled can be removed,
        /// but the same card in Active cannot.
        /// </summary>
        public static bool CanRemove(this CardDto card)
        {
            var cantRemove = new List<Func<bool>>
            {
                () => card.Status == CardStatus.Locked,
                () => card.Status == CardStatus.LockedByAdministrator,
                () => card.Status == CardStatus.LockedByFraudPrevention,
                () => card.IsInactivePlasticLessCard(),
                () => card.IsPlasticLessCard() && card.Status == CardStatus.Active
            };
            return cantRemove.Any(x => x.Invoke()) == false;
        }

        /// <summary>
        /// CVV activation needs an enrollment status of exactly NoEnrolled, plus a status that is
        /// neither canceled nor locked. A card with no Enrollment object reports None, which
        /// differs from NoEnrolled, so it is refused.
        /// </summary>
        public static bool CanActivateCvv(this CardDto card)
        {
            var cantActivatecvv = new List<Func<bool>>
            {
                () => card.GetEnrollmentStatus() != EnrollmentStatus.NoEnrolled,
                () => card.Status == CardStatus.Canceled,
                () => card.Status == CardStatus.Locked,
                () => card.Status == CardStatus.LockedByAdministrator,
                () => card.Status == CardStatus.LockedByFraudPrevention
            };
            return cantActivatecvv.Any(x => x.Invoke()) == false;
        }

        /// <summary>
        /// Controls whether the CVV option appears at all, unlike CanActivateCvv, which decides
        /// whether it can be activated. Any enrollment status other than None shows it, NoEnrolled
        /// included.
        /// </summary>
        public static bool ShowCvvOption(this CardDto card)
        {
            if (card == null)
            {
                return false;
            }

            // Plastic-less cards never show the CVV option, whatever their status or enrollment.
            if (card.IsPlasticLessCard())
            {
                return false;
            }

            return card.Status == CardStatus.Active && card.GetEnrollmentStatus() != EnrollmentStatus.None;
        }

        /// <summary>
        /// Both a null card and a null Enrollment collapse to EnrollmentStatus.None, so callers can
        /// compare without null checks.
        /// </summary>
        public static EnrollmentStatus GetEnrollmentStatus(this CardDto card) => card?.Enrollment?.Status ?? EnrollmentStatus.None;

        /// <summary>
        /// Rule order decides the result: tag technology first, then factory, then the generic
        /// Ecovale branch split, then the per-product map. A PRIVARIA card therefore gets the
        /// factory colour whatever its product.
        /// </summary>
        public static string GetProductColorString(this CardDto card)
        {
            if (card == null)
                return string.Empty;

            if (card.IsTag())
                return ColorsService.TAG_TC_4;

            if (card.Factory == CardFactory.PRIVARIA)
                return ColorsService.Maquila_PRIVARIA;

            if (card.Factory == CardFactory.TorraVel)
                return ColorsService.Maquila_Torravel;

            if (card.Factory == CardFactory.CardBus)
                return ColorsService.Maquila_CarBus;

            // The generic Ecovale identifier covers both fuel and pantry cards, so its colour
            // depends on the branch digits, not on the map entry below.
            if (card.Product == CardProduct.ECOVALE_GENERIC_IDENTIFIER)
                return card.GetEcovaleProductColorString();

            // Built on every call from ColorsService, so each value is read from the service at
            // call time.
            var ProductColorString = new Dictionary<CardProduct, string>
            {
                { CardProduct.TicketCar1, ColorsService.TicketCar },
                { CardProduct.TicketCar2, ColorsService.TicketCar },
                { CardProduct.TicketCar3Chip, ColorsService.TicketCar },
                { CardProduct.TicketCarRedMaximaChip, ColorsService.TicketCar },
                { CardProduct.TicketCarRedMaxima, ColorsService.TicketCar },

                { CardProduct.TicketRegaloBanda, ColorsService.Regalo },
                { CardProduct.TicketRegaloRedMaximaBanda, ColorsService.Regalo },
                { CardProduct.TicketRegaloRedMaximaChip, ColorsService.Regalo },
                { CardProduct.TicketRegaloRedMáximaMasterCard, ColorsService.Regalo },
                { CardProduct.TicketRegaloRMHT, ColorsService.Regalo },
                { CardProduct.TicketRegaloPS, ColorsService.Regalo },

                { CardProduct.TicketRestauranteElectronicoBanda, ColorsService.TicketResturante },
                { CardProduct.TicketRestaurante, ColorsService.TicketResturante },
                { CardProduct.TicketFlexComedor, ColorsService.TicketResturante },
                { CardProduct.TicketRestauranteElectronicoLAATBanda, ColorsService.TicketResturante },
                { CardProduct.TicketFlexComedorPSBanda, ColorsService.TicketResturante },
                { CardProduct.TicketRestauranteElectonicoPSBanda, ColorsService.TicketResturante },
                { CardProduct.TicketRestauranteRedMaximaHTPinChip, ColorsService.TicketResturante },
                { CardProduct.TicketRestauranteRedMaximaPSPinChip, ColorsService.TicketResturante },
                { CardProduct.TicketRestauranteRedMáximaMasterCard, ColorsService.TicketResturante },
                { CardProduct.TicketRestauranteRedMaxima, ColorsService.TicketResturante },
                { CardProduct.TicketRestauranteHT, ColorsService.TicketResturante },
                { CardProduct.TicketFlexBandaChip, ColorsService.TicketResturante },
                { CardProduct.TicketFlexChip, ColorsService.TicketResturante },

                { CardProduct.TicketDespensasRedPremiumBanda, ColorsService.Despensas },
                { CardProduct.TicketDespensasRedPremiumChip, ColorsService.Despensas },
                { CardProduct.TicketDespensasRedPremiumPinChip, ColorsService.Despensas },

                { CardProduct.EcovaleLicitacionMantenimientoBanda, ColorsService.Despensas },
                { CardProduct.EcovaleDespensasRedEscencialBanda, ColorsService.Despensas },
                { CardProduct.EcovaleDespensasRedEscencialChip, ColorsService.Despensas },
                { CardProduct.EcovaleDespensasRedVitalBanda, ColorsService.Despensas },
                { CardProduct.EcovaleDespensasRedVitalChip, ColorsService.Despensas },
                { CardProduct.ECOVALE_IDENTIFIER, ColorsService.Despensas },
                { CardProduct.ECOVALE_GENERIC_IDENTIFIER, ColorsService.Despensas },
                { CardProduct.ValeDespensaRedPremiumChip, ColorsService.Despensas },

                { CardProduct.Optima, ColorsService.Despensas },
                { CardProduct.OptimaPlus, ColorsService.Despensas },

                { CardProduct.TicketValeDespensaSectorPublicoBanda, ColorsService.SectPublico },
                { CardProduct.EcovaleDespensasRedEsencialPlusBanda, ColorsService.Despensas },
                { CardProduct.EcovaleCombustible, ColorsService.EcovaleFuel },
                { CardProduct.TicketEmpresarial, ColorsService.Empresarial },
                { CardProduct.TicketEmpresarialMasterCardChip, ColorsService.Empresarial },
                { CardProduct.TicketVestimentaBanda, ColorsService.Vestimenta },
                { CardProduct.TicketVestimenta, ColorsService.Vestimenta },
                { CardProduct.TicketVestimentaPS, ColorsService.Vestimenta },
                { CardProduct.FleetVeltalix, ColorsService.Fleet },
                { CardProduct.TicketVestimentaMaxHT, ColorsService.Vestimenta },
                { CardProduct.TicketDespensaPapel2, ColorsService.Papel },
                { CardProduct.TicketCarPapel, ColorsService.Papel },
                { CardProduct.TicketTeletrabajo, ColorsService.Teletrabajo }
            };

            // Products with no entry use the Inactivo colour instead of throwing
            // KeyNotFoundException.
            if (!ProductColorString.ContainsKey(card.Product))
                return ColorsService.Inactivo;

            return ProductColorString[card.Product];
        }

        /// <summary>
        /// Works on a bare product value, not a card, so factory and tag overrides don't apply.
        /// Most entries use the Pin variant of the product colour, but a few reuse the body colour:
        /// SectPublico, EcovaleFuel and Fleet. Unmapped products fall back to Inactivo.
        /// </summary>
        public static string GetPinColorString(this CardProduct cardProduct)
        {
            var ProductColorString = new Dictionary<CardProduct, string>
            {
                { CardProduct.TicketCar1, ColorsService.PinTicketCar },
                { CardProduct.TicketCar2, ColorsService.PinTicketCar },
                { CardProduct.TicketCar3Chip, ColorsService.PinTicketCar },
                { CardProduct.TicketCarRedMaximaChip, ColorsService.PinTicketCar },
                { CardProduct.TicketCarRedMaxima, ColorsService.PinTicketCar },

                { CardProduct.TicketRegaloBanda, ColorsService.PinRegalo },
                { CardProduct.TicketRegaloRedMaximaBanda, ColorsService.PinRegalo },
                { CardProduct.TicketRegaloRedMaximaChip, ColorsService.PinRegalo },
                { CardProduct.TicketRegaloRedMáximaMasterCard, ColorsService.PinRegalo },
                { CardProduct.TicketRegaloRMHT, ColorsService.PinRegalo },
                { CardProduct.TicketRegaloPS, ColorsService.PinRegalo },

                { CardProduct.TicketRestauranteElectronicoBanda, ColorsService.PinTicketResturante },
                { CardProduct.TicketRestaurante, ColorsService.PinTicketResturante },
                { CardProduct.TicketFlexComedor, ColorsService.PinTicketResturante },
                { CardProduct.TicketRestauranteElectronicoLAATBanda, ColorsService.PinTicketResturante },
                { CardProduct.TicketFlexComedorPSBanda, ColorsService.PinTicketResturante },
                { CardProduct.TicketRestauranteElectonicoPSBanda, ColorsService.PinTicketResturante },
                { CardProduct.TicketRestauranteRedMaximaHTPinChip, ColorsService.PinTicketResturante },
                { CardProduct.TicketRestauranteRedMaximaPSPinChip, ColorsService.PinTicketResturante },
                { CardProduct.TicketRestauranteRedMáximaMasterCard, ColorsService.PinTicketResturante },
                { CardProduct.TicketRestauranteRedMaxima, ColorsService.PinTicketResturante },
                { CardProduct.TicketRestauranteHT, ColorsService.PinTicketResturante },
                { CardProduct.TicketFlexBandaChip, ColorsService.PinTicketResturante },
                { CardProduct.TicketFlexChip, ColorsService.PinTicketResturante },

                { CardProduct.TicketDespensasRedPremiumBanda, ColorsService.PinDespensas },
                { CardProduct.TicketDespensasRedPremiumChip, ColorsService.PinDespensas },
                { CardProduct.TicketDespensasRedPremiumPinChip, ColorsService.PinDespensas },

                { CardProduct.EcovaleLicitacionMantenimientoBanda, ColorsService.PinDespensas },
                { CardProduct.EcovaleDespensasRedEscencialBanda, ColorsService.PinDespensas },
                { CardProduct.EcovaleDespensasRedEscencialChip, ColorsService.PinDespensas },
                { CardProduct.EcovaleDespensasRedVitalBanda, ColorsService.PinDespensas },
                { CardProduct.EcovaleDespensasRedVitalChip, ColorsService.PinDespensas },
                { CardProduct.ECOVALE_IDENTIFIER, ColorsService.PinDespensas },
                { CardProduct.ECOVALE_GENERIC_IDENTIFIER, ColorsService.PinDespensas },
                { CardProduct.ValeDespensaRedPremiumChip, ColorsService.PinDespensas },

                { CardProduct.Optima, ColorsService.PinDespensas },
                { CardProduct.OptimaPlus, ColorsService.PinDespensas },

                { CardProduct.TicketValeDespensaSectorPublicoBanda, ColorsService.SectPublico },
                { CardProduct.EcovaleDespensasRedEsencialPlusBanda, ColorsService.PinDespensas },
                { CardProduct.EcovaleCombustible, ColorsService.EcovaleFuel },
                { CardProduct.TicketEmpresarial, ColorsService.PinEmpresarial },
                { CardProduct.TicketEmpresarialMasterCardChip, ColorsService.PinEmpresarial },
                { CardProduct.TicketVestimentaBanda, ColorsService.PinVestimenta },
                { CardProduct.TicketVestimenta, ColorsService.PinVestimenta },
                { CardProduct.TicketVestimentaPS, ColorsService.PinVestimenta },
                { CardProduct.TicketVestimentaMaxHT, ColorsService.PinVestimenta },
                { CardProduct.FleetVeltalix, ColorsService.Fleet },
                { CardProduct.TicketTeletrabajo, ColorsService.PinTeletrabajo }
            };

            if (!ProductColorString.ContainsKey(cardProduct))
                return ColorsService.Inactivo;

            return ProductColorString[cardProduct];
        }

        /// <summary>
        /// Precedence is generic Ecovale by branch, then fintech, then the static table. A null
        /// card or an unmapped product returns an empty string.
        /// </summary>
        public static string GetProductImageName(this CardDto card)
        {
            if (card == null)
                return string.Empty;

            if (card.Product == CardProduct.ECOVALE_GENERIC_IDENTIFIER)
                return card.GetEcovaleProductImageName();

            if (card.IsTicketEmpresarialFintech())
                return FINTECH_PRODUCT_IMAGE_NAME;

            if (!PRODUCT_IMAGE_NAMES.ContainsKey(card.Product))
                return string.Empty;

            return PRODUCT_IMAGE_NAMES[card.Product];
        }

        /// <summary>
        /// Splits generic Ecovale cards into fuel or pantry images by branch. The two names match
        /// the table entries for EcovaleCombustible and the Ecovale pantry products.
        /// </summary>
        public static string GetEcovaleProductImageName(this CardDto card)
        {
            if (card.IsEcovaleCombustible())
                return "product_ecovale_combustible";
            return "product_ticket_despensa_eco";
        }

        /// <summary>
        /// Colour counterpart of GetEcovaleProductImageName, using the same branch test.
        /// </summary>
        public static string GetEcovaleProductColorString(this CardDto card)
        {
            if (card.IsEcovaleCombustible())
                return ColorsService.EcovaleFuel;
            return ColorsService.Despensas;
        }

        /// <summary>
        /// A card with an unreadable branch gets 0 from GetBranch. Since 0 is not in the set, such
        /// a card counts as not fuel.
        /// </summary>
        public static bool IsEcovaleCombustible(this CardDto card) => ECOVALE_COMBUSTIBLE_BRANCHS.Contains(card.GetBranch());

        /// <summary>
        /// Returns 0 for a null card, a null or empty number, a number shorter than BRANCH_FIRST +
        /// BRANCH_LENGTH (8), or two characters that don't parse as an int. A failed TryParse sets
        /// the out value to 0.
        /// </summary>
        public static int GetBranch(this CardDto card)
        {
            int branch = default;
            // The length guard keeps Substring from throwing. With "1234567", only 7 characters,
            // the branch stays 0.
            if (!string.IsNullOrEmpty(card?.Number) && card.Number.Length >= BRANCH_FIRST + BRANCH_LENGTH)
                int.TryParse(card.Number.Substring(BRANCH_FIRST, BRANCH_LENGTH), out branch);
            return branch;
        }

        /// <summary>
        /// Casts the card technology's numeric Identifier straight to TechnologyGroup. An
        /// identifier with no matching entry returns an empty string.
        /// </summary>
        public static string GetImageName(this CardTechnologyDto technologiesGroup)
        {
            if (technologiesGroup == null)
                return string.Empty;

            var group = (TechnologyGroup)technologiesGroup.Identifier;

            if (!TECHNOLOGY_IMAGE_NAMES.ContainsKey(group))
                return string.Empty;

            return TECHNOLOGY_IMAGE_NAMES[group];
        }

        /// <summary>
        /// Maps each fleet technology to an icon name in the input order. Duplicates are kept, and
        /// a null card or null list returns an empty list, not null.
        /// </summary>
        public static List<string> GetCardImageFleet(this CardDto cardDto)
        {
            var lstTechnologies = new List<string>();
            if (cardDto == null)
                return lstTechnologies;
            if (cardDto.FleetTechnologys == null)
                return lstTechnologies;

            foreach (var item in cardDto.FleetTechnologys)
            {
                switch (item)
                {
                    case CardTechnologyFleet.Digital:
                        lstTechnologies.Add("fleet_digital_method");
                        break;
                    case CardTechnologyFleet.Physical:
                        lstTechnologies.Add("fleet_physical_method");
                        break;
                    case CardTechnologyFleet.Tag:
                        lstTechnologies.Add("fleet_tag_method");
                        break;
                    // Unrecognised fleet technologies are skipped silently, so the list can be
                    // shorter than the input.
                    default:
                        break;
                }
            }
            return lstTechnologies;
        }

        /// <summary>
        /// Returns an empty string for a null card but null for an unlisted factory, so callers
        /// must handle both values.
        /// </summary>
        public static string GetFactoryImageName(this CardDto card)
        {
            if (card == null)
                return string.Empty;

            switch (card.Factory)
            {
                case CardFactory.Fensarix: return "factory_fensarix";
                case CardFactory.PRIVARIA: return "factory_privaria";
                case CardFactory.TorraVel: return "factory_torravel";
                case CardFactory.JalvaVia: return "factory_jalvavia";
                case CardFactory.CardBus: return "factory_carbus";
                default: return null;
            }
        }

        /// <summary>
        /// True only for the VirtualTagNFC technology. The tag suffix that GetMask and
        /// GetMaskForList add depends on this.
        /// </summary>
        public static bool IsTag(this CardDto card) => card != null && card?.Technology == CardTechnology.VirtualTagNFC;

        /// <summary>
        /// Builds the short mask used in lists from two groups of digits near the end of the
        /// number, then adds the tag suffix for tag cards. Inactive plastic-less cards get a fixed
        /// placeholder in place of digits.
        /// </summary>
        public static string GetMaskForList(this CardDto card)
        {
            if (card == null)
                return string.Empty;

            if (card.IsInactivePlasticLessCard())
                return "*** ** ****";

            // Argument 0 is the two digits at positions length-6 and length-5, and argument 1 is
            // the last four. For "1234567812345678", that gives "34" and "5678".
            var mask = string.Format(Strings.CardMaskForList,
                card.Number.Substring(card.Number.Length - 6, 2),
                card.Number.Substring(card.Number.Length - 4));

            if (card.IsTag())
                mask += Strings.TagText;

            return mask;
        }

        /// <summary>
        /// Same digit selection and tag suffix as GetMaskForList, but with the CardMask format. It
        /// returns an empty string for null cards and for numbers that are missing or shorter than
        /// CARD_NUMBER_LENGTH.
        /// </summary>
        public static string GetMask(this CardDto card)
        {
            if (card == null)
                return string.Empty;

            if (string.IsNullOrEmpty(card.Number))
                return string.Empty;

            if (card.Number.Length < CARD_NUMBER_LENGTH)
                return string.Empty;

            var mask = string.Format(Strings.CardMask,
                card.Number.Substring(card.Number.Length - 6, 2),
                card.Number.Substring(card.Number.Length - 4));

            if (card.IsTag())
                mask += Strings.TagText;

            return mask;
        }

        /// <summary>
        /// Produces the reduced copy that AddAsync and ActivateCardAsync insert into the cached
        /// card list. Only the listed fields are copied, and a null card yields an empty CardDto
        /// rather than null.
        /// </summary>
        public static CardDto ToBasicCard(this CardDto card)
        {
            if (card == null)
                return new CardDto();

            // The nullable backing properties are copied where they exist. HasForwardPayment and
            // HasServicesPay are read through their plain properties and assigned to the nullable
            // setters.
            return new CardDto
            {
                Number = card.Number,
                ProductNullable = card.ProductNullable,
                FactoryNullable = card.FactoryNullable,
                HasForwardPaymentNullable = card.HasForwardPayment,
                ForwardPaymentUrl = card.ForwardPaymentUrl,
                HasServicesPayNullable = card.HasServicesPay,
                ServicesPayUrl = card.ServicesPayUrl,
                HasNectarNullable = card.HasNectarNullable,
                NectarAndroidUrl = card.NectarAndroidUrl,
                NectarIosData = card.NectarIosData,
                PlasticLessFlag = card.PlasticLessFlag,
                StatusNullable = card.StatusNullable,
                LandingUrl = card.LandingUrl
            };
        }

        /// <summary>
        /// Looks the product up across all cached product groups and returns the matching group's
        /// name, or the fintech name for fintech cards. If no group lists the product, or nothing
        /// is cached, the result is an empty string.
        /// </summary>
        public static string GetProductName(this CardDto card)
        {
            // A missing cached product-group entry is treated as an empty list, so the loop below
            // simply finds nothing.
            var groups = Cache.CachedProductGroups?.Value.ToList() ?? new List<ProductGroupDto>();
            var productName = string.Empty;
            // The whole loop always runs with no early exit. If a product appears in more than one
            // group, the last matching group's name wins.
            groups.ForEach(group =>
            {
                group.ProductList.ToList().ForEach(product =>
                {
                    if ((int)card.Product == product.Identifier)
                        productName = card.IsTicketEmpresarialFintech() ? FINTECH_PRODUCT_NAME : group.GetName();
                });
            });
            return productName;
        }

        /// <summary>
        /// Adds the card through the API. On success it inserts a basic copy at the front of the
        /// cached list, writes the list back with its existing timestamp, and stores the full
        /// returned card. A failed response leaves the cache untouched and is still returned.
        /// </summary>
        public static async Task<ApiResponse<CardDto>> AddAsync(this CardDto card, CancellationTokenSource cancellationTokenSource)
        {
            var response = await ServiceLocator.Get<ICardApiService>().AddAsync(card, cancellationTokenSource);

            if (response.IsSuccess())
            {
                var cachedCards = await Cache.GetCachedCardsAsync();
                // Index 0 puts the newly added card first in the cached list.
                cachedCards.Value.Insert(0, response.Result.ToBasicCard());
                // Passing the original DateTime rewrites the list without changing its cached
                // timestamp.
                await Cache.SetCachedCardsAsync(cachedCards.Value, cachedCards.DateTime);
                await Cache.SetCardAsync(new Cache<CardDto>(response.Result));
            }
            return response;
        }

        /// <summary>
        /// Same cache update as AddAsync, applied after a successful activation: a basic copy goes
        /// first in the list and the full activated card is stored separately.
        /// </summary>
        public static async Task<ApiResponse<CardDto>> ActivateCardAsync(this CardDto card, UserDto user, CancellationTokenSource cancellationTokenSource)
        {
            var response = await ServiceLocator.Get<ICardApiService>().ActivateCardAsync(card, user, cancellationTokenSource);

            if (response.IsSuccess())
            {
                var cachedCards = await Cache.GetCachedCardsAsync();
                cachedCards.Value.Insert(0, response.Result.ToBasicCard());
                await Cache.SetCachedCardsAsync(cachedCards.Value, cachedCards.DateTime);
                await Cache.SetCardAsync(new Cache<CardDto>(response.Result));
            }
            return response;
        }

        /// <summary>
        /// Returns null, not an ApiResponse, for a null card, so callers must check for null before
        /// calling IsSuccess.
        /// </summary>
        public static async Task<ApiResponse> RemoveAsync(this CardDto card, CancellationTokenSource cancellationTokenSource)
        {
            if (card == null)
                return null;

            var response = await ServiceLocator.Get<ICardApiService>().RemoveAsync(card, cancellationTokenSource);

            if (response.IsSuccess())
            {
                var cachedCards = await Cache.GetCachedCardsAsync();
                // Cards are matched by Number, and only the first match is removed.
                var cachedCard = cachedCards?.Value.FirstOrDefault(x => x.Number == card.Number);
                // If the removed card was not in the cached list, neither the list nor the
                // single-card entry is changed.
                if (cachedCard != null)
                {
                    cachedCards.Value.Remove(cachedCard);
                    await Cache.SetCachedCardsAsync(cachedCards.Value, cachedCards.DateTime);
                    Cache.RemoveCard(card.Number);
                }
            }

            return response;
        }

        /// <summary>
        /// The list is built on every call. A card with a null Product is never treated as Ticket
        /// Car.
        /// </summary>
        public static bool IsTicketCar(this CardDto card)
        {
            var products = new List<CardProduct>
            {
                CardProduct.TicketCar1,
                CardProduct.TicketCar2,
                CardProduct.TicketCar3Chip,
                CardProduct.FleetVeltalix,
                CardProduct.TicketCarRedMaximaChip,
                CardProduct.TicketCarRedMaxima,
            };
            // Fleet Veltalix counts as Ticket Car here, so every Ticket Car rule also applies to
            // it.
            return card?.Product != null
                && products.Contains((CardProduct)card.Product);
        }

        /// <summary>
        /// Used by CanLock, GetStatusText, GetRelatedApps and GetCardNumberColorString for rules
        /// specific to fleet cards.
        /// </summary>
        public static bool IsFleetVeltalix(this CardDto card) => card?.Product == CardProduct.FleetVeltalix;

        public static bool IsCardBus(this CardDto card) => card?.Factory == CardFactory.CardBus;

        /// <summary>
        /// A Ticket Car card, FleetVeltalix included, made by the TorraVel factory. GoToMapAsync
        /// shows its own alert for these cards.
        /// </summary>
        public static bool IsTicketCarTorravel(this CardDto card) => card != null && card.IsTicketCar() && card.Factory == CardFactory.TorraVel;

        /// <summary>
        /// The list holds nullable products, so a null card looks up null and gets false.
        /// </summary>
        public static bool IsAcceptedOnBankTerminals(this CardDto card)
        {
            return new List<CardProduct?>
                { CardProduct.TicketRestauranteRedMáximaMasterCard
                , CardProduct.TicketTeletrabajo
                , CardProduct.TicketRegaloRedMáximaMasterCard
                , CardProduct.TicketFlexBandaChip
                , CardProduct.TicketFlexChip
                , CardProduct.TicketRegaloRedMaximaBanda
                , CardProduct.TicketRestauranteRedMaxima
                , CardProduct.TicketVestimentaMaxHT
                , CardProduct.TicketRegaloRMHT}.Contains(card?.Product);
        }

        /// <summary>
        /// Only three products fall in this group. A null card takes the default branch and returns
        /// false.
        /// </summary>
        public static bool IsAcceptedOnRestaurantsAndCarnet(this CardDto card)
        {
            switch (card?.Product)
            {
                case CardProduct.TicketFlexComedor:
                case CardProduct.TicketRestauranteRedMaximaHTPinChip:
                case CardProduct.TicketRestauranteRedMaximaPSPinChip:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// True only for TicketEmpresarialMasterCardChip. The TicketEmpresarial product does not
        /// count here.
        /// </summary>
        public static bool IsTicketEmpresarial(this CardDto card)
        {
            if (card == null)
                return false;

            var product = card.Product;
            return product == CardProduct.TicketEmpresarialMasterCardChip;
        }

        /// <summary>
        /// Runs the same exclusions, in the same order, as GoToMapAsync. Any rule change there must
        /// be made here too, or the map option would appear for cards that only get an alert.
        /// </summary>
        public static bool CanShowInMap(this CardDto card)
        {
            if (card.IsTicketCarTorravel())
                return false;

            if (card.IsAcceptedOnBankTerminals())
                return false;

            if (card.IsAcceptedOnRestaurantsAndCarnet())
                return false;

            if (card.IsTicketEmpresarial())
                return false;

            if (card.IsPlasticLessCard())
                return false;

            return true;
        }

        /// <summary>
        /// Each exclusion shows its own alert and stops. The first matching check wins, so a card
        /// that is both TicketEmpresarial and plastic-less gets the empresarial alert. Plastic-less
        /// cards open the landing page in place of the map.
        /// </summary>
        public static async Task GoToMapAsync(this CardDto card, bool fromHome)
        {
            if (card == null)
                return;

            // The analytics event fires only for the card-detail entry point. It also fires before
            // the checks, so it is logged even when an alert follows.
            if (!fromHome)
                ServiceLocator.Get<IAnalyticsService>().GoToWhereToBuyFromCardDetailEvent();

            if (card.IsTicketCarTorravel())
            {
                await HudService.ShowAlertAsync(Strings.AlertMapTicketCarServifacil);
                return;
            }

            if (card.IsAcceptedOnBankTerminals())
            {
                await HudService.ShowAlertAsync(Strings.AlertMapAcceptedOnBankTerminals);
                return;
            }

            if (card.IsAcceptedOnRestaurantsAndCarnet())
            {
                await HudService.ShowAlertAsync(Strings.AlertMapAcceptedOnRestaurantsAndCarnet);
                return;
            }

            if (card.IsTicketEmpresarial())
            {
                await HudService.ShowAlertAsync(Strings.AlertMapTicketEmpresarial);
                return;
            }

            // The landing overload without a ShowLandingOn value skips the analytics call, and it
            // does nothing when the card has no LandingUrl.
            if (card.IsPlasticLessCard())
            {
                await ShowLandingAsync(card);
                return;
            }

            // The map receives a one-item list, so this card's view uses the same parameter as a
            // multi-card view.
            await NavigationService.PushAsync(nameof(MapViewModel), MapViewModel.PARAM_CARDS, new List<CardDto> { card });
        }

        /// <summary>
        /// Defaults fromHome to false, so calls through this overload always log the card-detail
        /// analytics event.
        /// </summary>
        public static async Task GoToMapAsync(this CardDto card)
        {
            await GoToMapAsync(card, false);
        }

        /// <summary>
        /// Maps each status to display text. Statuses that break out of the switch, statuses with
        /// no case, and a null card (whose null status matches no case) all end with the canceled
        /// text.
        /// </summary>
        public static string GetStatusText(this CardDto card)
        {
            switch (card?.Status)
            {
                case CardStatus.None:
                case CardStatus.Issued:
                case CardStatus.NonExistent:
                case CardStatus.Stolen:
                case CardStatus.Expired:
                    break;
                case CardStatus.Active:
                    return Strings.CardStatusActive;
                case CardStatus.Locked:
                    return Strings.CardStatusLocked;
                case CardStatus.LockedByAdministrator:
                    return Strings.CardStatusLockedByAdministrator;
                case CardStatus.LockedByFraudPrevention:
                    return Strings.CardStatusLockedByFraudPrevention;
                // MasterLocked reuses the administrator-locked text, so the two statuses look the
                // same to the user.
                case CardStatus.MasterLocked:
                    return Strings.CardStatusLockedByAdministrator;
                case CardStatus.Canceled:
                    // Canceled fleet cards get the administrator-canceled wording, and all other
                    // canceled cards get the plain wording.
                    return card.IsFleetVeltalix() ? Strings.CardStatusCanceledByAdministrator : Strings.CardStatusCanceled;
                case CardStatus.Inactive:
                    return Strings.CardStatusInactive;
            }
            // Reached for None, Issued, NonExistent, Stolen, Expired and any status not listed
            // above.
            return Strings.CardStatusCanceled;
        }

        /// <summary>
        /// Converts an app status into the fleet product's status enum. The card argument is not
        /// read. Statuses with no entry, such as LockedByAdministrator, become Canceled.
        /// </summary>
        public static CardStatusFleetProduct SetCardStatusFleet(this CardDto card, CardStatus status)
        {
            var Dictionary = new Dictionary<CardStatus, CardStatusFleetProduct>
            {
                { CardStatus.Active, CardStatusFleetProduct.Active },
                { CardStatus.Locked, CardStatusFleetProduct.Locked },
                { CardStatus.MasterLocked, CardStatusFleetProduct.MasterLocked },
                { CardStatus.CanceledFleet, CardStatusFleetProduct.Canceled },
                { CardStatus.Error, CardStatusFleetProduct.Error },
                { CardStatus.Unknown, CardStatusFleetProduct.Unknown },
                { CardStatus.NonRegistered, CardStatusFleetProduct.NotRegistered },
                { CardStatus.Inactive, CardStatusFleetProduct.Inactive },
                { CardStatus.Success, CardStatusFleetProduct.Success },
                { CardStatus.SBIError, CardStatusFleetProduct.SBIError },
                { CardStatus.NonExistent, CardStatusFleetProduct.NonExistent },
                { CardStatus.Incorrect, CardStatusFleetProduct.Incorrect },
                { CardStatus.Issued, CardStatusFleetProduct.Issued },
                { CardStatus.Expired, CardStatusFleetProduct.Expired },
                { CardStatus.Lost, CardStatusFleetProduct.Lost },
                { CardStatus.Stolen, CardStatusFleetProduct.Stolen },
                { CardStatus.Damaged, CardStatusFleetProduct.Damaged },
                { CardStatus.TemporarilyLocked, CardStatusFleetProduct.TemporarilyLocked },
                { CardStatus.AttemptsLocked, CardStatusFleetProduct.AttemptsLocked },
                { CardStatus.PreviouslyActivated, CardStatusFleetProduct.PreviouslyActivated },
                { CardStatus.PreviouslyCanceled, CardStatusFleetProduct.PreviouslyCanceled },
                { CardStatus.None, CardStatusFleetProduct.None },
                { CardStatus.UnLocked, CardStatusFleetProduct.UnLocked }
            };

            if (!Dictionary.ContainsKey(status))
                return CardStatusFleetProduct.Canceled;

            return Dictionary[status];
        }

        /// <summary>
        /// Converts an app status into the enum for non-fleet products, with unmapped statuses
        /// becoming Canceled. LockedByFraudPrevention maps to LockedByAdministrator, so a round
        /// trip through GetCardStatusForOthers returns LockedByAdministrator, not the original
        /// status.
        /// </summary>
        public static CardStatusOtherProducts SetCardStatusForOthers(this CardStatus status)
        {
            var Dictionary = new Dictionary<CardStatus, CardStatusOtherProducts>
            {
                { CardStatus.Active, CardStatusOtherProducts.Active },
                { CardStatus.Locked, CardStatusOtherProducts.Locked },
                { CardStatus.LockedByAdministrator, CardStatusOtherProducts.LockedByAdministrator },
                { CardStatus.LockedByFraudPrevention, CardStatusOtherProducts.LockedByAdministrator },
                { CardStatus.Canceled, CardStatusOtherProducts.Canceled },
                { CardStatus.NonRegistered, CardStatusOtherProducts.NonRegistered },
                { CardStatus.Unknown, CardStatusOtherProducts.Unknown },
                { CardStatus.Inactive, CardStatusOtherProducts.Inactive },
                { CardStatus.None, CardStatusOtherProducts.None },
                { CardStatus.Issued, CardStatusOtherProducts.Issued },
                { CardStatus.NonExistent, CardStatusOtherProducts.NonExistent },
                { CardStatus.Stolen, CardStatusOtherProducts.Stolen },
                { CardStatus.Expired, CardStatusOtherProducts.Expired }
            };

            if (!Dictionary.ContainsKey(status))
                return CardStatusOtherProducts.Canceled;

            return Dictionary[status];
        }

        /// <summary>
        /// Inverse of the SetCardStatusFleet table: fleet Canceled comes back as CanceledFleet, not
        /// Canceled. A null card or an unmapped StatusFleet also gives CanceledFleet.
        /// </summary>
        public static CardStatus GetCardStatusForFleet(this CardDto card)
        {
            var Dictionary = new Dictionary<CardStatusFleetProduct, CardStatus>
            {
                { CardStatusFleetProduct.Active, CardStatus.Active },
                { CardStatusFleetProduct.Locked, CardStatus.Locked },
                { CardStatusFleetProduct.MasterLocked, CardStatus.MasterLocked },
                { CardStatusFleetProduct.Canceled, CardStatus.CanceledFleet },
                { CardStatusFleetProduct.Error, CardStatus.Error },
                { CardStatusFleetProduct.Unknown, CardStatus.Unknown },
                { CardStatusFleetProduct.NotRegistered, CardStatus.NonRegistered },
                { CardStatusFleetProduct.Inactive, CardStatus.Inactive },
                { CardStatusFleetProduct.Success, CardStatus.Success },
                { CardStatusFleetProduct.SBIError, CardStatus.SBIError },
                { CardStatusFleetProduct.NonExistent, CardStatus.NonExistent },
                { CardStatusFleetProduct.Incorrect, CardStatus.Incorrect },
                { CardStatusFleetProduct.Issued, CardStatus.Issued },
                { CardStatusFleetProduct.Expired, CardStatus.Expired },
                { CardStatusFleetProduct.Lost, CardStatus.Lost },
                { CardStatusFleetProduct.Stolen, CardStatus.Stolen },
                { CardStatusFleetProduct.Damaged, CardStatus.Damaged },
                { CardStatusFleetProduct.TemporarilyLocked, CardStatus.TemporarilyLocked },
                { CardStatusFleetProduct.AttemptsLocked, CardStatus.AttemptsLocked },
                { CardStatusFleetProduct.PreviouslyActivated, CardStatus.PreviouslyActivated },
                { CardStatusFleetProduct.PreviouslyCanceled, CardStatus.PreviouslyCanceled },
                { CardStatusFleetProduct.None, CardStatus.None },
                { CardStatusFleetProduct.UnLocked, CardStatus.UnLocked }
            };

            if (card == null || !Dictionary.ContainsKey(card.StatusFleet))
                return CardStatus.CanceledFleet;

            return Dictionary[card.StatusFleet];
        }

        /// <summary>
        /// Reads StatusOtherProducts back into the app enum. This reverse table keeps
        /// LockedByFraudPrevention distinct, and a null card or an unmapped value gives Canceled.
        /// </summary>
        public static CardStatus GetCardStatusForOthers(this CardDto card)
        {
            var Dictionary = new Dictionary<CardStatusOtherProducts, CardStatus>
            {
                { CardStatusOtherProducts.Active, CardStatus.Active },
                { CardStatusOtherProducts.Locked, CardStatus.Locked },
                { CardStatusOtherProducts.LockedByAdministrator, CardStatus.LockedByAdministrator },
                { CardStatusOtherProducts.LockedByFraudPrevention, CardStatus.LockedByFraudPrevention },
                { CardStatusOtherProducts.Canceled, CardStatus.Canceled },
                { CardStatusOtherProducts.NonRegistered, CardStatus.NonRegistered },
                { CardStatusOtherProducts.Unknown, CardStatus.Unknown },
                { CardStatusOtherProducts.Inactive, CardStatus.Inactive },
                { CardStatusOtherProducts.None, CardStatus.None },
                { CardStatusOtherProducts.Issued, CardStatus.Issued },
                { CardStatusOtherProducts.NonExistent, CardStatus.NonExistent },
                { CardStatusOtherProducts.Stolen, CardStatus.Stolen },
                { CardStatusOtherProducts.Expired, CardStatus.Expired }
            };

            if (card == null || !Dictionary.ContainsKey(card.StatusOtherProducts))
                return CardStatus.Canceled;

            return Dictionary[card.StatusOtherProducts];
        }

        /// <summary>
        /// A null card, or an IsAdditional value of false or null, counts as a main card. Only an
        /// explicit true gives the secondary label.
        /// </summary>
        public static string GetCardTypeLabel(this CardDto card)
        {
            if (card?.IsAdditional != true)
            {
                return Strings.MainCardLabel;
            }
            return Strings.SecondaryCardLabel;
        }

        /// <summary>
        /// Returns the apps whose product list contains the card's product and whose factory list
        /// is null, empty or contains the card's factory. Fleet cards with HasNectar also get an
        /// app built from the card's own data.
        /// </summary>
        public static IList<RelatedApp> GetRelatedApps(this CardDto card)
        {
            // Reads the file only while the static list is still null. Later calls reuse the same
            // list for every card.
            relatedApps = relatedApps ?? StringExtensions.FileTo<IList<RelatedApp>>("related_apps");

            // ToList gives a new list, so adding the fleet app below never changes the cached
            // relatedApps.
            var result = relatedApps.Where(x => x.Products.Contains(card.Product) && (x.Factories == null || !x.Factories.Any() || x.Factories.Contains(card.Factory))).ToList();
            if (card != null && card.IsFleetVeltalix() && card.HasNectar)
            {
                result.Add(GetFleetApp(card));
            }

            return result;
        }

        /// <summary>
        /// Builds the fleet entry from the card's own fields. NectarIosData is split on "|": the
        /// first part becomes the download URI and an optional second part becomes the app URI. For
        /// "a|b", IosDownloadUrl comes from "a" and IosUri from "b".
        /// </summary>
        private static RelatedApp GetFleetApp(CardDto card)
        {
            var app = new RelatedApp
            {
                Name = "Fleet Veltalix",
                Products = new List<CardProduct>() { CardProduct.FleetVeltalix },
                AndroidPackageName = card.NectarAndroidUrl
            };

            if (!string.IsNullOrWhiteSpace(card.NectarIosData))
            {
                var parts = card.NectarIosData.Split("|");
                app.IosDownloadUrl = new Uri(parts[0]);
                // With no separator, Split returns one part, so IosUri stays unset.
                if (parts.Length > 1)
                {
                    app.IosUri = new Uri(parts[1]);
                }
            }

            return app;
        }

        /// <summary>
        /// The PRODUCT_NAME table wins. Otherwise the name comes from the cached groups. A null
        /// card returns an empty string because the lookup is skipped.
        /// </summary>
        public static string GetFixedProductName(this CardDto card)
        {
            var fixedProductName = string.Empty;

            // When TryGetValue misses it sets the out value to null, but the assignment on the
            // next line always replaces it.
            if (card != null && !PRODUCT_NAME.TryGetValue(card.Product, out fixedProductName))
            {
                fixedProductName = card.GetProductName();
            }

            return fixedProductName;
        }

        /// <summary>
        /// Opens the landing page without recording an analytics event.
        /// </summary>
        public static async Task ShowLandingAsync(this CardDto card)
        {
            await ShowLandingAsync(card, null);
        }

        /// <summary>
        /// Does nothing for a null card or a card without LandingUrl. The analytics event is
        /// recorded only when a ShowLandingOn value is given.
        /// </summary>
        public static async Task ShowLandingAsync(this CardDto card, ShowLandingOn? on)
        {
            if (card == null)
            {
                return;
            }

            if (card.LandingUrl == null)
            {
                return;
            }

            if (on.HasValue)
            {
                ServiceLocator.Get<IAnalyticsService>().ShowLandingInfo(card, on.Value);
            }

            // The URL is the landing URL followed by the optional parameter extension. A null
            // extension adds nothing.
            var url = $"{card.LandingUrl}{card?.LandingParametersExtension ?? string.Empty}";

            await ServiceLocator.Get<IUrlService>().LoadInAppAsync(url, Strings.KnowYourCard);
        }

        /// <summary>
        /// Needs both the IsFintech flag and the TicketEmpresarialMasterCardChip product. The
        /// pattern test on ProductNullable is false when the product is null.
        /// </summary>
        public static bool IsTicketEmpresarialFintech(this CardDto card) => card != null && card.IsFintech && card.ProductNullable is CardProduct.TicketEmpresarialMasterCardChip;

        /// <summary>
        /// Only an explicit true flag counts. Null cards and null or false flags are treated as
        /// plastic cards.
        /// </summary>
        public static bool IsPlasticLessCard(this CardDto card) => card?.PlasticLessFlag == true;

        /// <summary>
        /// Plastic-less and Inactive together. GetMaskForList hides the digits and CanRemove
        /// refuses removal for this state.
        /// </summary>
        public static bool IsInactivePlasticLessCard(this CardDto card) => card.IsPlasticLessCard() && card?.Status == CardStatus.Inactive;

        /// <summary>
        /// Shown only for plastic-less cards that are Active or Locked. All plastic cards return
        /// false.
        /// </summary>
        public static bool CanShowEcomponentOption(this CardDto card)
        {
            var status = card?.Status;

            if (card.IsPlasticLessCard())
            {
                return status == CardStatus.Active
                    || status == CardStatus.Locked;
            }

            return false;
        }

        /// <summary>
        /// Plastic-less cards are drawn at half opacity and all other cards fully opaque.
        /// </summary>
        public static float GetProductColorTransparency(this CardDto card)
        {
            return card.IsPlasticLessCard() ? 0.5f : 1f;
        }

        public static bool CanShowLandingPageOption(this CardDto card) => card?.LandingUrl != null;

        /// <summary>
        /// White numbers for PRIVARIA and CardBus factory cards and for fleet cards, and the
        /// primary colour for everything else, null cards included.
        /// </summary>
        public static string GetCardNumberColorString(this CardDto card)
        {
            if (card?.Factory == CardFactory.PRIVARIA)
                return ColorsService.White;
            if (card?.Factory == CardFactory.CardBus)
                return ColorsService.White;
            if (card.IsFleetVeltalix())
                return ColorsService.White;
            return ColorsService.Primary;
        }

        /// <summary>
        /// A non-null colour string means the mask is needed, so adding a factory to
        /// GetImageProductMaskColorString turns the mask on for it.
        /// </summary>
        public static bool IsNeedApplyMask(this CardDto card)
        {
            // The mask is applied only for the PRIVARIA and CardBus factories. It must stay in
            // line with GetImageProductMaskColorString.
            return card.GetImageProductMaskColorString() != null;
        }

        /// <summary>
        /// Returns white for the two masked factories. The null return for all other cards is the
        /// signal IsNeedApplyMask checks for.
        /// </summary>
        public static string GetImageProductMaskColorString(this CardDto card)
        {
            if (card?.Factory == CardFactory.PRIVARIA)
                return ColorsService.White;
            if (card?.Factory == CardFactory.CardBus)
                return ColorsService.White;

            return null;
        }
    }
}
