/*
 * Declares the app's user-facing text as read-only string properties, grouped by shared name
 * prefixes for each screen or feature, plus a GetValue lookup keyed by property name. Consumers
 * read the property for each label, placeholder, alert or error they show. Because every property
 * has only a getter, nothing reached through this interface can change the text. When a caller
 * leaves out GetValue's argument, the compiler fills in the calling member's name, so a property
 * getter can fetch its own entry by identifier.
 */
using System.Runtime.CompilerServices;

namespace OBRIVIK.MOB.APP.WALLET.Services
{
    /// <summary>
    /// Any implementing class must supply a getter for every property and a body for GetValue, so
    /// adding a member here stops each implementer from compiling until it adds that member too.
    /// </summary>
    public interface IStringsService
    {
        /// <summary>
        /// General alert button labels that belong to no single screen; screen-specific buttons
        /// such as CancelCardAlertAcceptButton or AlertGpsAcceptButton are separate members with
        /// their own text.
        /// </summary>
        string AlertDefaultAcceptButtonText { get; }
        string AlertDefaultCancelButtonText { get; }
        string AlertDefaultContinueButtonText { get; }
        string AlertDefaultRetryButtonText { get; }
        string AppName { get; }
        string AlertErrorDefault { get; }
        string CloseSessionButton { get; }

        /// <summary>
        /// Text for choosing an environment, a separate entry from the login and launcher groups
        /// that follow.
        /// </summary>
        string SelectEnvironment { get; }

        string AlternativeEmail { get; }
        string ButtonSave { get; }
        string Filter { get; }
        string LogOutQuestion { get; }
        string FraudPreventionEmailSubject { get; }

        string UpdateLabel { get; }

        /// <summary>
        /// One status text for each card state named here: active, locked, inactive, locked by
        /// fraud prevention, locked by administrator and canceled.
        /// CardStatusCanceledByAdministrator is declared much further down, so code that maps card
        /// states to text has to draw on both places.
        /// </summary>
        string CardStatusActive { get; }
        string CardStatusLocked { get; }
        string CardStatusInactive { get; }
        string CardStatusLockedByFraudPrevention { get; }
        string CardStatusLockedByAdministrator { get; }
        string CardStatusCanceled { get; }


        string TransactionDenied { get; }

        /// <summary>
        /// Relative day labels; code that groups entries by date chooses between these and a
        /// formatted date on its own, since the interface holds only the words.
        /// </summary>
        string Today { get; }
        string Yesterday { get; }
        string NoNotifications { get; }
        string NotificationsViewTitle { get; }
        string NotificationsViewHomeButton { get; }
        string NotificationsViewDeleteButton { get; }
        string LockCardAlert { get; }
        string UnlokCardAlert { get; }
        string KnowYourCard { get; }

        /// <summary>
        /// Two platform-specific messages about a faulty installation, one per provider named in
        /// the property; the caller decides which one applies to the running device.
        /// </summary>
        string GoogleBadInstallationMessage { get; }
        string HuaweiBadInstallationMessage { get; }

        string FacebookUnavailableAlert { get; }
        /// <summary>
        /// Texts for requesting a new code: success, countdown, the request itself and a countdown
        /// description. How a countdown value is combined with the text is not set here.
        /// </summary>
        string SendNewCodeMfaSuccessful { get; }
        string SendNewCodeCountdown { get; }
        string SendNewCode { get; }
        string SendNewCodeCountdownDescription { get; }
        string WhereToBuyNotAvailable { get; }
        string ErrorInvalidEmailForRegister { get; }

        /// <summary>
        /// Launcher screen buttons for the two entry paths, login and register.
        /// </summary>
        string LauncherViewLoginButtonText { get; }

        string LauncherViewRegisterButtonText { get; }

        /// <summary>
        /// Six messages that cover every pairing of {canceled, locked} with {TouchId, FaceId,
        /// Android} for automatic biometric login. They are separate from the Biometrics* group
        /// further down, which uses the same pattern for the interactive prompt, so editing one set
        /// leaves the other unchanged.
        /// </summary>
        string AutomaticLoginWithBiometricsCanceledForTouchId { get; }
        string AutomaticLoginWithBiometricsLockedForTouchId { get; }
        string AutomaticLoginWithBiometricsCanceledForFaceId { get; }
        string AutomaticLoginWithBiometricsLockedForFaceId { get; }
        string AutomaticLoginWithBiometricsCanceledForAndroid { get; }
        string AutomaticLoginWithBiometricsLockedForAndroid { get; }

        /// <summary>
        /// Login screen labels: title, social sign-in buttons, separator, credential placeholders,
        /// recovery and help links, and the login-options texts.
        /// </summary>
        string LoginViewTitle { get; }

        string LoginViewFacebookButtonText { get; }

        string LoginViewAppleButtonText { get; }

        string LoginViewOrText { get; }

        string LoginViewUsernamePlaceholder { get; }

