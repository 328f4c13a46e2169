// Stand-in for Android.Hardware.Biometrics and Android.Hardware.Fingerprints (Mono.Android): the device's
// fingerprint sensor. An authentication succeeds only when the host's user touches the sensor
// (FingerprintSensor.Touch); the system biometric prompt is a dialog over the current window whose cancel
// button (or FingerprintSensor.Cancel) calls the app's negative-button listener.
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Java.Util.Concurrent;

namespace Android.Hardware
{
    /// <summary>The device's fingerprint sensor, as the host's user works it.</summary>
    public static class FingerprintSensor
    {
        /// <summary>Unrecognised touches in one authentication after which the sensor locks out.</summary>
        public const int MaxFailedAttempts = 5;

        static readonly object gate = new object();
        static Session listening;

        /// <summary>Device fact: the phone has a fingerprint sensor.</summary>
        public static bool HardwareDetected { get; set; } = true;

        /// <summary>Device fact: the user has enrolled a fingerprint.</summary>
        public static bool HasEnrolledFingerprints { get; set; } = true;

        /// <summary>Whether an authentication is waiting for a touch.</summary>
        public static bool IsListening
        {
            get { lock (gate) return listening != null; }
        }

        /// <summary>
        /// Host: the user touches the sensor with an enrolled finger (or, with false, an unknown one). Returns false
        /// when no authentication is listening.
        /// </summary>
        public static bool Touch(bool recognised = true)
        {
            Session session;
            bool lockedOut = false;
            lock (gate)
            {
                session = listening;
                if (session == null)
                    return false;
                if (!recognised)
                    lockedOut = ++session.Failures >= MaxFailedAttempts;
                if (recognised || lockedOut)
                    listening = null;
            }
            (recognised ? session.Recognised : lockedOut ? session.LockedOut : session.NotRecognised)();
            return true;
        }

        /// <summary>Host: the user presses the biometric prompt's cancel button. False when no prompt is showing.</summary>
        public static bool Cancel()
        {
            Session session;
            lock (gate)
                session = listening;
            if (session?.Negative == null)
                return false;
            session.Negative();
            return true;
        }

        /// <summary>One authentication listening on the sensor.</summary>
        internal sealed class Session
        {
            internal Action Recognised;
            internal Action NotRecognised;
            internal Action LockedOut;
            internal Action Negative;
            internal int Failures;
        }

        internal static void Listen(Session session)
        {
            lock (gate)
                listening = session;
        }

        internal static void Stop(Session session)
        {
            lock (gate)
                if (listening == session)
                    listening = null;
        }
    }
}

namespace Android.Hardware.Biometrics
{
    public enum BiometricAcquiredStatus
    {
        Good = 0,
        Partial = 1,
        Insufficient = 2,
        ImagerDirty = 3,
        TooSlow = 4,
        TooFast = 5,
    }

    public enum BiometricErrorCode
    {
        HwUnavailable = 1,
        Canceled = 5,
        Lockout = 7,
        UserCanceled = 10,
        NoBiometrics = 11,
        HwNotPresent = 12,
    }

    /// <summary>The system biometric prompt.</summary>
    public class BiometricPrompt : Java.Lang.Object
    {
        /// <summary>The "which" a negative-button listener gets (DialogInterface.BUTTON_NEGATIVE).</summary>
        const int ButtonNegative = -2;

        readonly Context context;
        readonly string title;
        readonly string description;
        readonly string negativeText;
        readonly IExecutor negativeExecutor;
        readonly IDialogInterfaceOnClickListener negativeListener;

        BiometricPrompt(Builder builder)
        {
            context = builder.Context;
            title = builder.Title;
            description = builder.Description;
            negativeText = builder.NegativeText;
            negativeExecutor = builder.NegativeExecutor;
            negativeListener = builder.NegativeListener;
        }

