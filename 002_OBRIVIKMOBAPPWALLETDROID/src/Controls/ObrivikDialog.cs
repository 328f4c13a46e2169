using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using OBRIVIK.MOB.APP.WALLET.Services;
using System;
using System.Threading.Tasks;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Controls
{
    /// <summary>
    /// Borderless, transparent modal bound to the activity current at construction; it can only be
    /// closed in code, and opening or closing it holds the shared navigation flag.
    /// </summary>
    public class ObrivikDialog : Dialog
    {
        private Activity activity;
        private static INavigationService NavigationService => ServiceLocator.Get<INavigationService>();

        public ObrivikDialog() : base(WalletApplication.CurrentActivity)
        {
            Initialize();
        }

        public ObrivikDialog(int themeResId) : base(WalletApplication.CurrentActivity, themeResId)
        {
            Initialize();
        }

        private void Initialize()
        {
            activity = WalletApplication.CurrentActivity;

            RequestWindowFeature((int)WindowFeatures.NoTitle);
            SetCancelable(false);
            SetCanceledOnTouchOutside(false);
            Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
            // Clears the navigation flag on every show, including a plain Show() outside
            // ShowAsync.
            ShowEvent += (s, e) => NavigationService.IsNavigating = false;
        }

        public async Task ShowAsync()
        {
            await ShowAsync(null).ConfigureAwait(false);
        }

        public async Task ShowAsync(Action doAfter)
        {
            // A show requested while a navigation is in progress waits for it to end (the
            // navigation service clears the flag shortly after the new screen is shown), so a
            // caller waiting for the answer is not left with a dialog never shown; after the
            // activity is destroyed it is dropped without showing.
            while (NavigationService.IsNavigating && !activity.IsDestroyed)
                await Task.Delay(100).ConfigureAwait(false);
            if (activity.IsDestroyed)
                return;

            NavigationService.IsNavigating = true;

            var tcs = new TaskCompletionSource<bool>();
            // Show runs on the UI thread, so the task completes only once the dialog is actually
            // shown, even when called from a background thread.
            ShowEvent += (s, e) => tcs.TrySetResult(false);

            activity.RunOnUiThread(() => Show());
            await tcs.Task.ConfigureAwait(false);

            doAfter?.Invoke();
            NavigationService.IsNavigating = false;
        }

        public async Task DismissAsync()
        {
            await DismissAsync(null).ConfigureAwait(false);
        }

        public async Task DismissAsync(Action doAfter)
        {
            if (activity.IsDestroyed || !IsShowing)
                return;

            NavigationService.IsNavigating = true;

            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            // Each call adds a handler that is never removed; TrySetResult lets later dismissals
            // fire old handlers harmlessly.
            DismissEvent += (s, e) => tcs.TrySetResult(false);

            Dismiss();
            await tcs.Task.ConfigureAwait(false);

            doAfter?.Invoke();
            NavigationService.IsNavigating = false;
        }
    }
}