        string LoginViewPasswordPlaceholder { get; }

        string LoginViewRecoverPasswordButtonText { get; }

        string LoginViewHelpButtonText { get; }

        string LoginViewLoginButtonText { get; }
        string LoginViewLoginOptions { get; }

        string LoginViewLoginOptionsTitle { get; }

        string LoginViewLoginOptionsQuestion { get; }

        string LoginViewLoginOptionsTitleQuestion { get; }

        /// <summary>
        /// Login and account errors; the Error*Account members each name one account state
        /// (canceled, locked, suspended, inactive), and the caller picks the one matching the state
        /// it received.
        /// </summary>
        string LoginViewInvalidCredentials { get; }

        string ErrorInvalidEmail { get; }
        string ErrorInvalidPassword { get; }

        string ErrorCanceledAccount { get; }

        string ErrorLockedAccount { get; }
        
        string ErrorSuspendedAccount { get; }

        string ErrorChangePassword { get; }
        string ErrorInactiveAccount { get; }

        /// <summary>
        /// Resend button plus a success message named as a format; the interface does not fix which
        /// values, or how many, the message expects.
        /// </summary>
        string ResendButtonText { get; }

        string AlertSuccessResendFormat { get; }
        
        string SignUpViewTitle { get; }

        /// <summary>
        /// Labels for the generic error view: retry and cancel buttons and three error kinds (no
        /// network, no server, invalid data).
        /// </summary>
        string ErrorViewRetryButtonText { get; }

        string ErrorViewCancelButtonText { get; }

        string ErrorViewNoNetworkError { get; }

        string ErrorViewNoServerError { get; }

        string ErrorViewInvalidData { get; }

        /// <summary>
        /// Android biometric prompt texts for the authenticated, default and error outcomes.
        /// </summary>
        string AndroidBiometricsAuthenticated { get; }
        string AndroidBiometricsDefault { get; }

        string AndroidBiometricsError { get; }

        /// <summary>
        /// Biometric prompt texts in four kinds (login description, ask, canceled, locked) for each
        /// of three methods (Android, TouchId, FaceId), twelve members in all. Callers must pick
        /// the member for the device's biometric type, because there is no shared fallback.
        /// </summary>
        string BiometricsLoginDescriptionForAndroid { get; }

        string BiometricsAskForAndroid { get; }

        string BiometricsCanceledForAndroid { get; }

        string BiometricsLockedForAndroid { get; }

        string BiometricsLoginDescriptionForTouchId { get; }

        string BiometricsAskForTouchId { get; }

        string BiometricsCanceledForTouchId { get; }

        string BiometricsLockedForTouchId { get; }

        string BiometricsLoginDescriptionForFaceId { get; }

        string BiometricsAskForFaceId { get; }

        string BiometricsCanceledForFaceId { get; }

        string BiometricsLockedForFaceId { get; }

        /// <summary>
        /// Recovery-by-email screen: title, button, email placeholder, description and the alert
        /// shown once the email is sent.
        /// </summary>
        string RecoveryPasswordViewTitle { get; }
        string RecoveryPasswordViewRecoveryButtonText { get; }
        string RecoveryPasswordViewEmailPlaceholder { get; }
        string RecoveryPasswordViewDescriptionText { get; }
        string RecoveryPasswordViewSendEmailAlertText { get; }

        /// <summary>
        /// Secure-code confirmation step of password recovery, including a separate resend-code
        /// label.
        /// </summary>
        string RecoverUserPasswordViewTitle { get; }
        string ConfirmSecureCodeBody { get; }
        string ConfirmSecureCodeSubBody { get; }
        string RecoverUserPasswordViewResendCode { get; }
        string RecoverUserPasswordViewButton { get; }

        /// <summary>
        /// Change-password screen labels; the five validation texts (no symbols, uppercase, number,
        /// lowercase, length) match the RegisterView validation set below but are separate members,
        /// so a rule's wording has to be edited in both places.
        /// </summary>
        string ChangeUserPasswordViewTitle { get; }
        string ChangeUserPasswordViewSubtitle { get; }
        string ChangeUserPasswordViewPasswordValidationWithoutSymbols { get; }
        string ChangeUserPasswordViewPasswordValidationAnUppercase { get; }
        string ChangeUserPasswordViewPasswordValidationANumber { get; }
        string ChangeUserPasswordViewPasswordValidationALowercase { get; }
        string ChangeUserPasswordViewPasswordValidationLength { get; }
        string ChangeUserPasswordViewPasswordPlacehoder { get; }
        string ChangeUserPasswordViewPasswordConfirmationPlaceholder { get; }

