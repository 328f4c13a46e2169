/*
 * Forwards BiometricPrompt authentication outcomes, the API for Android P and above, to four
 * optional delegates. Each override runs the base handler, then invokes its delegate when one is
 * set. Help carries a BiometricAcquiredStatus and error a BiometricErrorCode, each with the
 * platform's message text, so callers map typed biometric codes rather than fingerprint states.
 */
using Android.Hardware.Biometrics;
using Java.Lang;
using System;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Helpers
{
    #region AuthenticationCallbackAndroidPAndAbove Class

    public class AuthenticationCallbackAndroidPAndAbove : BiometricPrompt.AuthenticationCallback
    {
        public Action<BiometricPrompt.AuthenticationResult> Success { get; set; }
        public Action Failed { get; set; }
        public Action<BiometricAcquiredStatus, ICharSequence> Help { get; set; }
        public Action<BiometricErrorCode, ICharSequence> Error { get; set; }


        public override void OnAuthenticationSucceeded(BiometricPrompt.AuthenticationResult result)
        {
            base.OnAuthenticationSucceeded(result);
            // The result is passed straight through with no checks made on it here.
            Success?.Invoke(result);
        }


        public override void OnAuthenticationFailed()
        {
            base.OnAuthenticationFailed();
            Failed?.Invoke();
        }

        public override void OnAuthenticationHelp([Android.Runtime.GeneratedEnum] BiometricAcquiredStatus helpCode, ICharSequence helpString)
        {
            base.OnAuthenticationHelp(helpCode, helpString);
            Help?.Invoke(helpCode, helpString);
        }

        public override void OnAuthenticationError([Android.Runtime.GeneratedEnum] BiometricErrorCode errorCode, ICharSequence errString)
        {
            base.OnAuthenticationError(errorCode, errString);
            Error?.Invoke(errorCode, errString);
        }
    }

    #endregion
}