        /// <summary>
        /// Shows the prompt over the current window and listens on the sensor until a touch, the negative button,
        /// the back key, a lockout or the cancellation signal ends it; the callback is run on the executor.
        /// </summary>
        public void Authenticate(CancellationSignal cancel, IExecutor executor, AuthenticationCallback callback)
        {
            void Report(Action<AuthenticationCallback> call) => executor.Execute(new Java.Lang.Runnable(() => call(callback)));
            if (!FingerprintSensor.HardwareDetected || !FingerprintSensor.HasEnrolledFingerprints)
            {
                bool noHardware = !FingerprintSensor.HardwareDetected;
                Report(c => c.OnAuthenticationError(noHardware ? BiometricErrorCode.HwNotPresent : BiometricErrorCode.NoBiometrics, new Java.Lang.String(noHardware ? "No biometric hardware" : "No fingerprints enrolled")));
                return;
            }
            if (cancel?.IsCanceled == true)
                return;

            var main = new Handler(Looper.MainLooper);
            var gate = new object();
            bool ended = false;
            Dialog dialog = null;
            FingerprintSensor.Session session = null;

            bool End(Action<AuthenticationCallback> call, bool dismissed = false)
            {
                lock (gate)
                {
                    if (ended)
                        return false;
                    ended = true;
                }
                FingerprintSensor.Stop(session);
                if (!dismissed)
                    main.Post(() => dialog?.Dismiss());
                if (call != null)
                    Report(call);
                return true;
            }

            session = new FingerprintSensor.Session
            {
                Recognised = () => End(c => c.OnAuthenticationSucceeded(new AuthenticationResult())),
                NotRecognised = () => Report(c => c.OnAuthenticationFailed()),
                LockedOut = () => End(c => c.OnAuthenticationError(BiometricErrorCode.Lockout, new Java.Lang.String("Too many attempts. Try again later."))),
                Negative = () =>
                {
                    if (End(null))
                        negativeExecutor?.Execute(new Java.Lang.Runnable(() => negativeListener?.OnClick(dialog, ButtonNegative)));
                },
            };
            if (cancel != null)
                cancel.CancelEvent += (s, e) => End(c => c.OnAuthenticationError(BiometricErrorCode.Canceled, new Java.Lang.String("Authentication canceled")));
            FingerprintSensor.Listen(session);

            main.Post(() =>
            {
                lock (gate)
                    if (ended)
                        return;
                dialog = new Dialog(context);
                var content = new LinearLayout(context) { Orientation = Orientation.Vertical };
                content.AddView(new TextView(context) { Text = title });
                if (description != null)
                    content.AddView(new TextView(context) { Text = description });
                var negativeButton = new Button(context) { Text = negativeText };
                negativeButton.Click += (s, e) => session.Negative();
                content.AddView(negativeButton);
                dialog.SetContentView(content);
                dialog.DismissEvent += (s, e) => End(c => c.OnAuthenticationError(BiometricErrorCode.UserCanceled, new Java.Lang.String("Authentication canceled by user")), dismissed: true);
                dialog.Show();
            });
        }

        public class Builder : Java.Lang.Object
        {
            public Builder(Context context)
            {
                Context = context;
            }

            internal Context Context { get; }
            internal string Title { get; private set; }
            internal string Description { get; private set; }
            internal string NegativeText { get; private set; }
            internal IExecutor NegativeExecutor { get; private set; }
            internal IDialogInterfaceOnClickListener NegativeListener { get; private set; }

            public Builder SetTitle(string title)
            {
                Title = title;
                return this;
            }

            public Builder SetDescription(string description)
            {
                Description = description;
                return this;
            }

            public Builder SetNegativeButton(string text, IExecutor executor, IDialogInterfaceOnClickListener listener)
            {
                NegativeText = text;
                NegativeExecutor = executor;
                NegativeListener = listener;
                return this;
            }

            /// <summary>Throws as Android does when the title or the negative button is missing.</summary>
            public BiometricPrompt Build()
            {
                if (string.IsNullOrEmpty(Title))
                    throw new ArgumentException("Title must be set and non-empty");
                if (string.IsNullOrEmpty(NegativeText))
                    throw new ArgumentException("Negative text must be set and non-empty");
                return new BiometricPrompt(this);
            }
        }