        /// <summary>
        /// Success and field texts that follow recovery or a password change.
        /// </summary>
        string AlertSuccessRecoveryPassword { get; }
        string AlertSuccessRecoveryPasswordTitle { get; }
        string PasswordRecoveryViewUsernamePlaceholder { get; }
        string ChangePasswordSuccessTitle { get; }
        string ChangePasswordSuccessMessage { get; }
        /// <summary>
        /// Errors and labels for the change-password view: incorrect old password, invalid
        /// password, new password equal to the old one, and mismatched confirmation.
        /// </summary>
        string ChangePasswordViewIncorrectPassword { get;}
        string ChangePasswordViewErrorPassword { get;}

        string ChangePasswordViewDifferentPassword { get;}

        string ChangePasswordViewOldPasswordPlacehoder { get;}

        string ChangePasswordViewPasswordConfirmationPlaceholder { get;}

        string ChangePasswordViewMatchError { get;}

        string ChangePasswordViewButtonText { get;}

        /// <summary>
        /// Texts for the set-password flow, which has its own success title and email placeholder.
        /// </summary>
        string SetPasswordSuccessTitle { get; }
        string SetPasswordViewTitle { get; }
        string SetPasswordViewEmailPlaceholder { get; }

        /// <summary>
        /// Registration screen title, social sign-up button and three numbered subtitles, each held
        /// as its own member.
        /// </summary>
        string RegisterViewTitle { get; }

        string RegisterViewFacebookButton { get; }

        string RegisterViewSubtitleOne { get; }

        string RegisterViewSubtitleTwo { get; }
        string RegisterViewSubtitleThree { get; }
        /// <summary>
        /// Personal-data field placeholders; the mother's last name is its own field, apart from
        /// the last name.
        /// </summary>
        string RegisterViewFirstNamePlaceholder { get; }

        string RegisterViewLastNamePlaceholder { get; }

        string RegisterViewMotherLastNamePlaceholder { get; }

        /// <summary>
        /// Date-of-birth, phone and gender entry labels, plus the continue button that moves to the
        /// next registration part.
        /// </summary>
        string RegisterViewDateOfBirthPlaceholder { get; }
        string RegisterViewPhoneNumberTitleEntry { get; }
        string RegisterViewGenderPlaceholder { get; }

        string RegisterViewContinueButton { get; }
        /// <summary>
        /// Email and password entry placeholders, each paired with a confirmation entry for the
        /// registration form.
        /// </summary>
        string RegisterViewEmailPlacehoder { get; }

        string RegisterViewEmailConfirmationPlaceholder { get; }

        string RegisterViewPasswordPlacehoder { get; }

        string RegisterViewPasswordConfirmationPlaceholder { get; }

        string RegisterViewAceptButton { get; }

        /// <summary>
        /// Registration password rule texts, one for each rule, together with the password-mismatch
        /// and email-mismatch errors used for the confirmation entries.
        /// </summary>
        string RegisterViewPasswordValidationWithoutSymbols { get; }
        string RegisterViewPasswordValidationAnUppercase { get; }
        string RegisterViewPasswordValidationANumber { get; }
        string RegisterViewPasswordValidationALowercase { get; }
        string RegisterViewPasswordValidationLength { get; }
        string RegisterPasswordMatchError { get; }
        string ErrorEmailsDontMatch { get; }

        /// <summary>
        /// Separate placeholders for the day, month and year parts of a date entry.
        /// </summary>
        string RegisterViewDayPlaceholder { get; }
        
        string RegisterViewMonthPlaceholder { get; }
        
        string RegisterViewYearPlaceholder { get; }
        
        /// <summary>
        /// Twelve month names, each a separate property from January to December. There is no
        /// indexed access, so code that turns a month number into a name must map each number
        /// itself; for example, 3 maps to MonthNameMarch.
        /// </summary>
        string MonthNameJanuary { get; }
        
        string MonthNameFebruary { get; }
        
        string MonthNameMarch { get; }
        
        string MonthNameApril { get; }
        
        string MonthNameMay { get; }
        
        string MonthNameJune { get; }
        
        string MonthNameJuly { get; }
        
        string MonthNameAugust { get; }
        
        string MonthNameSeptember { get; }
        
        string MonthNameOctober { get; }
        
        string MonthNameNovember { get; }
        
        string MonthNameDecember { get; }

        /// <summary>
        /// Gender option labels; their display order is decided by the caller, not by this
        /// interface.
        /// </summary>
        string GenderOther { get; }
        string GenderMale { get; }
        string GenderFemale { get; }

        /// <summary>
        /// Registration validation errors, one for each personal-data field, plus a minimum-age
        /// message and the final success message.
        /// </summary>
        string RegisterViewFirstNameInvalid { get; }

        string RegisterViewLastNameInvalid { get; }

        string RegisterViewMotherLastNameInvalid { get; }

        string RegisterViewDateOfBirthInvalid { get; }

        string RegisterViewMinimumAge { get; }
        string RegisterViewSuccess { get; }

        /// <summary>
        /// Welcome screen title, message and continue button.
        /// </summary>
        string WelcomeTitle { get; }
        string WelcomeMessage { get; }
        string WelcomeContinueButton { get; }

