/*
 * Shows a fingerprint prompt dialog and turns its outcome into a BiometricResult on Tcs. OnCreate
 * keeps the instance across recreation and gets the strings service. OnCreateView inflates the
 * layout and wires the cancel button. Each OnResume starts a FingerprintManager authentication
 * with a new CancellationSignal, and OnPause cancels it. Callbacks change the icon and help label.
 * Success, an error or the cancel button completes Tcs through DismissWithResult, while a failed
 * attempt shows an error and then resets for another try.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Hardware.Fingerprints;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.VectorDrawable.Graphics.Drawable;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.DROID.Controls;
using OBRIVIK.MOB.APP.WALLET.Controls;
using OBRIVIK.MOB.APP.WALLET.DROID.Helpers;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Fragments
{
    [Obsolete("For Android 8 or below")]
    public class FingerprintAuthenticationDialogFragment : DialogFragment
    {
        ObrivikButton button;
        ImageView imageView;
        TextView helpLabel;
        CancellationSignal cancellationSignal;
        FingerprintManager fingerprintManager;
        IStringsService stringsService;

        public string Title { get; set; }
        public string Message { get; set; }
        public string CancelButton { get; set; }
        /// <summary>
        /// Completed once by DismissWithResult, then cleared so that no second result is set.
        /// </summary>
        public TaskCompletionSource<BiometricResult> Tcs { get; set; }

        [Obsolete("For Android 8 or below")]
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Keeps this fragment object, with its Title, Message and Tcs, across configuration
            // changes.
            RetainInstance  = true;
            stringsService = ServiceLocator.Get<IStringsService>();
        }

        [Obsolete("For Android 8 or below")]
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if (inflater is null)
            {
                return null;
            }

            Dialog.SetTitle(Title);
            // Back and outside taps do not close the dialog, so it ends only through the cancel
            // button or an authentication outcome.
            Cancelable = false;

            var view = inflater.Inflate(Resource.Layout.dialog_fingerprint, container, false);

            button = view.FindViewById<ObrivikButton>(Resource.Id.cancelButton);
            button.Text = CancelButton;
            button.Click += (sender, e) => DismissWithResult(BiometricResult.Error);

            view.FindViewById<TextView>(Resource.Id.titleLabel).Text = Title;
            view.FindViewById<TextView>(Resource.Id.messageLabel).Text = Message;
            helpLabel = view.FindViewById<TextView>(Resource.Id.helpLabel);
            imageView = view.FindViewById<ImageView>(Resource.Id.imageView);
            // The fingerprint system service; OnResume needs it to start authentication.
            fingerprintManager = (FingerprintManager)Context.GetSystemService("fingerprint");
            ResetView();

            return view;
        }

        [Obsolete("For Android 8 or below")]
        public override void OnResume()
        {
            base.OnResume();

            // A new signal on each resume, because OnPause cancels and drops the previous one.
            cancellationSignal = new CancellationSignal();
            fingerprintManager.Authenticate(null, cancellationSignal, 0, new global::OBRIVIK.MOB.APP.WALLET.DROID.Helpers.AuthenticationCallback
            {
                Success = OnSuccess,
                Error = OnError,
                Help = (state, message) => OnFailed(),
                Failed = OnFailed,
            }, null);
        }

        [Obsolete("For Android 8 or below")]
        public override void OnPause()
        {
            base.OnPause();

            try
            {
                // Any exception from cancelling is swallowed, so pausing cannot fail here.
                cancellationSignal?.Cancel();
                cancellationSignal = null;
            }
            catch { /* Fail Silently */ }
        }

        void OnSuccess(FingerprintManager.AuthenticationResult authenticationResult)
        {
            // Hides the cancel button so it cannot also set a result during the 300 ms before the
            // success dismissal.
            button.Visibility = ViewStates.Invisible;
            var color = ServiceLocator.Get<IColorsService>().Success.ToColor();
            UpdateView(Resource.Drawable.ic_success, color, stringsService.AndroidBiometricsAuthenticated, color, () => DismissWithResult(BiometricResult.Success));
        }
        void OnError(FingerprintState state, Java.Lang.ICharSequence charSequence)
        {
            // A cancel state returns without a result, so the dialog and Tcs stay as they are, for
            // example after OnPause has cancelled the signal.
            if (state == FingerprintState.ErrorCanceled)
            {
                return;
            }

            // Both temporary and permanent lockout map to Locked; every other error maps to Error.
            var response = state == FingerprintState.ErrorLockoutPermanent || state == FingerprintState.ErrorLockout ? BiometricResult.Locked : BiometricResult.Error;
            DismissWithResult(response);
        }
        void OnFailed()
        {
            var colorFailed = ServiceLocator.Get<IColorsService>().Complementary.ToColor();
            // After 300 ms, ResetView restores the fingerprint icon and default text.
            // Authentication is not restarted here, so the user can keep trying.
            UpdateView(Resource.Drawable.ic_error, colorFailed, stringsService.AndroidBiometricsError, colorFailed, ResetView);
        }

        void DismissWithResult(BiometricResult response)
        {
            // The signal is cancelled before the result is set, which stops further scan callbacks
            // after the outcome.
            cancellationSignal?.Cancel();
            cancellationSignal = null;

            Tcs?.SetResult(response);
            // Without clearing, a second outcome, such as a button tap racing a scan, would call
            // SetResult on an already completed task, which throws.
            Tcs = null;

            Dismiss();
        }
        /// <summary>
        /// A null drawableColor leaves the vector icon untinted. The optional action is posted on
        /// the image view to run after 300 ms.
        /// </summary>
        void UpdateView(int drawableId, Color? drawableColor, string message, Color color, Action action)
        {
            helpLabel.SetTextColor(color);
            helpLabel.Text = message;

            var drawable = VectorDrawableCompat.Create(Resources, drawableId, null);
            if (drawableColor.HasValue)
            {
                imageView.SetImageDrawable(drawable.WithTint(drawableColor.Value));
            }
            else
            {
                imageView.SetImageDrawable(drawable);
            }
            if (!(action is null))
            {
                imageView.PostDelayed(action, 300);
            }
        }
        void ResetView()
        {
            // Fingerprint icon without a tint, default prompt text, help text in BaseDarken40, and
            // nothing scheduled.
            UpdateView(Resource.Drawable.ic_fingerprint, null, stringsService.AndroidBiometricsDefault, ServiceLocator.Get<IColorsService>().BaseDarken40.ToColor(), null);
        }
    }
}
