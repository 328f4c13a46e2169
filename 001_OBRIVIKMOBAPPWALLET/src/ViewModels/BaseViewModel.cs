/*
 * Shared base for screen view models. It gives subclasses static access to app services through
 * ServiceLocator, a default back command, a per-instance cancellation token source, and a table
 * that maps API failure types to error-screen pushes carrying a retry action. Views call
 * OnViewLoaded, OnViewAppearing, OnViewDisappearing and Navigated, which subclasses override. The
 * card and secure-code helpers share one pattern: show progress, call an API with
 * cancellationTokenSource, then either continue on success or pass the response to
 * HandleErrorAsync with a lambda that repeats the call. The location and GPS flows wait on a
 * TaskCompletionSource until an alert callback completes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.ViewModels
{
    public class BaseViewModel : IDisposable
    {
        /// <summary>
        /// Navigation parameter key. CheckIfAskReview requests an in-app review only when this key
        /// maps to true.
        /// </summary>
        public static readonly ushort PARAM_ASK_FOR_REVIEW = 10;
        /// <summary>
        /// OnViewAppearing matches these types exactly, so a subclass of a listed type does not
        /// match. Listed screens are not popped when the notifications view is flagged.
        /// </summary>
        private readonly List<Type> ignoreNotificationsVmTypes;
        /// <summary>
        /// Each handled failure type maps to a handler that pushes ErrorViewModel with an image, a
        /// message and the caller's retry action. The whole table is passed to
        /// ApiResponse.HandleErrorAsync, and because it is protected, subclasses can add or replace
        /// entries.
        /// </summary>
        protected readonly Dictionary<ApiResponseType, Func<ApiResponse, Action, Task>> errorHandledDictionary;

        /// <summary>
        /// Each service property calls ServiceLocator.Get on every access instead of keeping a
        /// reference, so whatever the locator returns at that moment is used.
        /// </summary>
        protected static INavigationService NavigationService => ServiceLocator.Get<INavigationService>();
        protected static IHudService HudService => ServiceLocator.Get<IHudService>();
        protected static IStringsService Strings => ServiceLocator.Get<IStringsService>();
        protected static IUserApiService UserApiService => ServiceLocator.Get<IUserApiService>();
        protected static ISessionService SessionService => ServiceLocator.Get<ISessionService>();
        protected static IProductApiService ProductApiService => ServiceLocator.Get<IProductApiService>();
        protected static IGeneralService GeneralService => ServiceLocator.Get<IGeneralService>();
        protected static ICardApiService CardApiService => ServiceLocator.Get<ICardApiService>();
        protected static ICacheService Cache => ServiceLocator.Get<ICacheService>();
        protected static IColorsService ColorsService => ServiceLocator.Get<IColorsService>();
        protected static IEnvironmentService Environment => ServiceLocator.Get<IEnvironmentService>();
        protected static IEnrollmentApiService EnrollmentApiService => ServiceLocator.Get<IEnrollmentApiService>();
        protected static IDevicePermissionService DevicePermissionService => ServiceLocator.Get<IDevicePermissionService>();
        protected static IDeviceSensorService DeviceSensorService => ServiceLocator.Get<IDeviceSensorService>();
        protected static IAnalyticsService AnalyticsService => ServiceLocator.Get<IAnalyticsService>();
        protected static IRemoteNotificationService NotificationService => ServiceLocator.Get<IRemoteNotificationService>();
        protected static IIntercomService IntercomService => ServiceLocator.Get<IIntercomService>();

        public IView? View { get; set; }
        public ICommand OnBackCommand { get; protected set; }
        /// <summary>
        /// Every API call made in this class receives this source. Dispose disposes it and sets it
        /// to null.
        /// </summary>
        protected CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

        public BaseViewModel()
        {
            // The default back behaviour pops one page. Subclasses such as CancelAccountViewModel
            // replace this command.
            OnBackCommand = new Command(() => NavigationService.Pop());
            errorHandledDictionary = new()
            {
                {
                    ApiResponseType.NoInternet, async (response, action) => await NavigationService.PushAsync(
                        nameof(ErrorViewModel),
                        new()
                        {
                            { ErrorViewModel.PARAM_IMAGE_NAME, "error_no_internet" },
                            { ErrorViewModel.PARAM_TEXT, Strings.ErrorViewNoNetworkError },
                            { ErrorViewModel.PARAM_RETRY, action }
                        }
                    )
                },
                {
                    ApiResponseType.InternalServerError, async (response, action) => await NavigationService.PushAsync(
                        nameof(ErrorViewModel),
                        new()
                        {
                            { ErrorViewModel.PARAM_IMAGE_NAME, "error_no_server_v2" },
                            { ErrorViewModel.PARAM_TEXT, Strings.ErrorViewNoServerError },
                            { ErrorViewModel.PARAM_RETRY, action }
                        }
                    )
                },
                {
                    ApiResponseType.IncorrectDataError, async (response, action) => await NavigationService.PushAsync(
                        nameof(ErrorViewModel),
                        new()
                        {
                            { ErrorViewModel.PARAM_IMAGE_NAME, "error_invalid_data" },
                            { ErrorViewModel.PARAM_TEXT, Strings.ErrorViewInvalidData },
                            { ErrorViewModel.PARAM_RETRY, action }
                        }
                    )
                }
            };

            ignoreNotificationsVmTypes = new()
            {
                typeof(LauncherViewModel),
                typeof(LoginViewModel),
                typeof(PasswordRecoveryViewModel),
                typeof(RegisterPersonalSectionViewModel),
                typeof(RegisterEmailSectionViewModel),
                typeof(RegisterPasswordSectionViewModel),
                typeof(HomeViewModel),
                typeof(NotificationsViewModel)
            };
        }

        public virtual void OnViewLoaded()
        {
            // Reports this instance to analytics as the current screen once its view has loaded.
            AnalyticsService.SetCurrentScreen(this);
        }

        public virtual void OnViewAppearing()
        {
            // Native notifications are hidden whenever any screen appears. The callback may be
            // unset, hence the null-conditional invoke.
            NotificationService.HideNativeNotifications?.Invoke();
            // When the notification service flags its view, appearing on any screen not listed in
            // ignoreNotificationsVmTypes pops a page. The pop is started without being awaited, so
            // this method returns before it finishes.
            if (NotificationService.ShowNotificationsView && !ignoreNotificationsVmTypes.Any(x => x == GetType()))
            {
                NavigationService.PopAsync().GetAwaiter();
            }
        }

        public virtual void OnViewDisappearing()
        {
        }

        public virtual void Navigated(NavigationParameters navParams)
        {
        }

        public async Task HandleErrorAsync(ApiResponse apiResponse, Action retryAction)
        {
            // Overload for calls made inside a user session; it forwards inSession as true.
            await HandleErrorAsync(apiResponse, retryAction, true);
        }

        public async Task HandleErrorAsync(ApiResponse apiResponse, Action retryAction, bool inSession)
        {
            // The response handles the error itself, receiving the retry action, the session flag
            // and this instance's handler table.
            await apiResponse.HandleErrorAsync(retryAction, inSession, errorHandledDictionary);
        }

        public static bool CanGetLocation()
        {
            // True only when location permission is granted and GPS is active; if either is
            // missing the result is false.
            return DevicePermissionService.IsGranted(DevicePermission.Location) && DeviceSensorService.IsActive(DeviceSensor.Gps);
        }

        /// <summary>
        /// If permission is granted but GPS is off, the user is asked to turn on GPS. Without
        /// permission, the user is asked for permission, which may lead on to the GPS prompt. With
        /// permission granted and GPS on, nothing happens.
        /// </summary>
        public static async Task RunLocationPermisionFlowAsync()
        {
            if (DevicePermissionService.IsGranted(DevicePermission.Location))
            {
                if (!DeviceSensorService.IsActive(DeviceSensor.Gps))
                {
                    await RequestActivateGpsAsync();
                }
            }
            else
            {
                await RequestLocationPermissionAsync();
            }
        }

        private static async Task RequestLocationPermissionAsync()
        {
            // Whichever alert callback runs completes this source, so the awaiting caller resumes
            // only after the alert has been handled. Both callbacks set the result to false.
            var tcs = new TaskCompletionSource<bool>();

            Func<Task> acceptFunc = async () =>
            {
                await DevicePermissionService.RequestAsync(DevicePermission.Location);
                await NavigationService.PopAsync();

                // Permission is checked again after the request because the user may have declined
                // it. Only a granted permission with GPS off leads to the GPS alert, which is
                // awaited before tcs completes.
                if (DevicePermissionService.IsGranted(DevicePermission.Location) && !DeviceSensorService.IsActive(DeviceSensor.Gps))
                {
                    await RequestActivateGpsAsync();
                }

                tcs.SetResult(false);
            };

            Func<Task> cancelFunc = async () =>
            {
                await NavigationService.PopAsync();
                tcs.SetResult(false);
            };

            var navParams = new Dictionary<ushort, object>
            {
                { AlertViewModel.PARAM_IMAGE_NAME, "alert_location" },
                { AlertViewModel.PARAM_TITLE, Strings.AlertLocationTitle },
                { AlertViewModel.PARAM_MESSAGE, Strings.AlertLocationMessage },
                { AlertViewModel.PARAM_CONTINUE_TEXT, Strings.AlertLocationAcceptButton },
                { AlertViewModel.PARAM_CONTINUE_FUNC, acceptFunc },
                { AlertViewModel.PARAM_CANCEL_TEXT, Strings.AlertLocationCancelButton }
            };
            // The cancel callback is supplied only if location was requested before. On the first
            // request the alert gets only acceptFunc, so of the two callbacks only acceptFunc
            // reaches tcs.
            if (DevicePermissionService.IsLocationRequested)
            {
                navParams.Add(AlertViewModel.PARAM_CANCEL_FUNC, cancelFunc);
            }

            // This flag is set before the alert is shown, so every later call includes the cancel
            // callback.
            DevicePermissionService.IsLocationRequested = true;

            await NavigationService.PushAsync(nameof(AlertViewModel), navParams);
            await tcs.Task;
        }

        private static async Task RequestActivateGpsAsync()
        {
            // Uses the same wait pattern as the location request, but here both the accept and
            // cancel callbacks are always supplied.
            var tcs = new TaskCompletionSource<bool>();

            Func<Task> acceptPressFunc = async () =>
            {
                // The activation request is awaited before the alert is popped and tcs completes.
                await DeviceSensorService.RequestActivateAsync(DeviceSensor.Gps);
                await NavigationService.PopAsync();

                tcs.SetResult(false);
            };

            Func<Task> cancelFunc = async () =>
            {
                await NavigationService.PopAsync();
                tcs.SetResult(false);
            };

            await NavigationService.PushAsync(nameof(AlertViewModel), new()
            {
                { AlertViewModel.PARAM_IMAGE_NAME, "alert_settings" },
                { AlertViewModel.PARAM_TITLE, Strings.AlertGpsTitle },
                { AlertViewModel.PARAM_MESSAGE, Strings.AlertGpsMessage },
                { AlertViewModel.PARAM_CONTINUE_TEXT, Strings.AlertGpsAcceptButton },
                { AlertViewModel.PARAM_CONTINUE_FUNC, acceptPressFunc },
                { AlertViewModel.PARAM_CANCEL_TEXT, Strings.AlertGpsCancelButton },
                { AlertViewModel.PARAM_CANCEL_FUNC, cancelFunc }
            });

            await tcs.Task;
        }

        public static void RequestReviewInApp()
        {
            ServiceLocator.Get<IAppStoreService>().RequestReviewInApp();
        }

        public static void CheckIfAskReview(NavigationParameters navParams)
        {
            // A null navParams makes the comparison null rather than true, so no review is
            // requested.
            if (navParams?.GetBool(PARAM_ASK_FOR_REVIEW) == true)
            {
                RequestReviewInApp();
            }
        }

        public virtual void Dispose()
        {
            // The field is null after a first Dispose, so repeated calls do nothing.
            if (cancellationTokenSource != null)
            {
                cancellationTokenSource.Dispose();
                cancellationTokenSource = null;
            }
        }

        public async Task OnEComponentOptionClickedAsync(CardDto card)
        {
            // A card that is not active only gets an alert, returning before any progress
            // indicator or API call.
            if (card.Status != CardStatus.Active)
            {
                await ServiceLocator.Get<IHudService>().ShowAlertAsync(string.Empty, Strings.EcomponentInactiveCardAlert, Strings.EcomponentInactiveCardAlertButton);
                return;
            }

            await HudService.ShowProgressAsync();

            var response = await ServiceLocator.Get<ICardApiService>().GenerateEcomponentUriAsync(card, cancellationTokenSource);
            // On success, response.Result becomes the web view URI and back navigation inside the
            // web view is turned off. On failure, the retry runs this whole method again,
            // including the status check.
            if (response.IsSuccess())
            {
                await HudService.HideProgressAsync();

                var webParam = new Dictionary<ushort, object>
                {
                    { WebViewViewModel.PARAM_TITLE, Strings.CardDetailTitle },
                    { WebViewViewModel.PARAM_URI, response.Result },
                    { WebViewViewModel.PARAM_CAN_GO_BACK, false }
                };

                await NavigationService.PushAsync(nameof(WebViewViewModel), webParam);
            }
            else
            {
                await HandleErrorAsync(response, async () => await OnEComponentOptionClickedAsync(card));
            }
        }

        protected async Task RemoveCardQuestionAsync(CardDto card, Action onSuccess)
        {
            // Removal runs only when the user confirms the question. Confirming and cancelling
            // each log an analytics event with the card.
            if (await HudService.ShowQuestionAsync(Strings.CardConfigRemoveCardQuestion, Strings.CardConfigRemoveCardDescription, "ic_remove_card", Strings.CardConfigRemoveCardContinue, Strings.CardConfigRemoveCardCancel))
            {
                AnalyticsService.RemoveCardConfirmEvent(card);
                await RemoveCardAsync(card, onSuccess);
            }
            else
            {
                AnalyticsService.RemoveCardCancelEvent(card);
            }
        }

        private async Task RemoveCardAsync(CardDto card, Action onSuccess)
        {
            await HudService.ShowProgressAsync();

            // Removal goes through the card itself. On success, onSuccess runs after the success
            // message; on failure, the retry repeats the removal without asking the question
            // again.
            var response = await card.RemoveAsync(cancellationTokenSource);

            if (response.IsSuccess())
            {
                await HudService.HideProgressAsync();
                await HudService.ShowSuccessAsync(Strings.CardConfigurationViewCardRemoved);
                onSuccess?.Invoke();
            }
            else
            {
                await HandleErrorAsync(response, async () => await RemoveCardAsync(card, onSuccess));
            }

            // Progress is hidden again after either branch, so the indicator ends hidden whatever
            // the response was.
            await HudService.HideProgressAsync();
        }

        protected async Task RetrieveSecureCodeAsync(string email, TwoFactorAuthCodeType type, Action<UserDto>? onSuccess)
        {
            // Only the email is set on the user sent to the API.
            var user = new UserDto() { Email = email };
            await RetrieveSecureCodeAsync(user, type, onSuccess);
        }

        protected async Task RetrieveSecureCodeAsync(UserDto user, TwoFactorAuthCodeType type, Action<UserDto>? onSuccess)
        {
            await HudService.ShowProgressAsync();

            var response = await UserApiService.RetrieveUserSecureCodeAsync(user, type, cancellationTokenSource);
            // A null or non-numeric Code leaves code at 0. The value is only consulted after the
            // success check fails.
            int.TryParse(response?.Code, out var code);

            // On success, onSuccess receives the user from the result, which is null when Result
            // or User is absent.
            if (response.IsSuccess())
            {
                await HudService.HideProgressAsync();
                onSuccess?.Invoke(response?.Result?.User);
            }
            else if (code == (int)ErrorCodePassword.ErrorCodeTiedGenerateDay)
            {
                // The two lock codes below show dedicated alerts, a 24-hour one and a timer one.
                // Both bypass HandleErrorAsync and offer no retry.
                await HudService.HideProgressAsync();
                await response?.ShowAlert24hLockedAsync();
            }
            else if (code == (int)ErrorCodePassword.ErrorCodeLockedTime)
            {
                await HudService.HideProgressAsync();
                await response?.ShowAlertWithTimmerAsync();
            }
            else
            {
                // Other failures go to the generic handler with inSession false. The retry repeats
                // the request with the same user and code type.
                await HandleErrorAsync(response, async () => await RetrieveSecureCodeAsync(user, type, onSuccess), false);
            }
        }
    }
}