        /// <summary>
        /// Registration section headings, the email-unavailable error, and the privacy-notice label
        /// and link texts.
        /// </summary>
        string EmailNotAvailableError { get; }
        string RegisterEmailSectionView { get; }
        string RegisterPasswordSectionView { get; }
        string RegisterPersonalSectionView { get; }
        string NoticeOfPrivacyLabel { get; }
        string NoticeOfPrivacyLink { get; }
        string RegisterPersonalSendEmailAlertText { get; }

        /// <summary>
        /// Home screen texts: title, tab item labels and the empty-card-list message.
        /// </summary>
        string HomeViewTitle { get; }
        string HomeViewItemMyCards { get; }
        string HomeViewItemWhereToBuy { get; }
        string HomeViewItemDeals { get; }
        string HomeViewItemMore { get; }
        string HomeViewEmptyCardList { get; }
        /// <summary>
        /// Refresh and retry prompts used when the home card list fails or needs updating.
        /// </summary>
        string TapToRefresh { get; }
        string TapToRetry { get; }
        /// <summary>
        /// Two card mask texts, one for lists and one for other card displays; they are distinct
        /// members and may differ.
        /// </summary>
        string CardMaskForList { get; }
        string CardMask { get; }
        string TagText { get; }
        /// <summary>
        /// Named as formats for the last update and the user connection; the expected arguments are
        /// not declared here.
        /// </summary>
        string LastUpdateFormat { get; }
        string UserConnectionFormat { get; }
        /// <summary>
        /// Card-loading error texts for the server and no-internet cases, each paired further down
        /// with an instruction member (CardErrorServerInstruction, CardErrorNoInternetInstruction).
        /// </summary>
        string CardErrorServer { get; }
        string SwipeToRefresh { get; }
        string CardErrorNoInternet { get; }
        string SmsButton { get; }
        /// <summary>
        /// Errors shown when the map or deals is opened without any card; deals has both a message
        /// and a title.
        /// </summary>
        string ErrorGoMapsWithoutCards { get; }
        /// <summary>
        /// Texts for starting and finishing card reordering, and the reorder done button.
        /// </summary>
        string ReorderCardsStart { get; }
        string ReorderCardsFinish { get; }
        string HomeViewReorderDoneButtonText { get; }
        /// <summary>
        /// Labels for entering a serial number and for marking a card as main or secondary.
        /// </summary>
        string AddSerialNumberPlaceHolder { get; }
        string AddSerialNumber { get; }
        string MainCardLabel { get; }
        string SecondaryCardLabel { get; }
        string CardErrorServerInstruction { get; }
        string CardErrorNoInternetInstruction { get; }
        string HomeViewCardsNoNetworkError { get; }
        string HomeViewCardsNoServerError { get; }
        string ErrorGoDealsWithoutCards { get; }
        string ErrorGoDealsWithoutCardsTitle { get; }
        /// <summary>
        /// Card options popup: title and two actions, order and remove.
        /// </summary>
        string CardOptionsPopupTitle { get; }
        string CardOptionsPopupOrder { get; }
        string CardOptionsPopupRemove { get; }

        string MoreViewTitle { get; }
        string Copyright { get; }
        /// <summary>
        /// Version text named as a format; the values placed into it are supplied by the caller.
        /// </summary>
        string MoreViewVersionFormat { get; }
        string MoreViewItemMyProfile { get; }
        string MoreViewItemTutorial { get; }
        string MoreViewItemRate { get; }
        string MoreViewItemFaq { get; }
        string MoreViewItemPermissions { get; }
        string MoreViewItemContact { get; }
        string MoreViewItemHelpCenter { get; }
        string MoreViewItemLegalReference { get; }
        string MoreViewItemNoticeOfPrivacy { get; }
        string MoreViewItemTermsAndConditions { get; }
        string ProfileUpdateSuccess { get; }
        string ContactSubject { get; }
        string MoreViewMyAccountSection { get; }
        string MoreViewLegalSection { get; }
        string MoreViewHelpSection { get; }
        /// <summary>
        /// App permissions screen title, description and one label per permission named.
        /// </summary>
        string AppPermissionsViewTitle { get; }
        string AppPermissionsViewDescription { get; }
        string AppPermissionForwardPayment { get; }
        string AppPermissionSmartTicket { get; }
        string AppPermissionPurchaseTelephoneService { get; }
        string ProfileViewTitle { get; }

        /// <summary>
        /// Rate-app flow: unrated, low, medium and high rating messages, a thanks message, then a
        /// store question with skip and go options. Which rating maps to which message is decided
        /// by the caller.
        /// </summary>
        string RateAppTitle { get; }
        string RateAppViewTitle { get; }
        string RateAppSkipButton { get; }
        string RateAppRateButton { get; }
        string RateAppUnratedMessage { get; }
        string RateAppLowRatingMessage { get; }
        string RateAppMediumRatingMessage { get; }
        string RateAppHighRatingMessage { get; }
        string RateAppDescriptionLabel { get; }
        string RateAppThanks { get; }
        string RateAppStoreQuestion { get; }
        string RateAppSkipStore { get; }
        string RateAppGoToStore { get; }

