/*
 * Checks and requests Android runtime permissions for DevicePermission values, of which only
 * Location maps to a platform permission. RequestAsync installs a one-shot result handler on
 * WalletApplication, asks the current activity for the permission and completes when a result with
 * its request code arrives. It does not report the user's choice, so IsGranted must be called
 * afterwards.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using AndroidX.Core.Content;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Services;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Services
{
	public class DevicePermissionService : IDevicePermissionService
	{
		/// <summary>
		/// Identifies this service's request so the handler reacts only to its own result.
		/// </summary>
		private const int REQUEST_CODE_PERMISSION = 3412;

		public bool IsLocationRequested
		{
			// Persisted in the preferences service under the key "IsLocationRequested", defaulting
			// to false.
			get => ServiceLocator.Get<IPreferencesService>().Get(false, nameof(this.IsLocationRequested));
			set => ServiceLocator.Get<IPreferencesService>().Set(value, nameof(this.IsLocationRequested));
		}

		public bool IsGranted(DevicePermission permission)
		{
			var permissionString = GetPermissionString(permission);

			return ContextCompat.CheckSelfPermission(WalletApplication.CurrentActivity, permissionString) == Permission.Granted;
		}

		public async Task RequestAsync(DevicePermission permission)
		{
			var permissionString = GetPermissionString(permission);
			var tcs = new TaskCompletionSource<bool>();

			Task.Run(() =>
			{
				// Installed before the request is made, so the handler is in place when the result
				// comes back.
				WalletApplication.OnRequestPermissionsResultAction = (requestCode, permissions, grantResults) =>
				{
					if (requestCode == REQUEST_CODE_PERMISSION)
					{
						WalletApplication.OnRequestPermissionsResultAction = null;
						// The handler removes itself, then completes the task with false whatever
						// the user chose.
						tcs.SetResult(false);

					}
				};

				WalletApplication.CurrentActivity.RequestPermissions(new string[] { permissionString }, REQUEST_CODE_PERMISSION);

			}).GetAwaiter();

			await tcs.Task.ConfigureAwait(false);
		}

		private static string GetPermissionString(DevicePermission permission)
		{
			if (permission == DevicePermission.Location)
			{
				return Android.Manifest.Permission.AccessFineLocation;
			}
			else
			{
				// Any other value throws; in RequestAsync this surfaces when the returned task is
				// awaited.
				throw new NotSupportedException();
			}
		}
	}
}
