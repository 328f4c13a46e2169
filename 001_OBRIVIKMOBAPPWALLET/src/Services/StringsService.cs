/*
 * Serves the app's user-facing text from a table loaded once at construction. Each read-only
 * property calls GetValue with no argument, so the compiler supplies that property's own name as
 * the lookup key. GetValue first picks a language code: the current language reported by the
 * general service, or "en" when the table's first entry has no text under that code. It then reads
 * the text stored for that key and language. Nothing is cached between reads, so a change of
 * current language shows up on the next property access, and a missing key or translation yields
 * an empty string instead of an exception.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using OBRIVIK.MOB.APP.WALLET.Helpers;

namespace OBRIVIK.MOB.APP.WALLET.Services
{
    /// <summary>
    /// All text properties are computed on every read and have no backing fields. The only instance
    /// state is the table assigned in the constructor, and no member here modifies it afterwards.
    /// Concurrent reads therefore only ever read that table.
    /// </summary>
    public class StringsService : IStringsService
    {
        /// <summary>
        /// Fallback language code. It is used when the current language is missing from the codes
        /// of the table's first entry. For the fallback to produce text, each key needs an entry
        /// under exactly this code; a key without one resolves to an empty string once the fallback
        /// is chosen.
        /// </summary>
        const string LANGUAGE_DEFAULT = "en";

        /// <summary>
        /// The outer key is a property name, as supplied by CallerMemberName. The inner key is a
        /// language code and the value is the display text, so "AppName" in English is read as
        /// dictionary["AppName"]["en"]. The field is assigned once in the constructor and only read
        /// afterwards.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, string>> dictionary;

        /// <summary>
        /// An expression-bodied property rather than a stored field, so every access goes through
        /// the service locator again and the class never holds on to the returned service. GetValue
        /// reads CurrentLanguage from it once when the check fails and twice when it succeeds, so
        /// each string lookup costs one or two locator calls.
        /// </summary>
        private static IGeneralService GeneralService => ServiceLocator.Get<IGeneralService>();

        #region Public Properties
        /// <summary>
        /// Every property below follows the same pattern. The getter calls GetValue() without an
        /// argument, and CallerMemberName fills in the getter's property name, here
        /// "AlertDefaultAcceptButtonText". The property name is therefore the lookup key in the
        /// strings table. Renaming a property silently changes which entry it reads, and a property
        /// whose name has no matching entry returns an empty string.
        /// </summary>
        public string AlertDefaultAcceptButtonText => GetValue();

        public string AlertDefaultCancelButtonText => GetValue();

        public string AlertDefaultContinueButtonText => GetValue();

        public string AlertDefaultRetryButtonText => GetValue();

        /// <summary>
        /// AppName gets no special handling. It is an empty string whenever "AppName" is absent
        /// from the table or has no text for the chosen language, like every other property.
        /// </summary>
        public string AppName => GetValue();

        public string AlertErrorDefault => GetValue();

        public string CloseSessionButton => GetValue();

        public string SelectEnvironment => GetValue();

        public string AlternativeEmail => GetValue();

        public string ButtonSave => GetValue();

        public string Filter => GetValue();

        public string LogOutQuestion => GetValue();

        /// <summary>
        /// The subject text comes back exactly as stored in the table. Nothing here encodes or
        /// escapes it for use in a mail message, so any such preparation has to happen where it is
        /// used.
        /// </summary>
        public string FraudPreventionEmailSubject => GetValue();

        public string UpdateLabel => GetValue();

        public string CardStatusActive => GetValue();

        public string CardStatusLocked => GetValue();

        public string CardStatusInactive => GetValue();

        public string CardStatusLockedByFraudPrevention => GetValue();

        public string CardStatusLockedByAdministrator => GetValue();

        public string CardStatusCanceled => GetValue();

        public string TransactionDenied => GetValue();

        public string Today => GetValue();

        public string Yesterday => GetValue();

        public string NoNotifications => GetValue();

        public string NotificationsViewTitle => GetValue();

        public string NotificationsViewHomeButton => GetValue();

        public string NotificationsViewDeleteButton => GetValue();

        public string LockCardAlert => GetValue();

        /// <summary>
        /// The key is the name exactly as written, "UnlokCardAlert". The strings table must carry
        /// an entry under that same spelling for this property to return any text.
        /// </summary>
        public string UnlokCardAlert => GetValue();

        public string GoogleBadInstallationMessage => GetValue();

        public string HuaweiBadInstallationMessage => GetValue();

        public string FacebookUnavailableAlert => GetValue();

        public string SendNewCodeMfaSuccessful => GetValue();

        public string SendNewCodeCountdown => GetValue();

        public string SendNewCode => GetValue();

        public string SendNewCodeCountdownDescription => GetValue();

        public string WhereToBuyNotAvailable => GetValue();

        public string ErrorInvalidEmailForRegister => GetValue();

        public string LauncherViewLoginButtonText => GetValue();

        public string LauncherViewRegisterButtonText => GetValue();

        /// <summary>
        /// The six AutomaticLoginWithBiometrics properties are separate keys, one canceled and one
        /// locked message per biometric kind. This class does no platform or device check, so
        /// choosing the variant that fits the running device falls entirely to whoever reads them.
        /// </summary>
        public string AutomaticLoginWithBiometricsCanceledForTouchId => GetValue();

        public string AutomaticLoginWithBiometricsLockedForTouchId => GetValue();

        public string AutomaticLoginWithBiometricsCanceledForFaceId => GetValue();

        public string AutomaticLoginWithBiometricsLockedForFaceId => GetValue();

        public string AutomaticLoginWithBiometricsCanceledForAndroid => GetValue();

        public string AutomaticLoginWithBiometricsLockedForAndroid => GetValue();

        public string LoginViewTitle => GetValue();

        public string LoginViewFacebookButtonText => GetValue();

        public string LoginViewAppleButtonText => GetValue();

        public string LoginViewOrText => GetValue();

        public string LoginViewUsernamePlaceholder => GetValue();

        public string LoginViewPasswordPlaceholder => GetValue();

        public string LoginViewRecoverPasswordButtonText => GetValue();

        public string LoginViewHelpButtonText => GetValue();

        public string LoginViewLoginButtonText => GetValue();

        public string LoginViewLoginOptions => GetValue();

        public string LoginViewLoginOptionsTitle => GetValue();

        public string LoginViewLoginOptionsQuestion => GetValue();

        public string LoginViewLoginOptionsTitleQuestion => GetValue();

        public string LoginViewInvalidCredentials => GetValue();

        public string ErrorInvalidEmail => GetValue();

        public string ErrorInvalidPassword => GetValue();

        public string ErrorCanceledAccount => GetValue();

        public string ErrorLockedAccount => GetValue();

        public string ErrorSuspendedAccount => GetValue();

        public string ErrorChangePassword => GetValue();

        public string ErrorInactiveAccount => GetValue();

        public string ResendButtonText => GetValue();

        /// <summary>
        /// Properties named with Format, such as this one, LastUpdateFormat and
        /// MoreViewVersionFormat, come back exactly as stored. GetValue performs no substitution,
        /// so filling in any values is left to the caller, and the stored text must match what that
        /// caller expects.
        /// </summary>
        public string AlertSuccessResendFormat => GetValue();

        public string SignUpViewTitle => GetValue();

        public string ErrorViewRetryButtonText => GetValue();

        public string ErrorViewCancelButtonText => GetValue();

        public string ErrorViewNoNetworkError => GetValue();

        public string ErrorViewNoServerError => GetValue();

        /// <summary>
        /// The Android and other biometric prompt texts that follow are independent keys. Editing
        /// one kind's entry in the table leaves the others unchanged, even where the wording is
        /// meant to be the same.
        /// </summary>
        public string AndroidBiometricsAuthenticated => GetValue();

        public string AndroidBiometricsDefault => GetValue();

        public string AndroidBiometricsError => GetValue();

        public string BiometricsLoginDescriptionForAndroid => GetValue();

        public string BiometricsAskForAndroid => GetValue();

        public string BiometricsCanceledForAndroid => GetValue();

        public string BiometricsLockedForAndroid => GetValue();

        public string BiometricsLoginDescriptionForTouchId => GetValue();

        public string BiometricsAskForTouchId => GetValue();

        public string BiometricsCanceledForTouchId => GetValue();

        public string BiometricsLockedForTouchId => GetValue();

        public string BiometricsLoginDescriptionForFaceId => GetValue();

        public string BiometricsAskForFaceId => GetValue();

        public string BiometricsCanceledForFaceId => GetValue();

        public string BiometricsLockedForFaceId => GetValue();

        public string RecoveryPasswordViewTitle => GetValue();

        public string RecoveryPasswordViewRecoveryButtonText => GetValue();

        public string RecoveryPasswordViewEmailPlaceholder => GetValue();

        public string RecoveryPasswordViewDescriptionText => GetValue();

        public string RecoveryPasswordViewSendEmailAlertText => GetValue();

        public string RecoverUserPasswordViewTitle => GetValue();

        public string ConfirmSecureCodeBody => GetValue();

        public string ConfirmSecureCodeSubBody => GetValue();

        public string RecoverUserPasswordViewResendCode => GetValue();

        public string RecoverUserPasswordViewButton => GetValue();

        public string ChangeUserPasswordViewTitle => GetValue();
        public string ChangeUserPasswordViewSubtitle => GetValue();

        /// <summary>
        /// These password rule messages are keyed separately from the matching
        /// RegisterViewPasswordValidation set. Changing the text for one screen in the table does
        /// not affect the other, so both sets need updating when the rules change.
        /// </summary>
        public string ChangeUserPasswordViewPasswordValidationWithoutSymbols => GetValue();

        public string ChangeUserPasswordViewPasswordValidationAnUppercase => GetValue();

        public string ChangeUserPasswordViewPasswordValidationANumber => GetValue();

        public string ChangeUserPasswordViewPasswordValidationALowercase => GetValue();

        public string ChangeUserPasswordViewPasswordValidationLength => GetValue();

        /// <summary>
        /// The key is spelled "ChangeUserPasswordViewPasswordPlacehoder", as are
        /// ChangePasswordViewOldPasswordPlacehoder, RegisterViewEmailPlacehoder and
        /// RegisterViewPasswordPlacehoder. The table entries must use those exact spellings, and
        /// correcting a property name without also changing its table key makes it return an empty
        /// string.
        /// </summary>
        public string ChangeUserPasswordViewPasswordPlacehoder => GetValue();

        public string ChangeUserPasswordViewPasswordConfirmationPlaceholder => GetValue();

        public string ChangePasswordSuccessTitle => GetValue();
        public string ChangePasswordSuccessMessage => GetValue();

        public string ChangePasswordViewIncorrectPassword => GetValue();

        public string ChangePasswordViewErrorPassword => GetValue();

        public string ChangePasswordViewDifferentPassword => GetValue();

        public string ChangePasswordViewOldPasswordPlacehoder => GetValue();

        public string ChangePasswordViewPasswordConfirmationPlaceholder => GetValue();

        public string ChangePasswordViewMatchError => GetValue();

        public string ChangePasswordViewButtonText => GetValue();

        public string SetPasswordSuccessTitle => GetValue();

        public string SetPasswordViewTitle => GetValue();

        public string SetPasswordViewEmailPlaceholder => GetValue();

        public string AlertSuccessRecoveryPassword => GetValue();

        public string AlertSuccessRecoveryPasswordTitle => GetValue();

        public string PasswordRecoveryViewUsernamePlaceholder => GetValue();

        public string RegisterViewTitle => GetValue();

        public string RegisterViewFacebookButton => GetValue();

        public string RegisterViewSubtitleOne => GetValue();

        public string RegisterViewSubtitleTwo => GetValue();

        public string RegisterViewSubtitleThree => GetValue();

        public string RegisterViewFirstNamePlaceholder => GetValue();

        public string RegisterViewLastNamePlaceholder => GetValue();

        public string RegisterViewMotherLastNamePlaceholder => GetValue();

        public string RegisterViewDateOfBirthPlaceholder => GetValue();

        public string RegisterViewPhoneNumberTitleEntry => GetValue();

        public string RegisterViewGenderPlaceholder => GetValue();

        public string RegisterViewContinueButton => GetValue();

        public string RegisterViewEmailPlacehoder => GetValue();

        public string RegisterViewEmailConfirmationPlaceholder => GetValue();

        public string RegisterViewPasswordPlacehoder => GetValue();

        public string RegisterViewPasswordConfirmationPlaceholder => GetValue();

        public string RegisterViewAceptButton => GetValue();

        public string RegisterViewPasswordValidationWithoutSymbols => GetValue();

        public string RegisterViewPasswordValidationAnUppercase => GetValue();

        public string RegisterViewPasswordValidationANumber => GetValue();

        public string RegisterViewPasswordValidationALowercase => GetValue();

        public string RegisterViewPasswordValidationLength => GetValue();

        /// <summary>
        /// RegisterPasswordMatchError and ChangePasswordViewMatchError are distinct keys. The same
        /// kind of message on two screens is stored twice, once under each name.
        /// </summary>
        public string RegisterPasswordMatchError => GetValue();

        public string ErrorEmailsDontMatch => GetValue();

        public string RegisterViewDayPlaceholder => GetValue();

        public string RegisterViewMonthPlaceholder => GetValue();

        public string RegisterViewYearPlaceholder => GetValue();

        /// <summary>
        /// The month names are twelve separate keys rather than one list. A caller that needs them
        /// in calendar order reads MonthNameJanuary through MonthNameDecember one by one, and each
        /// read is its own full lookup including the language check.
        /// </summary>
        public string MonthNameJanuary => GetValue();

        public string MonthNameFebruary => GetValue();

        public string MonthNameMarch => GetValue();

        public string MonthNameApril => GetValue();

        public string MonthNameMay => GetValue();

        public string MonthNameJune => GetValue();

        public string MonthNameJuly => GetValue();

        public string MonthNameAugust => GetValue();

        public string MonthNameSeptember => GetValue();

        public string MonthNameOctober => GetValue();

        public string MonthNameNovember => GetValue();

        public string MonthNameDecember => GetValue();

        /// <summary>
        /// The three gender labels are independent entries. Their order in any picker is decided by
        /// whoever reads them, not by the table.
        /// </summary>
        public string GenderOther => GetValue();

        public string GenderMale => GetValue();

        public string GenderFemale => GetValue();

        public string RegisterViewFirstNameInvalid => GetValue();

        public string RegisterViewLastNameInvalid => GetValue();

        public string RegisterViewMotherLastNameInvalid => GetValue();

        public string RegisterViewDateOfBirthInvalid => GetValue();

        public string RegisterViewMinimumAge => GetValue();

        public string RegisterViewSuccess => GetValue();

        public string WelcomeTitle => GetValue();

        public string WelcomeMessage => GetValue();

        public string WelcomeContinueButton => GetValue();

        public string EmailNotAvailableError => GetValue();

        public string RegisterEmailSectionView => GetValue();

        public string RegisterPasswordSectionView => GetValue();

        public string RegisterPersonalSectionView => GetValue();

        public string NoticeOfPrivacyLabel => GetValue();

        public string NoticeOfPrivacyLink => GetValue();

        public string RegisterPersonalSendEmailAlertText => GetValue();

        public string HomeViewTitle => GetValue();

        public string HomeViewItemMyCards => GetValue();

        public string HomeViewItemWhereToBuy => GetValue();

        public string HomeViewItemDeals => GetValue();

        public string HomeViewItemMore => GetValue();

        public string HomeViewEmptyCardList => GetValue();

        public string TapToRefresh => GetValue();

        public string TapToRetry => GetValue();

        /// <summary>
        /// CardMaskForList and CardMask are two keys. Each returns its own stored text unchanged,
        /// with no card data applied here.
        /// </summary>
        public string CardMaskForList => GetValue();

        public string CardMask => GetValue();

        public string TagText => GetValue();

        /// <summary>
        /// LastUpdateFormat and TransactionListLastUpdateFormat are separate entries. Each screen's
        /// text can differ, and both are returned unformatted.
        /// </summary>
        public string LastUpdateFormat => GetValue();

        public string UserConnectionFormat => GetValue();

        public string CardErrorServer => GetValue();

        public string SwipeToRefresh => GetValue();

        public string CardErrorNoInternet => GetValue();

        public string SmsButton => GetValue();

        public string ErrorGoMapsWithoutCards => GetValue();

        public string ReorderCardsStart => GetValue();

        public string ReorderCardsFinish => GetValue();

        public string HomeViewReorderDoneButtonText => GetValue();

        public string MainCardLabel => GetValue();

        public string SecondaryCardLabel => GetValue();

        public string CardErrorServerInstruction => GetValue();

        public string CardErrorNoInternetInstruction => GetValue();

        public string HomeViewCardsNoNetworkError => GetValue();

        public string HomeViewCardsNoServerError => GetValue();

        public string ErrorGoDealsWithoutCards => GetValue();

        public string ErrorGoDealsWithoutCardsTitle => GetValue();

        public string CardOptionsPopupTitle => GetValue();

        public string CardOptionsPopupOrder => GetValue();

        public string CardOptionsPopupRemove => GetValue();

        public string MoreViewTitle => GetValue();

        public string Copyright => GetValue();

        public string MoreViewVersionFormat => GetValue();

        public string MoreViewItemMyProfile => GetValue();

        public string MoreViewItemTutorial => GetValue();

        public string MoreViewItemRate => GetValue();

        public string MoreViewItemFaq => GetValue();

        public string MoreViewItemPermissions => GetValue();

        public string MoreViewItemContact => GetValue();

        public string MoreViewItemHelpCenter => GetValue();

        public string MoreViewItemLegalReference => GetValue();

        public string MoreViewItemNoticeOfPrivacy => GetValue();

        public string MoreViewItemTermsAndConditions => GetValue();

        public string ProfileUpdateSuccess => GetValue();

        public string ContactSubject => GetValue();

        public string MoreViewMyAccountSection => GetValue();

        public string MoreViewLegalSection => GetValue();

        public string MoreViewHelpSection => GetValue();

        public string AppPermissionsViewTitle => GetValue();

        public string AppPermissionsViewDescription => GetValue();

        public string AppPermissionForwardPayment => GetValue();

        public string AppPermissionSmartTicket => GetValue();

        public string AppPermissionPurchaseTelephoneService => GetValue();

        public string ProfileViewTitle => GetValue();

        public string RateAppTitle => GetValue();

        public string RateAppViewTitle => GetValue();

        public string RateAppSkipButton => GetValue();

        public string RateAppRateButton => GetValue();

        public string RateAppUnratedMessage => GetValue();

        public string RateAppLowRatingMessage => GetValue();

        public string RateAppMediumRatingMessage => GetValue();

        public string RateAppHighRatingMessage => GetValue();

        public string RateAppDescriptionLabel => GetValue();

        public string RateAppThanks => GetValue();

        public string RateAppStoreQuestion => GetValue();

        public string RateAppSkipStore => GetValue();

        public string RateAppGoToStore => GetValue();

        public string AddCardViewTitle => GetValue();

        public string AddCardViewCardNumber => GetValue();

        public string AddCardViewButton => GetValue();

        public string AddCardViewCardAdded => GetValue();

        public string AddCardViewLabelError => GetValue();

        public string AddSerialNumberPlaceHolder => GetValue();

        public string AddSerialNumber => GetValue();

        public string CardDetailTitle => GetValue();

        public string CardLocked => GetValue();

        public string CardUnlocked => GetValue();

        public string CardWithoutMovements => GetValue();

        public string LockedByAdministratorExplanation => GetValue();

        public string LockedByFraudPreventionExplanation => GetValue();

        public string CallButton => GetValue();

        public string EmailButton => GetValue();

        public string TransactionListLastUpdateFormat => GetValue();

        public string CardConfigTitle => GetValue();

        public string CardConfigNotifications => GetValue();

        public string CardConfigRemoveCard => GetValue();

        public string CardConfigCancelCard => GetValue();

        public string CardConfigActivateCvv => GetValue();

        public string CardConfigRemoveCardQuestion => GetValue();

        public string CardConfigRemoveCardDescription => GetValue();

        public string CardConfigRemoveCardCancel => GetValue();

        public string CardConfigRemoveCardContinue => GetValue();

        public string CancelCardAlertTitle => GetValue();

        public string CancelCardAlertExplanation => GetValue();

        public string CancelCardAlertInidications => GetValue();

        public string CancelCardAlertReasonPlaceholder => GetValue();

        /// <summary>
        /// The five card cancellation reasons are numbered keys from CancelCardAlertReasonOne to
        /// CancelCardAlertReasonFive. Offering another reason means adding both a new property,
        /// whose name becomes its key, and a matching table entry with text for each language.
        /// </summary>
        public string CancelCardAlertReasonOne => GetValue();

        public string CancelCardAlertReasonTwo => GetValue();

        public string CancelCardAlertReasonThree => GetValue();

        public string CancelCardAlertReasonFour => GetValue();

        public string CancelCardAlertReasonFive => GetValue();

        public string CancelCardAlertCancelButton => GetValue();

        public string CancelCardAlertAcceptButton => GetValue();

        public string ConfirmCancelationCardBiometricTitle => GetValue();

        public string ConfirmCancelationCardBiometricMessage => GetValue();

        public string ConfirmCancelationCardPasswordTitle => GetValue();

        public string ConfirmCancelationCardPasswordMessage => GetValue();

        public string ConfirmCancelationCardPasswordPlaceholder => GetValue();

        public string ConfirmCancelationCardPasswordAccept => GetValue();

        public string ConfirmCancelationCardPasswordCancel => GetValue();

        public string CanceledCardSuccess => GetValue();

        public string GoToRelatedApp => GetValue();

        public string CardConfigurationViewCardRemoved => GetValue();

        public string CancellationFolioAlertTitle => GetValue();

        public string CancellationFolioAlertMessage => GetValue();

        public string CancellationFolioAlertButton => GetValue();

        public string CancellationFolioLabel => GetValue();

        public string CardConfigAdmin => GetValue();

        public string CardConfigInfo => GetValue();

        public string MapViewTitle => GetValue();

        public string MapViewSearchInThisAreaButton => GetValue();

        public string MapViewGoButton => GetValue();

        public string MapViewProducts => GetValue();

        public string MapViewTechnologies => GetValue();

        public string AlertMapOneOrMoreWithoutMap => GetValue();

        public string AlertMapTicketCarServifacil => GetValue();

        public string AlertMapAcceptedOnBankTerminals => GetValue();

        public string AlertMapAcceptedOnRestaurantsAndCarnet => GetValue();

        public string AlertMapTicketEmpresarial => GetValue();

        public string AlertLocationTitle => GetValue();

        public string AlertLocationMessage => GetValue();

        public string AlertLocationAcceptButton => GetValue();

        public string AlertLocationCancelButton => GetValue();

        public string AlertGpsTitle => GetValue();

        public string AlertGpsMessage => GetValue();

        public string AlertGpsAcceptButton => GetValue();

        public string AlertGpsCancelButton => GetValue();

        public string MapViewTicketCarFilterTitle => GetValue();

        public string MapViewTicketCarFilterOptions => GetValue();

        public string MapViewTicketCarFilterCheapest => GetValue();

        public string MapViewTicketCarFilterClosest => GetValue();

        public string MapViewTicketCarFilterFuelType => GetValue();

        public string MapViewTicketCarFilterLowOctane => GetValue();

        public string MapViewTicketCarFilterHighOctane => GetValue();

        public string MapViewTicketCarFilterDiesel => GetValue();

        public string MapViewTicketCarFilterTechnology => GetValue();

        /// <summary>
        /// The trailing digit is part of the key. The table entries are
        /// "MapViewTicketCarFilterTechnology1", "MapViewTicketCarFilterTechnology2" and
        /// "MapViewTicketCarFilterTechnology3", and a caller picks among them by property rather
        /// than by index.
        /// </summary>
        public string MapViewTicketCarFilterTechnology1 => GetValue();

        public string MapViewTicketCarFilterTechnology2 => GetValue();

        public string MapViewTicketCarFilterTechnology3 => GetValue();

        public string MapViewTicketCarFilterDistance => GetValue();

        public string MapViewEstablishmentList => GetValue();

        public string CategoryAndDistanceFormat => GetValue();

        public string ActivateCvvViewTitle => GetValue();

        public string ActivateCvvViewCardNumberPlaceholder => GetValue();

        public string ActivateCvvViewExpirationDateLabel => GetValue();

        public string ActivateCvvViewExpirationMonthPlaceholder => GetValue();

        public string ActivateCvvViewExpirationYearPlaceholder => GetValue();

        public string ActivateCvvViewCvvPlaceholder => GetValue();

        public string ActivateCvvViewButton => GetValue();

        public string ActivateCvvViewInvalidCardNumber => GetValue();

        public string ActivateCvvViewInvalidExpirationDate => GetValue();

        public string ActivateCvvViewInvalidCvv => GetValue();

        public string ActivateCvvViewInfoFormat => GetValue();

        public string ActivateCvvViewCvvExplanation => GetValue();

        public string ActivateCvvViewCvvContinue => GetValue();

        public string ConfirmCvvViewInstructions => GetValue();

        public string ConfirmCvvViewResendCode => GetValue();

        public string ConfirmCvvViewButton => GetValue();

        public string AlertCvvSendCodeTitle => GetValue();

        public string AlertCvvResendCodeTitle => GetValue();

        public string AlertCvvSendCodeDescription => GetValue();

        public string AlertCvvLockTitle => GetValue();

        public string AlertCvvLockDescriptionFormat => GetValue();

        public string AlertCvvExpiredCodeTitle => GetValue();

        public string AlertCvvExpiredCodeDescription => GetValue();

        public string EnrolledStoresViewDescription => GetValue();

        public string AlertCvvEnrolledTitle => GetValue();

        public string AlertCvvEnrolledDescription => GetValue();

        public string CvvButton => GetValue();

        /// <summary>
        /// The key is "ErolledStoresButton", spelled as the property name. Likewise the next
        /// lookups read "CvvViewDinamycCvvLabel"; the table must match both spellings.
        /// </summary>
        public string ErolledStoresButton => GetValue();

        public string CvvViewDinamycCvvLabel => GetValue();

        public string CvvViewStoresButton => GetValue();

        public string CvvViewDoneButton => GetValue();

        public string CvvViewGenerateCvvButton => GetValue();

        public string CvvViewExpiredCvvError => GetValue();

        public string CvvViewCopiedCvv => GetValue();

        /// <summary>
        /// CvvCaducityFormat is returned unformatted like the other Format properties. Any expiry
        /// value shown with it is inserted outside this class.
        /// </summary>
        public string CvvCaducityFormat => GetValue();

        public string ActivateCvvIncorrectData => GetValue();

        public string NotificationsViewSelectAll => GetValue();

        public string TutorialViewWelcomeMessage => GetValue();

        public string TutorialViewQuestion => GetValue();

        public string TutorialAddCardTitle => GetValue();

        public string TutorialAddCardInstructions => GetValue();

        public string TutorialAddCardStep1 => GetValue();

        public string TutorialAddCardStep2 => GetValue();

        public string TutorialAddCardStep3 => GetValue();

        public string TutorialMyCardsTitle => GetValue();

        public string TutorialMyCardsInstructions => GetValue();

        public string TutorialMyCardsStep1 => GetValue();

        public string TutorialMyCardsStep2 => GetValue();

        public string TutorialMyCardsStep3 => GetValue();

        public string TutorialTransactionsTitle => GetValue();

        public string TutorialTransactionsInstructions => GetValue();

        public string TutorialTransactionsStep1 => GetValue();

        public string TutorialTransactionsStep2 => GetValue();

        public string TutorialWhereToBuyTitle => GetValue();

        public string TutorialWhereToBuyInstructions => GetValue();

        public string TutorialWhereToBuyStep1 => GetValue();

        public string TutorialWhereToBuyStep2 => GetValue();

        public string TutorialProfileTitle => GetValue();

        public string TutorialProfileInstructions => GetValue();

        public string TutorialProfileStep1 => GetValue();

        public string TutorialProfileStep2 => GetValue();

        public string TutorialProfileStep3 => GetValue();

        public string TutorialDealsTitle => GetValue();

        public string TutorialDealsInstructions => GetValue();

        public string TutorialDealsStep1 => GetValue();

        public string TutorialDealsStep2 => GetValue();

        public string TutorialDealsStep3 => GetValue();

        public string TutorialDealsStep4 => GetValue();

        public string TutorialCvvTitle => GetValue();

        public string TutorialCvvInstructions => GetValue();

        public string TutorialCvvStep1 => GetValue();

        public string TutorialCvvStep2 => GetValue();

        public string TutorialCvvStep3 => GetValue();

        public string TutorialCvvStep4 => GetValue();

        public string TutorialCancelCardTitle => GetValue();

        public string TutorialCancelCardInstructions => GetValue();

        public string TutorialCancelCardStep1 => GetValue();

        public string TutorialCancelCardStep2 => GetValue();

        public string TutorialCancelCardStep3 => GetValue();

        public string TutorialCancelCardStep4 => GetValue();

        public string TutorialCancelCardStep5 => GetValue();

        public string CardStatusCanceledByAdministrator => GetValue();

        public string CanceledByAdministratorExplanation => GetValue();

        public string FleetLockedByAdministratorExplanation => GetValue();

        public string MapViewFleetFilterMethod1 => GetValue();

        public string MapViewFleetFilterMethod2 => GetValue();

        /// <summary>
        /// The three fleet filter methods, like the numbered technology filters, are distinct keys
        /// with the digit included in the name.
        /// </summary>
        public string MapViewFleetFilterMethod3 => GetValue();

        public string ErrorViewInvalidData => GetValue();

        public string ActivateBanorteCardTitle => GetValue();

        public string ActivateBanorteCardSubtitle => GetValue();

        public string ActivateBanorteCardEmployeeNumber => GetValue();

        public string ActivateBanorteCardEnployeeNumberValidation => GetValue();

        public string ActivateBanorteCardBirthDate => GetValue();

        public string ActivateBanorteCardActivateButton => GetValue();

        public string ActivateBanorteCardEmployeeNumberImgInfo => GetValue();

        public string ActivateCvvViewInvalidBirthDate => GetValue();

        public string KnowYourCard => GetValue();

        public string NoticeOfFintech => GetValue();

        public string OpenExternalSiteLink => GetValue();

        public string OpenExternalSiteContinueButton => GetValue();

        public string OpenExternalSiteBackButton => GetValue();

        public string BlockingByExcessCode => GetValue();

        public string TryTo24Hours => GetValue();

        public string BlockingDueExcessiveAttempt => GetValue();

        public string TryToAtTime => GetValue();

        public string NewPasswordAlertTitle => GetValue();

        public string NewPasswordAlertDescription => GetValue();

        public string ErrorCodeChangePassword => GetValue();

        public string NewPasswordAlertTitleButton => GetValue();

        /// <summary>
        /// The key here is "IncorrectPasswordLoginAttemps" exactly as written. The text is looked
        /// up under that name, so the table entry has to carry the same spelling.
        /// </summary>
        public string IncorrectPasswordLoginAttemps => GetValue();

        public string MyAccount => GetValue();

        public string MyAccountMyData => GetValue();

        public string MyAccountChangePassword => GetValue();

        public string MyAccountSetPassword => GetValue();

        public string MyAccountCurrentPassword => GetValue();

        public string MyAccountNewPassword => GetValue();

        public string MyAccountConfirmNewPassword => GetValue();

        public string MyAccountErrorInvalidPassword => GetValue();

        public string MyAccountErrorEqualPassword => GetValue();

        public string MyAccountSetPasswordTitle => GetValue();

        public string MyAccountSetPasswordEmailAccount => GetValue();

        public string MyAccountChangeEmailMenuItem => GetValue();

        public string MyAccountCancelAccountMenuItem => GetValue();

        public string CancelAccountAlertTitle => GetValue();

        public string CancelAccountAlertSubtitle => GetValue();

        public string CancelAccountAlertOkButton => GetValue();

        public string CancelAccountAlertCancelButton => GetValue();

        /// <summary>
        /// CancelAccountReasons is one key returning one string. It differs from the five numbered
        /// card cancellation reasons, each of which is a separate property.
        /// </summary>
        public string CancelAccountReasons => GetValue();

        public string CancelAccountConfirmTitle => GetValue();

        public string CancelAccountReasonsTitle => GetValue();

        public string CancelAccountEmailTitle => GetValue();

        public string ConfirmAccountEmailText => GetValue();

        public string ConfirmAccountEmailSubText => GetValue();

        public string ConfirmAccountEmailError => GetValue();

        public string CancelAccountDialogTitle => GetValue();

        public string CancelAccountDialogText => GetValue();

        public string MyAccountChangeMainEmailMenuItem => GetValue();

        public string ChangeMainEmailText => GetValue();

        public string ChangeMainEmailFieldError => GetValue();

        public string ChangeMainEmailSubText => GetValue();

        public string ChangeMainEmailSuccessTitle => GetValue();

        public string ChangeMainEmailSuccessSubtitle => GetValue();

        public string ChangeMainEmailSuccessButton => GetValue();

        public string IncorrectLoginBlockTitle => GetValue();

        public string IncorrectLoginBlockMessage => GetValue();

        public string AnotherSessionTitleAlert => GetValue();

        public string AnotherSessionMessageAlert => GetValue();

        public string AnotherSessionOkButtonAlert => GetValue();

        public string LegalesTitle => GetValue();

        /// <summary>
        /// NextButton and LoginButton are general keys separate from screen-specific ones such as
        /// LoginViewLoginButtonText. Identical wording used on two screens must be stored under
        /// both names.
        /// </summary>
        public string NextButton => GetValue();

        public string LoginButton => GetValue();

        public string NoEmailApp => GetValue();

        public string SelectNavigateApp => GetValue();

        public string Navigate => GetValue();

        public string DescriptionErrorEstablismentMap => GetValue();

        public string EcomponentButton => GetValue();

        public string EcomponentInactiveCardAlert => GetValue();

        public string EcomponentInactiveCardAlertButton => GetValue();

        public string PlasticLessCardInactive => GetValue();

        public string PlasticLessCardActivateButton => GetValue();

        public string PlasticLessCardBanner => GetValue();

        public string PlasticLessActivationTitle => GetValue();

        public string PlasticLessActivationInstructions => GetValue();

        public string PlasticLessActivationNumber => GetValue();

        public string PlasticLessActivationAccept => GetValue();

        public string PlasticLessActivationButton => GetValue();

        public string PlasticLessActivationLockedTitle => GetValue();

        public string PlasticLessActivationLockedMessage => GetValue();

        public string PlasticLessActivationPasswordAlert => GetValue();

        public string PlasticLessActivationPasswordAlertButton => GetValue();

        public string PlasticlessActivationSuccessful => GetValue();

        public string VerifyAccountTitle => GetValue();

        public string VerifyAccountDescription => GetValue();

        public string VerifyAccountAlertTitle => GetValue();

        public string VerifyAccountAlertDescription => GetValue();

        public string RegisterPhoneViewTitle => GetValue();

        public string RegisterPhoneViewPlaceholderEntry => GetValue();

        public string RegisterPhoneViewDescription => GetValue();

        public string RegisterPhoneViewNextButton => GetValue();

        public string RegisterPhoneViewCloseButton => GetValue();

        public string ChangePhoneViewTitle => GetValue();

        public string ChangePhoneViewSubTitleLabel => GetValue();

        public string ChangePhoneViewPlaceholderEntry => GetValue();

        public string ChangePhoneViewNextButton => GetValue();

        public string CountrySideListViewTitle => GetValue();

        public string CountrySideListViewSearchEntry => GetValue();

        public string ErrorUpdateAppGoToStoreButton => GetValue();

        public string ErrorOkButton => GetValue();

        /// <summary>
        /// These four alert texts are plain independent keys and are returned as stored, with no
        /// formatting.
        /// </summary>
        public string TitleToAlertExpense => GetValue();

        public string DescriptionToAlertExpense => GetValue();

        public string ButtonOkToAlertExpense => GetValue();

        public string ButtonGotoAppAlertExpense => GetValue();

        /// <summary>
        /// The last text property. Like the rest, it re-runs the full lookup on every read,
        /// including the locator call for the current language. Its value reflects the language at
        /// the moment of reading, not at construction.
        /// </summary>
        public string DescriptionHuaweiAlertExpense => GetValue();

        #endregion

        /// <summary>
        /// Loads the table once per instance by calling the FileTo extension on the name "strings"
        /// and converting the result to the nested dictionary shape. Creating a second instance
        /// loads it again. GetValue relies on the table having at least one entry because it calls
        /// First on it.
        /// </summary>
        public StringsService()
        {
            dictionary = "strings".FileTo<Dictionary<string, Dictionary<string, string>>>();
        }

        /// <summary>
        /// Returns the text for propertyName in the chosen language. With no argument,
        /// CallerMemberName supplies the calling member's name. Because the method is public, a
        /// caller can also pass a key explicitly and read entries that have no property here.
        /// Passing null explicitly makes the TryGetValue call throw ArgumentNullException, since
        /// Dictionary rejects null keys.
        /// </summary>
        public string GetValue([CallerMemberName] string propertyName = null)
        {
            // The default result when the key is absent or has no text for the chosen language. In
            // both cases the caller gets an empty string rather than an exception.
            string value = string.Empty;

            // Picks the language by checking only the first entry the table's enumeration yields.
            // If that entry has text under the current language, that language is used; otherwise
            // "en" is. For example, "es" is kept when the first entry holds "en" and "es", while
            // "fr" falls back to "en". The check is not per key, so a key lacking "es" returns
            // empty, not its "en" text. First throws InvalidOperationException on an empty table,
            // and a null current language makes ContainsKey throw ArgumentNullException.
            var language = dictionary.First().Value.ContainsKey(GeneralService.CurrentLanguage) ? GeneralService.CurrentLanguage : LANGUAGE_DEFAULT;

            // Both lookups must succeed, and the && short-circuits so the language lookup runs
            // only when the key exists. For example, "AppName" with "en" reads
            // dictionary["AppName"]["en"]. A renamed property's new name fails the first
            // TryGetValue and leaves the value empty.
            if (dictionary.TryGetValue(propertyName, out var languageResults) && languageResults.TryGetValue(language, out var languageResult))
            {
                value = languageResult;
            }

            // Returns the stored text unchanged, or the empty default. No trimming, formatting or
            // retry in another language happens here.
            return value;
        }
    }
}