        /// <summary>
        /// Add-card screen: title, card number entry, button, success message and error label.
        /// </summary>
        string AddCardViewTitle { get; }
        string AddCardViewCardNumber { get; }
        string AddCardViewButton { get; }
        string AddCardViewCardAdded { get; }
        string AddCardViewLabelError { get; }



        /// <summary>
        /// Texts for a card-activation form that asks for an employee number and a birth date,
        /// including validation text for the number and an image-info text.
        /// </summary>
        string ActivateBanorteCardTitle { get; }
        string ActivateBanorteCardSubtitle { get; }
        string ActivateBanorteCardEmployeeNumber { get; }
        string ActivateBanorteCardEnployeeNumberValidation { get; }
        string ActivateBanorteCardBirthDate { get; }
        string ActivateBanorteCardActivateButton { get; }
        string ActivateBanorteCardEmployeeNumberImgInfo { get; }

        /// <summary>
        /// Card detail texts: lock and unlock confirmations, empty movement list, explanations for
        /// locks by administrator or fraud prevention, and contact buttons.
        /// </summary>
        string CardDetailTitle { get; }
        string CardLocked { get; }
        string CardUnlocked { get; }
        string CardWithoutMovements { get; }
        string LockedByAdministratorExplanation { get; }
        string LockedByFraudPreventionExplanation { get; }
        string CallButton { get; }
        string EmailButton { get; }
        /// <summary>
        /// Last-update text for the transaction list, separate from the home screen's
        /// LastUpdateFormat.
        /// </summary>
        string TransactionListLastUpdateFormat { get; }

        /// <summary>
        /// Card configuration menu items and the remove-card confirmation, which has its own cancel
        /// and continue labels.
        /// </summary>
        string CardConfigTitle { get; }
        string CardConfigNotifications { get; }
        string CardConfigRemoveCard { get; }
        string CardConfigCancelCard { get; }
        string CardConfigActivateCvv { get; }
        string CardConfigRemoveCardQuestion { get; }
        string CardConfigRemoveCardDescription { get; }
        string CardConfigRemoveCardCancel { get; }
        string CardConfigRemoveCardContinue { get; }

        /// <summary>
        /// Cancel-card alert with five reasons held as numbered members, One to Five. A picker has
        /// to list them explicitly because there is no collection of reasons.
        /// </summary>
        string CancelCardAlertTitle { get; }
        string CancelCardAlertExplanation { get; }
        string CancelCardAlertInidications { get; }
        string CancelCardAlertReasonPlaceholder { get; }
        string CancelCardAlertReasonOne { get; }
        string CancelCardAlertReasonTwo { get; }
        string CancelCardAlertReasonThree { get; }
        string CancelCardAlertReasonFour { get; }
        string CancelCardAlertReasonFive { get; }
        string CancelCardAlertCancelButton { get; }
        string CancelCardAlertAcceptButton { get; }

        /// <summary>
        /// Two confirmation paths for cancelling a card, one biometric and one by password; only
        /// the password path has a placeholder and accept and cancel buttons.
        /// </summary>
        string ConfirmCancelationCardBiometricTitle { get; }
        string ConfirmCancelationCardBiometricMessage { get; }
        string ConfirmCancelationCardPasswordTitle { get; }
        string ConfirmCancelationCardPasswordMessage { get; }
        string ConfirmCancelationCardPasswordPlaceholder { get; }
        string ConfirmCancelationCardPasswordAccept { get; }
        string ConfirmCancelationCardPasswordCancel { get; }

        /// <summary>
        /// Texts shown after cancellation: success, a link to a related app and the card-removed
        /// message.
        /// </summary>
        string CanceledCardSuccess { get; }

        string GoToRelatedApp { get; }

        string CardConfigurationViewCardRemoved { get; }

        /// <summary>
        /// Texts for the cancellation folio alert and its label, along with the card config admin
        /// and info entries.
        /// </summary>
        string CancellationFolioAlertTitle { get; }
        string CancellationFolioAlertMessage { get; }
        string CancellationFolioAlertButton { get; }
        string CancellationFolioLabel { get; }
        string CardConfigAdmin { get; }
        string CardConfigInfo { get; }

        /// <summary>
        /// Map screen texts: title, search-in-area and go buttons, and the products and
        /// technologies labels.
        /// </summary>
        string MapViewTitle { get; }
        string MapViewSearchInThisAreaButton { get; }
        string MapViewGoButton { get; }
        string MapViewProducts { get; }
        string MapViewTechnologies { get; }
        /// <summary>
        /// Map alerts about where cards can or cannot be used, one member for each case named in
        /// the property.
        /// </summary>
        string AlertMapOneOrMoreWithoutMap { get; }
        string AlertMapTicketCarServifacil { get; }
        string AlertMapAcceptedOnBankTerminals { get; }
        string AlertMapAcceptedOnRestaurantsAndCarnet { get; }
        string AlertMapTicketEmpresarial { get; }

