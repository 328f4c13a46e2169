/*
 * Maps view model names to Android activities and starts or finishes them, keeping its own record
 * of which view model is showing. PushAsync and SetRootAsync both go through the private
 * PushAsync, which resolves the activity type, starts it with an animation chosen from the fades
 * and modals lists, records history and parameters, then waits on WalletApplication.NavigationTask
 * until the new view has loaded. PopAsync either closes the whole task or runs BackAsync, which
 * finishes the current activity and restores the previous view model from viewModelHistory.
 * IsNavigating is raised at the start of each move and dropped 500 ms after it completes, so
 * callers can ignore taps while a transition runs.
 */
using OBRIVIK.MOB.APP.WALLET.DROID.Activities;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.ViewModels;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using Android.Content;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Services
{
    public class NavigationService : INavigationService
    {
        #region Data
        
        /// <summary>
        /// View model to show after the next pop; always the last entry of viewModelHistory, or
        /// null when the history is empty.
        /// </summary>
        private string prevViewModelType;

        /// <summary>
        /// View models below the current one, oldest first.
        /// </summary>
        private readonly List<string> viewModelHistory = new List<string>();

        /// <summary>
        /// View model names whose pushes and pops use fade animations instead of slides.
        /// </summary>
        private readonly List<string> fades;

        /// <summary>
        /// View model names shown as sheets: pushed with a slide in from the bottom and popped with
        /// a slide out to the bottom.
        /// </summary>
        private readonly List<string> modals;
        #endregion

        #region Properties
        private static Activity CurrentActivity => WalletApplication.CurrentActivity;

        public NavigationParameters NavigationParameters { get; set; }

        public bool IsNavigating { get; set; }

        /// <summary>
        /// Last parameters pushed for each activity type on the stack. Being static, it is shared
        /// by all instances and replaced with an empty dictionary whenever a NavigationService is
        /// constructed.
        /// </summary>
        public static IDictionary<Type, NavigationParameters> NavParamsDic { get; private set; }

        /// <summary>
        /// Set on each push and restored from prevViewModelType once BackAsync completes.
        /// </summary>
        public string CurrentViewModelType { get; set; }

        #endregion

        #region Constructor

        public NavigationService()
        {
            fades = new List<string>
            {
                nameof(ErrorViewModel),
                nameof(AlertViewModel),
            };


            modals = new List<string>
            {
                nameof(CardConfigurationViewModel),
                nameof(ProductGroupFilterViewModel),
                nameof(EnrolledStoresViewModel),
                nameof(CvvViewModel),
                nameof(TutorialCarouselViewModel)
            };
            NavParamsDic = new Dictionary<Type, NavigationParameters>();
        }
        #endregion

        #region Methods

        public async Task PushAsync(string viewModelName, IDictionary<ushort, object> parameters)
        {
            await PushAsync(viewModelName, parameters, isRoot: false).ConfigureAwait(true);
        }

        public async Task SetRootAsync(string viewModelName, IDictionary<ushort, object> parameters)
        {
            await PushAsync(viewModelName, parameters, isRoot: true).ConfigureAwait(true);
        }

        /// <summary>
        /// Order matters: the completion source is replaced before the activity starts, so the new
        /// view completes this push rather than an earlier one, and the bookkeeping runs before the
        /// await, so the state already describes the new screen while it loads.
        /// </summary>
        private async Task PushAsync(string vmName, IDictionary<ushort, object> parameters, bool isRoot)
        {
            IsNavigating = true;
            var activityType = await GetActivityTypeAsync(vmName).ConfigureAwait(true);

            //Sets the result of the task by a hack so the navigation stack can wait to the View be loaded
            WalletApplication.NavigationTask = new TaskCompletionSource<bool>();

            StartActivity(activityType, isRoot, parameters, vmName);

            // A root push wipes the stack, the per-activity parameters and the history, so the new
            // activity becomes the only stack entry.
            if (isRoot)
            {
                WalletApplication.NavigationStack.Clear();
                NavParamsDic.Clear();
                viewModelHistory.Clear();
                prevViewModelType = null;
            }
            else
            {
                // Every earlier view model is kept, so CurrentViewModelType follows each pop.
                viewModelHistory.Add(CurrentViewModelType);
                // Example: root A, then pushes of B and C, gives history [A, B], prevViewModelType
                // B and current C; popping C restores B and leaves history [A].
                prevViewModelType = CurrentViewModelType;
            }

            WalletApplication.NavigationStack.Add(activityType);
            CurrentViewModelType = vmName;
            NavigationParameters = new NavigationParameters(parameters);

            // Dictionary.Add throws on an existing key, so a second push of the same activity type
            // first drops the old entry and the newest parameters win.
            if (NavParamsDic.ContainsKey(activityType))
            {
                NavParamsDic.Remove(activityType);
            }

            NavParamsDic.Add(activityType, NavigationParameters);

            // The push completes only after NavigationTask is completed elsewhere; IsNavigating
            // stays true until then and for 500 ms after.
            await WalletApplication.NavigationTask.Task.ConfigureAwait(true);
            _ = NavigationDelayAsync();//Don't await, just wait in background and set flag to false
        }

        /// <summary>
        /// Requires non-null parameters, since the Dictionary copy constructor throws on null.
        /// SetPopAnimation runs right after Finish, where Android expects
        /// OverridePendingTransition, and still sees the leaving view model because
        /// CurrentViewModelType is only restored after the await.
        /// </summary>
        private async Task BackAsync(IDictionary<ushort, object> parameters)
        {
            var dic = new Dictionary<ushort, object>(parameters);
            NavigationParameters = new NavigationParameters(NavigationType.POP, dic);

            WalletApplication.NavigationStack.Remove(CurrentActivity.GetType());

            NavParamsDic.Remove(CurrentActivity.GetType());

            //Sets the result of the task by a hack so the navigation stack can wait the activity be destroyed
            WalletApplication.NavigationTask = new TaskCompletionSource<bool>();

            CurrentActivity.Finish();
            SetPopAnimation(parameters);
            await WalletApplication.NavigationTask.Task.ConfigureAwait(true);

            // Restore the view model below, drop it from the history and expose the new top as the
            // next pop target; with an empty history prevViewModelType becomes null.
            CurrentViewModelType = prevViewModelType;
            if (viewModelHistory.Count > 0)
            {
                viewModelHistory.RemoveAt(viewModelHistory.Count - 1);
            }
            prevViewModelType = viewModelHistory.Count > 0 ? viewModelHistory[viewModelHistory.Count - 1] : null;
            _ = NavigationDelayAsync();//Don't await, just wait in background and set flag to false
        }

        /// <summary>
        /// Goes to previous viewmodel
        /// </summary>
        public async Task PopAsync(IDictionary<ushort, object> parameters)
        {
            // When OnlyOne() holds for the stack, FinishAffinity closes this activity and any
            // below it in the same task instead of popping.
            IsNavigating = true;
            if (WalletApplication.NavigationStack.OnlyOne())
            {
                CurrentActivity.FinishAffinity();
            }
            else
            {
                await BackAsync(parameters).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Replaces each "ViewModel" with "Activity" and prefixes the assembly name of BaseActivity
        /// plus ".Activities.", e.g. "LoginViewModel" becomes
        /// "&lt;assembly&gt;.Activities.LoginActivity". Type.GetType returns null when no such type
        /// exists.
        /// </summary>
        private static async Task<Type> GetActivityTypeAsync(string vmName)
        {
            var tcs = new TaskCompletionSource<Type>();
            _ = Task.Run(() =>
             {
                 var activityName = vmName.Replace("ViewModel", "Activity", StringComparison.Ordinal);
                 var activityAssembly = typeof(BaseActivity<BaseViewModel>).Assembly;
                 tcs.SetResult(Type.GetType($"{activityAssembly.GetName().Name}.Activities.{activityName}"));
             });

            return await tcs.Task.ConfigureAwait(true);
        }

        /// <summary>
        /// Fire-and-forget: the intent is built and started on a pool thread, so PushAsync moves on
        /// before the activity actually starts. Fade is checked first, then the modal sheet, then
        /// the default slide.
        /// </summary>
        private void StartActivity(Type activityType, bool isRoot, IDictionary<ushort, object> parameters, string vmName)
        {
            _ = Task.Run(() =>
            {
                Intent intent = new Intent(CurrentActivity, activityType);
                int enterAnimation, exitAnimation;

                if (IsFadePush(activityType, isRoot, parameters, vmName))
                {
                    enterAnimation = Resource.Animation.fade_in;
                    exitAnimation = Resource.Animation.fade_out;
                }
                else if (modals.Exists(x => x == vmName))
                {
                    enterAnimation = Resource.Animation.slide_in_bottom;
                    exitAnimation = Resource.Animation.none;
                }
                else
                {
                    enterAnimation = Resource.Animation.slide_in_left;
                    exitAnimation = Resource.Animation.slide_out_right;
                }

                ActivityOptions options = ActivityOptions.MakeCustomAnimation(CurrentActivity, enterAnimation, exitAnimation);
                CurrentActivity.StartActivity(intent, options.ToBundle());
            });
        }

        /// <summary>
        /// LoginActivity fades whenever the parameters carry PARAM_FORCE_PUSH or PARAM_IS_LOCK;
        /// otherwise fades are used for root pushes and for names in fades. Null parameters count
        /// as neither key present.
        /// </summary>
        private bool IsFadePush(Type activityType, bool isRoot, IDictionary<ushort, object> parameters, string vmName)
        {
            if (activityType == typeof(LoginActivity) &&
                ((parameters?.ContainsKey(LauncherViewModel.PARAM_FORCE_PUSH) ?? default) ||
                (parameters?.ContainsKey(LoginViewModel.PARAM_IS_LOCK) ?? default)))
            {
                return true;
            }
            return isRoot || fades.Exists(x => x == vmName);
        }

        /// <summary>
        /// Picks the closing transition for CurrentViewModelType, still the view model being left:
        /// the lock-screen login (LoginViewModel popped with PARAM_IS_LOCK) and fades fade out,
        /// modals slide down, others use slide_in_right and slide_out_left.
        /// </summary>
        private void SetPopAnimation(IDictionary<ushort, object> parameters)
        {
            int enterAnimation, exitAnimation;

            var lockLogin = false;
            if (CurrentViewModelType == nameof(LoginViewModel) && (parameters?.ContainsKey(LoginViewModel.PARAM_IS_LOCK) ?? default))
            {
                lockLogin = true;
            }

            if (lockLogin || fades.Exists(x => x == CurrentViewModelType))
            {
                enterAnimation = Resource.Animation.none;
                exitAnimation = Resource.Animation.fade_out;
            }
            else if (modals.Exists(x => x == CurrentViewModelType))
            {
                enterAnimation = Resource.Animation.none;
                exitAnimation = Resource.Animation.slide_out_bottom;
            }
            else
            {
                enterAnimation = Resource.Animation.slide_in_right;
                exitAnimation = Resource.Animation.slide_out_left;
            }

            CurrentActivity.OverridePendingTransition(enterAnimation, exitAnimation);
        }

        /// <summary>
        /// Both callers start this without awaiting it.
        /// </summary>
        private async Task NavigationDelayAsync()
        {
            //Delay to avoid multiple navigations on screens
            //It doesn't affect UI or user experience
            await Task.Delay(500).ConfigureAwait(true);
            IsNavigating = false;
        }

        #endregion
    }
}