        public abstract class AuthenticationCallback : Java.Lang.Object
        {
            public virtual void OnAuthenticationSucceeded(AuthenticationResult result)
            {
            }

            public virtual void OnAuthenticationFailed()
            {
            }

            public virtual void OnAuthenticationHelp(BiometricAcquiredStatus helpCode, Java.Lang.ICharSequence helpString)
            {
            }

            public virtual void OnAuthenticationError(BiometricErrorCode errorCode, Java.Lang.ICharSequence errString)
            {
            }
        }

        public class AuthenticationResult : Java.Lang.Object
        {
            internal AuthenticationResult()
            {
            }
        }
    }
}

namespace Android.Hardware.Fingerprints
{
    public enum FingerprintState
    {
        ErrorHwUnavailable = 1,
        ErrorCanceled = 5,
        ErrorLockout = 7,
        ErrorLockoutPermanent = 9,
    }

    [Flags]
    public enum FingerprintAuthenticationFlags
    {
        None = 0,
    }

    /// <summary>The fingerprint service (Context.GetSystemService("fingerprint")).</summary>
    public class FingerprintManager : Java.Lang.Object
    {
        internal FingerprintManager()
        {
        }

        public bool IsHardwareDetected => FingerprintSensor.HardwareDetected;

        public bool HasEnrolledFingerprints => FingerprintSensor.HasEnrolledFingerprints;

        /// <summary>
        /// Listens on the sensor (no UI: the app shows its own) until a touch, a lockout or the cancellation signal;
        /// the callback is run on the handler's looper (the main one when null).
        /// </summary>
        public void Authenticate(CryptoObject crypto, CancellationSignal cancel, FingerprintAuthenticationFlags flags, AuthenticationCallback callback, Handler handler)
        {
            var target = handler ?? new Handler(Looper.MainLooper);
            void Report(Action<AuthenticationCallback> call) => target.Post(() => call(callback));
            if (!FingerprintSensor.HardwareDetected || !FingerprintSensor.HasEnrolledFingerprints)
            {
                Report(c => c.OnAuthenticationError(FingerprintState.ErrorHwUnavailable, new Java.Lang.String("Fingerprint hardware not available.")));
                return;
            }
            if (cancel?.IsCanceled == true)
                return;

            var gate = new object();
            bool ended = false;
            FingerprintSensor.Session session = null;

            void End(Action<AuthenticationCallback> call)
            {
                lock (gate)
                {
                    if (ended)
                        return;
                    ended = true;
                }
                FingerprintSensor.Stop(session);
                Report(call);
            }

            session = new FingerprintSensor.Session
            {
                Recognised = () => End(c => c.OnAuthenticationSucceeded(new AuthenticationResult())),
                NotRecognised = () => Report(c => c.OnAuthenticationFailed()),
                LockedOut = () => End(c => c.OnAuthenticationError(FingerprintState.ErrorLockout, new Java.Lang.String("Too many attempts. Try again later."))),
            };
            if (cancel != null)
                cancel.CancelEvent += (s, e) => End(c => c.OnAuthenticationError(FingerprintState.ErrorCanceled, new Java.Lang.String("Fingerprint operation canceled.")));
            FingerprintSensor.Listen(session);
        }

        public class CryptoObject : Java.Lang.Object
        {
        }

        public abstract class AuthenticationCallback : Java.Lang.Object
        {
            public virtual void OnAuthenticationSucceeded(AuthenticationResult result)
            {
            }

            public virtual void OnAuthenticationFailed()
            {
            }

            public virtual void OnAuthenticationHelp(FingerprintState helpCode, Java.Lang.ICharSequence helpString)
            {
            }

            public virtual void OnAuthenticationError(FingerprintState errorCode, Java.Lang.ICharSequence errString)
            {
            }
        }

        public class AuthenticationResult : Java.Lang.Object
        {
            internal AuthenticationResult()
            {
            }
        }
    }
}