        /// <summary>
        /// Two separate four-text alerts, one for location permission and one for GPS, each with
        /// its own accept and cancel labels.
        /// </summary>
        string AlertLocationTitle { get; }
        string AlertLocationMessage { get; }
        string AlertLocationAcceptButton { get; }
        string AlertLocationCancelButton { get; }

        string AlertGpsTitle { get; }
        string AlertGpsMessage { get; }
        string AlertGpsAcceptButton { get; }
        string AlertGpsCancelButton { get; }

        /// <summary>
        /// Map filter texts: ordering options, fuel types, three numbered technology labels and
        /// distance.
        /// </summary>
        string MapViewTicketCarFilterTitle { get; }
        string MapViewTicketCarFilterOptions { get; }
        string MapViewTicketCarFilterCheapest { get; }
        string MapViewTicketCarFilterClosest { get; }
        string MapViewTicketCarFilterFuelType { get; }
        string MapViewTicketCarFilterLowOctane { get; }
        string MapViewTicketCarFilterHighOctane { get; }
        string MapViewTicketCarFilterDiesel { get; }
        string MapViewTicketCarFilterTechnology { get; }
        string MapViewTicketCarFilterTechnology1 { get; }
        string MapViewTicketCarFilterTechnology2 { get; }
        string MapViewTicketCarFilterTechnology3 { get; }
        string MapViewTicketCarFilterDistance { get; }

        /// <summary>
        /// Establishment list label and a text named as a format that combines category and
        /// distance.
        /// </summary>
        string MapViewEstablishmentList { get; }
        string CategoryAndDistanceFormat { get; }

        /// <summary>
        /// CVV activation form: card number, expiration month and year, CVV, and an error for each
        /// of these plus birth date.
        /// </summary>
        string ActivateCvvViewTitle { get; }
        string ActivateCvvViewCardNumberPlaceholder { get; }
        string ActivateCvvViewExpirationDateLabel { get; }
        string ActivateCvvViewExpirationMonthPlaceholder { get; }
        string ActivateCvvViewExpirationYearPlaceholder { get; }
        string ActivateCvvViewCvvPlaceholder { get; }
        string ActivateCvvViewButton { get; }
        string ActivateCvvViewInvalidCardNumber { get; }
        string ActivateCvvViewInvalidExpirationDate { get; }
        string ActivateCvvViewInvalidBirthDate { get; }
        string ActivateCvvViewInvalidCvv { get; }
        /// <summary>
        /// Info text named as a format, followed by the CVV explanation and its continue label.
        /// </summary>
        string ActivateCvvViewInfoFormat { get; }
        string ActivateCvvViewCvvExplanation { get; }
        string ActivateCvvViewCvvContinue { get; }

        /// <summary>
        /// CVV code confirmation step: instructions, resend and confirm button.
        /// </summary>
        string ConfirmCvvViewInstructions { get; }
        string ConfirmCvvViewResendCode { get; }
        string ConfirmCvvViewButton { get; }

        /// <summary>
        /// CVV alerts for sending and resending the code, lockout (named as a format) and an
        /// expired code.
        /// </summary>
        string AlertCvvSendCodeTitle { get; }
        string AlertCvvResendCodeTitle { get; }
        string AlertCvvSendCodeDescription { get; }
        string AlertCvvLockTitle { get; }
        string AlertCvvLockDescriptionFormat { get; }
        string AlertCvvExpiredCodeTitle { get; }
        string AlertCvvExpiredCodeDescription { get; }
        
        /// <summary>
        /// Enrolled-stores and dynamic CVV view texts: generate, copied and expired messages, and
        /// the button labels.
        /// </summary>
        string EnrolledStoresViewDescription { get; }
        string AlertCvvEnrolledTitle { get; }
        string AlertCvvEnrolledDescription { get; }
        string CvvButton { get; }
        string ErolledStoresButton { get; }
        string CvvViewDinamycCvvLabel { get; }
        string CvvViewStoresButton { get; }
        string CvvViewDoneButton { get; }
        string CvvViewGenerateCvvButton { get; }
        string CvvViewExpiredCvvError { get; }
        string CvvViewCopiedCvv { get; }
        /// <summary>
        /// CVV expiry text named as a format; the caller supplies the time value.
        /// </summary>
        string CvvCaducityFormat { get; }
        string ActivateCvvIncorrectData { get; }
        string NotificationsViewSelectAll { get; }

