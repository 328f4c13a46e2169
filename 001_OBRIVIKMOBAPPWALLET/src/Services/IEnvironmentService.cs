/*
 * Exposes per-environment configuration: the API endpoint, legal and help links, contact details,
 * key and IV strings, and keys for outside integrations. Init selects an EnvironmentType, and
 * IsInitialized reports whether that has happened, so callers can check it before reading the
 * rest. GetValue receives the property name through CallerMemberName, so a getter can call it with
 * no argument to look up its own value.
 */
using OBRIVIK.MOB.APP.WALLET.Enums;
using System;
using System.Runtime.CompilerServices;

namespace OBRIVIK.MOB.APP.WALLET.Services
{
    public interface IEnvironmentService
    {
        EnvironmentType Environment { get; }
        bool IsInitialized { get; }
        string Key { get; }
        string Iv { get; }
        string WalletApiEndpoint { get; }
        string TermsAndConditions { get; }
        string LegalReference { get; }
        string Faq { get; }
        string NoticeOfPrivacy { get; }
        string Tutorial { get; }
        string ContactEmail { get; }
        string FraudPreventionEmailContact { get; }
        string FraudPreventionPhoneContact { get; }
        string GetBalanceWithSmsNumber { get; }
        Uri MarketPlaceUrl { get; }
        string MarketPlaceKey { get; }
        string MarketPlaceIv { get; }
        string AppCenterAppSecret { get; }
        Uri LoginAppleRedirectUrl { get; }
        string LoginAppleClientId { get; }
        string LoginAppleFormatBase { get; }
        string NoticeOfFintech { get; }
        string IntercomAppKeyAndroid { get; }
        string IntercomAppKeyiOS { get; }
        string IntercomAppIdAndroid { get; }
        string IntercomAppIdiOS { get; }
        string FintechSite { get; }

        void Init(EnvironmentType environment);

        string GetValue([CallerMemberName] string propertyName = null);
    }
}
