/*
 * Decides whether fingerprint authentication can be used and runs it, returning a BiometricResult.
 * AuthenticateAsync first checks AcceptsAuthWithBiometric and marks the navigation service as
 * navigating. It then picks a path by API level: a reused FingerprintAuthenticationDialogFragment
 * below 28, or the platform BiometricPrompt from 28 up. Both paths turn callbacks into a
 * TaskCompletionSource result that the caller awaits. Cancellation maps to Error; on the prompt
 * path any other error code maps to Failed.
 */
using System;
using System.Threading.Tasks;
using Android.OS;
using Android.Hardware.Fingerprints;
using OBRIVIK.MOB.APP.WALLET.DROID.Fragments;
using OBRIVIK.MOB.APP.WALLET.DROID.Helpers;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Services;
using Application = Android.App.Application;
using Android.App;
using AndroidX.Core.Content;
using Android.OS.Strictmode;
using Android.Content;
using Java.Util.Concurrent;
using Android.Hardware.Biometrics;
using Android.Content.PM;
using static Android.App.FragmentManager;
using AndroidX.Core.Hardware.Fingerprint;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Services
{
	public class BiometricsService : IBiometricsService
    {
		[Obsolete("For Android 8 or below")]
		public BiometricType Type {
			get
            {
				// Reruns the full hardware, lock screen, enrollment and permission check on every
				// read, so the value follows the device's current state.
				if (!AcceptsAuthWithBiometric())
					return BiometricType.NONE;

				return BiometricType.FINGERPRINT;
		    }
        }

		[Obsolete("For Android 8 or below")]
		public async Task<BiometricResult> AuthenticateAsync(string title, string description, string cancelButton)
		{
            //If not accepts Authentication return the false result
            if (!AcceptsAuthWithBiometric()) 
			{
				// Unavailability returns before any dialog is shown or the navigation flag is
				// touched.
				return BiometricResult.Error;
			}

            // Set before any dialog appears and cleared once a result is in, so the navigation
            // service treats the authentication UI as a navigation in progress.
            ServiceLocator.Get<INavigationService>().IsNavigating = true;
			BiometricResult result;

			// API 28 is Android 9 (P), the first level with the platform BiometricPrompt.
			if ((int)Build.VERSION.SdkInt < 28) 
			{
				result = await this.AunthenticateForLowerThanAndroidPAsync (title, description, cancelButton).ConfigureAwait (true);
			} 
			else 
			{
				result = await this.AunthenticateForAndroidPAndAboveAsync (title, description, cancelButton).ConfigureAwait (true);
			}

            ServiceLocator.Get<INavigationService>().IsNavigating = false;
			return result;
		}

		private async Task<BiometricResult> AunthenticateForAndroidPAndAboveAsync(string title, string description, string cancelButton)
		{
			var tcs = new TaskCompletionSource<BiometricResult>();

			// One single-thread executor runs both the negative-button click and the
			// authentication callbacks, so those callbacks never run at the same time.
			var cancelExecutor = Executors.NewSingleThreadExecutor ();

			var biometricPrompt = new BiometricPrompt.Builder (WalletApplication.CurrentActivity)
				.SetTitle (title)
				.SetDescription (description)
				.SetNegativeButton (cancelButton, cancelExecutor, new DialogInterfaceOnClickListener ()
				{
					OnClickAction = (s, e) =>
					{
						// TrySetResult lets the first outcome win; any later callback is ignored
						// instead of throwing on an already completed task.
						tcs.TrySetResult(BiometricResult.Error);
					}
				})
				.Build ();

			var cancellationSignal = new Android.OS.CancellationSignal ();
			// A cancelled signal is reported as Error, the same result as the cancel button.
			cancellationSignal.CancelEvent += (s, e) =>
			{
				tcs.TrySetResult(BiometricResult.Error);
			};

			// call authenicate on biometricPrompt
			biometricPrompt.Authenticate (cancellationSignal, cancelExecutor, new AuthenticationCallbackAndroidPAndAbove ()
			{
				Success = (BiometricPrompt.AuthenticationResult authResult) =>
				{
					tcs.TrySetResult(BiometricResult.Success);
				},
				Error = (BiometricErrorCode code, Java.Lang.ICharSequence text) =>
				{
					// Only the two cancel codes give Error; for example BiometricErrorCode.Lockout
					// is not listed, so it falls to default and gives Failed.
					switch (code) 
					{
						case BiometricErrorCode.Canceled: 
						case BiometricErrorCode.UserCanceled: tcs.TrySetResult(BiometricResult.Error);
							break;
						default: tcs.TrySetResult(BiometricResult.Failed);
							break;
					}
				}
			});

			// ConfigureAwait(true) resumes on the captured context, so a caller that started on
			// the UI thread continues there.
			return await tcs.Task.ConfigureAwait (true);
		}

		[Obsolete("For Android 8 or below")]
		private async Task<BiometricResult> AunthenticateForLowerThanAndroidPAsync(string title, string description, string cancelButton)
		{
			// The fragment is created once and reused; title, message, button text and a fresh Tcs
			// are set on every call so an earlier, already completed task is never awaited again.
			if (this.fragment == null)
			{
				this.fragment = new FingerprintAuthenticationDialogFragment ();
			}

			this.fragment.Title = title;
			this.fragment.Message = description;
			this.fragment.CancelButton = cancelButton;

			this.fragment.Tcs = new TaskCompletionSource<BiometricResult> ();
			var fragmentMan = WalletApplication.CurrentActivity.FragmentManager;
			// Shown on the current activity's FragmentManager under the tag "fragment"; the
			// awaited result is whatever the fragment sets on Tcs.
			this.fragment.Show (fragmentMan, "fragment");

			return await this.fragment.Tcs.Task.ConfigureAwait (true);
		}

		/// <summary>
		/// Obtained once when the service is constructed, from the application context rather than
		/// an activity.
		/// </summary>
		[Obsolete("For Android 8 or below")]
		readonly FingerprintManagerCompat fingerprintManager = FingerprintManagerCompat.From(Application.Context);

		[Obsolete("For Android 8 or below")]
		private FingerprintAuthenticationDialogFragment fragment;

		[Obsolete("For Android 8 or below")]
		private bool AcceptsAuthWithBiometric()
		{
			var isAvailable = false;

			// Any exception thrown by these checks is swallowed and leaves isAvailable false.
			try 
			{
				// Short-circuit order: the keyguard service is looked up only when hardware is
				// detected, and enrollment is checked only on a secure lock screen.
				isAvailable = fingerprintManager.IsHardwareDetected &&
                            ((KeyguardManager)Application.Context.GetSystemService(Context.KeyguardService)).IsKeyguardSecure &&
                              fingerprintManager.HasEnrolledFingerprints;

				if (isAvailable)
				{
					// Either permission suffices.
					isAvailable = IsGranted(Android.Manifest.Permission.UseBiometric) || IsGranted(Android.Manifest.Permission.UseFingerprint);
				}
			} catch {}

			return isAvailable;
		}

		private static bool IsGranted(string permission)
		{
			// Checked against the application context, not the current activity.
			return ContextCompat.CheckSelfPermission (Application.Context, permission) == Permission.Granted;
		}
	}
}