        /// <summary>
        /// Tutorial texts: each topic has a title, instructions and numbered steps, and the step
        /// counts differ (AddCard 3, MyCards 3, Transactions 2, WhereToBuy 2, Profile 3, Deals 4,
        /// Cvv 4, CancelCard 5). A screen that lists steps must follow these counts because no step
        /// count is exposed.
        /// </summary>
        string TutorialViewWelcomeMessage { get; }
        string TutorialViewQuestion { get; }
        string TutorialAddCardTitle { get; }
        string TutorialAddCardInstructions { get; }
        string TutorialAddCardStep1 { get; }
        string TutorialAddCardStep2 { get; }
        string TutorialAddCardStep3 { get; }
        string TutorialMyCardsTitle { get; }
        string TutorialMyCardsInstructions { get; }
        string TutorialMyCardsStep1 { get; }
        string TutorialMyCardsStep2 { get; }
        string TutorialMyCardsStep3 { get; }
        string TutorialTransactionsTitle { get; }
        string TutorialTransactionsInstructions { get; }
        string TutorialTransactionsStep1 { get; }
        string TutorialTransactionsStep2 { get; }
        string TutorialWhereToBuyTitle { get; }
        string TutorialWhereToBuyInstructions { get; }
        string TutorialWhereToBuyStep1 { get; }
        string TutorialWhereToBuyStep2 { get; }
        string TutorialProfileTitle { get; }
        string TutorialProfileInstructions { get; }
        string TutorialProfileStep1 { get; }
        string TutorialProfileStep2 { get; }
        string TutorialProfileStep3 { get; }
        string TutorialDealsTitle { get; }
        string TutorialDealsInstructions { get; }
        string TutorialDealsStep1 { get; }
        string TutorialDealsStep2 { get; }
        string TutorialDealsStep3 { get; }
        string TutorialDealsStep4 { get; }
        string TutorialCvvTitle { get; }
        string TutorialCvvInstructions { get; }
        string TutorialCvvStep1 { get; }
        string TutorialCvvStep2 { get; }
        string TutorialCvvStep3 { get; }
        string TutorialCvvStep4 { get; }
        string TutorialCancelCardTitle { get; }
        string TutorialCancelCardInstructions { get; }
        string TutorialCancelCardStep1 { get; }
        string TutorialCancelCardStep2 { get; }
        string TutorialCancelCardStep3 { get; }
        string TutorialCancelCardStep4 { get; }
        string TutorialCancelCardStep5 { get; }

        /// <summary>
        /// Canceled-by-administrator status and its explanation, separate from the CardStatus group
        /// near the top.
        /// </summary>
        string CardStatusCanceledByAdministrator { get; }
        string CanceledByAdministratorExplanation { get; }

        /// <summary>
        /// Lock explanation and three numbered filter-method labels for the Fleet feature.
        /// </summary>
        string FleetLockedByAdministratorExplanation { get; }

        string MapViewFleetFilterMethod1 { get; }
        string MapViewFleetFilterMethod2 { get; }
        string MapViewFleetFilterMethod3 { get; }

        /// <summary>
        /// Notice text and the labels for the dialog shown before an external site opens, with
        /// continue and back buttons.
        /// </summary>
        string NoticeOfFintech { get; }
        string OpenExternalSiteLink { get; }
        string OpenExternalSiteContinueButton { get; }
        string OpenExternalSiteBackButton { get; }

        /// <summary>
        /// Lockout messages: one for too many codes with a 24-hour retry, one for too many attempts
        /// with a retry time.
        /// </summary>
        string BlockingByExcessCode { get; }
        string TryTo24Hours { get; }

        string BlockingDueExcessiveAttempt { get; }

        string TryToAtTime { get; }

        /// <summary>
        /// New-password alert, the change-password error code message and the login-attempts
        /// warning.
        /// </summary>
        string NewPasswordAlertTitle { get; }
        string NewPasswordAlertDescription { get; }
        string ErrorCodeChangePassword { get; }
        string NewPasswordAlertTitleButton { get; }

        string IncorrectPasswordLoginAttemps { get; }

        /// <summary>
        /// My Account menu and password entries; the invalid-password and equal-password errors are
        /// separate members from the change-password view errors above.
        /// </summary>
        string MyAccount { get; }

        string MyAccountMyData { get; }

        string MyAccountChangePassword { get; }

        string MyAccountSetPassword { get; }

        string MyAccountCurrentPassword { get; }

        string MyAccountNewPassword { get; }

        string MyAccountConfirmNewPassword { get; }

        string MyAccountErrorInvalidPassword { get; }

        string MyAccountErrorEqualPassword { get; }
        /// <summary>
        /// Set-password and menu items for changing the email and cancelling the account.
        /// </summary>
        string MyAccountSetPasswordTitle { get; }
        string MyAccountSetPasswordEmailAccount { get; }
        string MyAccountChangeEmailMenuItem { get; }
        string MyAccountCancelAccountMenuItem { get; }
        
