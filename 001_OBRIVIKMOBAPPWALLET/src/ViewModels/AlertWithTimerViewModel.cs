/*
 * Shows an alert that counts down a time span passed as a string, refreshes the formatted message
 * about once a second and closes itself when the time runs out. The continue command first cancels
 * the shared token so the countdown loop does not pop as well, then runs the caller's action or
 * pops. The parameters use the same keys as AlertViewModel plus PARAM_TIME.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.ViewModels
{
    public class AlertWithTimerViewModel : BaseViewModel
    {
        public static readonly ushort PARAM_IMAGE_NAME = 0;
        public static readonly ushort PARAM_TITLE = 1;
        public static readonly ushort PARAM_MESSAGE = 2;
        public static readonly ushort PARAM_CONTINUE_FUNC = 3;
        public static readonly ushort PARAM_CONTINUE_TEXT = 4;
        public static readonly ushort PARAM_CANCEL_FUNC = 5;
        public static readonly ushort PARAM_CANCEL_TEXT = 6;
        public static readonly ushort PARAM_TIME = 7;

        /// <summary>
        /// Cancelled by the continue command and never reset, so each instance runs only one
        /// countdown.
        /// </summary>
        private readonly CancellationTokenSource tokenSource = new();
        private string message;

        /// <summary>
        /// Stays null unless the caller passes one; the continue command then only closes the
        /// alert.
        /// </summary>
        private Func<Task> continueFunc;
        private TimeSpan TimeCountDown;

        public IAlertWithTimerView View { get; set; }

        public AlertWithTimerViewModel()
        {
            ContinueCommand = new Command(async () => await CloseViewAndFinishCountdownAsync());
        }

        public ICommand ContinueCommand { get; private set; }

        public override void Navigated(NavigationParameters navParams)
        {
            base.Navigated(navParams);

            if (navParams is null || !navParams.IsPushed())
            {
                return;
            }

            string time = navParams.GetValue(PARAM_TIME, string.Empty, false);
            if (!string.IsNullOrEmpty(time))
            {
                // Parsed with TimeSpan.Parse, so "00:01:30" gives 90 seconds. Without a time, the
                // countdown starts from zero.
                TimeCountDown = TimeSpan.Parse(time);
            }

            View.ImageName = navParams.GetValue(PARAM_IMAGE_NAME, string.Empty, false);
            View.Title = navParams.GetValue(PARAM_TITLE, string.Empty, false);
            // Used as a format string that receives the remaining time as argument {0}.
            message = navParams.GetValue(PARAM_MESSAGE, Strings.TryToAtTime, false);

            Func<Task> task = navParams.GetValue<Func<Task>>(PARAM_CONTINUE_FUNC, default, false);
            if (task != null)
            {
                continueFunc = task;
            }

            View.AcceptButtonText = navParams.GetValue<string>(PARAM_CONTINUE_TEXT, default, false) ?? Strings.AlertDefaultAcceptButtonText;

            // Not awaited, so Navigated returns while the countdown runs.
            _ = StartTimeCountdownAsync(Convert.ToInt32(TimeCountDown.TotalSeconds));
        }

        private async Task StartTimeCountdownAsync(int seconds)
        {
            // Example: for 90 seconds the deadline is 91 seconds away, and the loop refreshes
            // about once a second until at most one second remains, then pops. For 0 the loop is
            // skipped and the alert pops after about 100 ms.
            DateTime exp = DateTime.Now.AddSeconds(seconds + 1);
            TimeSpan time = exp.Subtract(DateTime.Now);
            View.Message = string.Format(message, time.ToHhMmSs());

            await Task.Delay(TimeSpan.FromMilliseconds(100));
            while (!tokenSource.Token.IsCancellationRequested && time.TotalSeconds > 1)
            {
                time = exp.Subtract(DateTime.Now);
                View.Message = string.Format(message, time.ToHhMmSs());

                await Task.Delay(TimeSpan.FromSeconds(1));
            }

            // Skipped after the continue command, so the view is not popped twice.
            if (!tokenSource.Token.IsCancellationRequested)
            {
                NavigationService.Pop();
            }
        }

        private async Task CloseViewAndFinishCountdownAsync()
        {
            tokenSource?.Cancel();

            if (continueFunc != null)
            {
                await continueFunc();
            }
            else
            {
                NavigationService.Pop();
            }
        }
    }
}
