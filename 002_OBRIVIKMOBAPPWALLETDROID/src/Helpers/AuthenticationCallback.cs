/*
 * Bridges the fingerprint manager's authentication callbacks, marked obsolete and meant for
 * Android 8 or below, to four settable delegates. Each override calls the base handler first and
 * then the matching delegate, skipping it when unset, so callers wire up only the outcomes they
 * need. Success passes the result, failure passes nothing, and help and error pass the state code
 * with the platform's message text.
 */
using Android.Hardware.Fingerprints;
using Android.Runtime;
using Java.Lang;
using System;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Helpers
{
    [Obsolete("For Android 8 or below")]
    public class AuthenticationCallback : FingerprintManager.AuthenticationCallback
    {
        public Action<FingerprintManager.AuthenticationResult> Success { get; set; }
        public Action Failed { get; set; }
        public Action<FingerprintState, ICharSequence> Help { get; set; }
        public Action<FingerprintState, ICharSequence> Error { get; set; }

        [Obsolete("For Android 8 or below")]
        public override void OnAuthenticationSucceeded(FingerprintManager.AuthenticationResult result)
        {
            base.OnAuthenticationSucceeded(result);
            Success?.Invoke(result);
        }

        [Obsolete("For Android 8 or below")]
        public override void OnAuthenticationFailed()
        {
            base.OnAuthenticationFailed();
            Failed?.Invoke();
        }

        [Obsolete("For Android 8 or below")]
        public override void OnAuthenticationHelp([GeneratedEnum] FingerprintState helpCode, ICharSequence helpString)
        {
            base.OnAuthenticationHelp(helpCode, helpString);
            Help?.Invoke(helpCode, helpString);
        }

        [Obsolete("For Android 8 or below")]
        public override void OnAuthenticationError([GeneratedEnum] FingerprintState errorCode, ICharSequence errString)
        {
            // The base call comes before the delegate, so the base handling has already run even
            // if the delegate throws.
            base.OnAuthenticationError(errorCode, errString);
            Error?.Invoke(errorCode, errString);
        }
    }
}