        /// <summary>
        /// Account cancellation flow: alert, reasons, email confirmation with its error, and the
        /// final dialog.
        /// </summary>
        string CancelAccountAlertTitle { get; }
        string CancelAccountAlertSubtitle { get; }
        string CancelAccountAlertOkButton { get; }
        string CancelAccountAlertCancelButton { get; }
        string CancelAccountReasons { get; }
        string CancelAccountReasonsTitle { get; }
        string CancelAccountEmailTitle { get; }
        string CancelAccountConfirmTitle { get; }
        string ConfirmAccountEmailText { get; }
        string ConfirmAccountEmailSubText { get; }
        string ConfirmAccountEmailError { get; }
        string CancelAccountDialogTitle { get; }
        string CancelAccountDialogText { get; }

        /// <summary>
        /// Change-main-email flow: menu item, entry text, field error and the success screen.
        /// </summary>
        string MyAccountChangeMainEmailMenuItem { get; }
        string ChangeMainEmailText { get; }
        string ChangeMainEmailFieldError { get; }
        string ChangeMainEmailSubText { get; }
        string ChangeMainEmailSuccessTitle { get; }
        string ChangeMainEmailSuccessSubtitle { get; }
        string ChangeMainEmailSuccessButton { get; }

        /// <summary>
        /// Alerts for a login block and for a session started elsewhere.
        /// </summary>
        string IncorrectLoginBlockTitle { get; }
        string IncorrectLoginBlockMessage { get; }
        string AnotherSessionTitleAlert { get; }
        string AnotherSessionMessageAlert { get; }
        string AnotherSessionOkButtonAlert { get; }

        /// <summary>
        /// Standalone labels for the legal title, navigation buttons and picking a mail or
        /// navigation app.
        /// </summary>
        string LegalesTitle { get; }

        string NextButton { get; }

        string LoginButton { get; }
        string NoEmailApp { get; }
        string SelectNavigateApp { get; }
        string Navigate { get; }
        /// <summary>
        /// Map establishment error and the Ecomponent button, with an inactive-card alert and its
        /// button.
        /// </summary>
        string DescriptionErrorEstablismentMap { get; }
        string EcomponentButton { get; }

        string EcomponentInactiveCardAlert { get; }
        string EcomponentInactiveCardAlertButton { get; }

        /// <summary>
        /// PlasticLess card texts: inactive state, activation button, banner, and the activation
        /// screen with its lock, password alert and success messages.
        /// </summary>
        string PlasticLessCardInactive { get; }
        string PlasticLessCardActivateButton { get; }

        string PlasticLessCardBanner { get; }

        string PlasticLessActivationTitle { get; }
        string PlasticLessActivationInstructions { get; }
        string PlasticLessActivationNumber { get; }
        string PlasticLessActivationAccept { get; }
        string PlasticLessActivationButton { get; }
        string PlasticLessActivationLockedTitle { get; }
        string PlasticLessActivationLockedMessage { get; }
        string PlasticLessActivationPasswordAlert { get; }
        string PlasticLessActivationPasswordAlertButton { get; }
        string PlasticlessActivationSuccessful { get; }

        /// <summary>
        /// Phone registration and change screens; each has its own title, entry placeholder and
        /// next button.
        /// </summary>
        string RegisterPhoneViewTitle { get; }
        string RegisterPhoneViewPlaceholderEntry { get; }
        string RegisterPhoneViewDescription { get; }
        string RegisterPhoneViewNextButton { get; }
        string RegisterPhoneViewCloseButton { get; }
        string ChangePhoneViewTitle { get; }
        string ChangePhoneViewSubTitleLabel { get; }
        string ChangePhoneViewPlaceholderEntry { get; }
        string ChangePhoneViewNextButton { get; }

        /// <summary>
        /// Country list screen title and search entry placeholder.
        /// </summary>
        string CountrySideListViewTitle { get; }
        string CountrySideListViewSearchEntry { get; }

        /// <summary>
        /// Account verification screen and alert.
        /// </summary>
        string VerifyAccountTitle { get; }
        string VerifyAccountDescription { get; }
        string VerifyAccountAlertTitle { get; }
        string VerifyAccountAlertDescription { get; }

        /// <summary>
        /// Buttons for going to the store to update and for acknowledging an error.
        /// </summary>
        string ErrorUpdateAppGoToStoreButton { get; }

        string ErrorOkButton { get; }

        /// <summary>
        /// Expense alert: title, description, OK button and go-to-app button, plus a
        /// platform-specific description.
        /// </summary>
        string TitleToAlertExpense { get; }
        string DescriptionToAlertExpense { get; }
        string ButtonOkToAlertExpense { get; }
        string ButtonGotoAppAlertExpense { get; }
        string DescriptionHuaweiAlertExpense { get; }
        /// <summary>
        /// The argument is a member name. When a caller leaves it out, the compiler supplies the
        /// calling member's identifier, so GetValue() called inside a getter named AppName passes
        /// "AppName". Renaming such a property therefore changes the name passed, and calling
        /// without an argument from outside any member gives no meaningful name.
        /// </summary>
        string GetValue([CallerMemberName] string propertyName = null);
    }
}
