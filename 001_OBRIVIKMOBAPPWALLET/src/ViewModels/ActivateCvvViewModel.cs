/*
 * Drives the screen where the user re-enters a card's number, expiry and CVV to activate it. When
 * the screen is pushed, Navigated stores the card. The request command runs ActivateCvvAsync,
 * which checks the fields against that card, calls EnrollmentApiService.EnrollAsync and branches
 * on the returned error code. Error code 2209 starts the two-factor round trip: RequestCodeAsync
 * pushes ConfirmSecureCodeViewModel, whose callback pops back here with the code under
 * PARAM_2FA_CODE. Navigated then runs the enrollment again with that code. On success the card is
 * marked enrolled and cached. Lockout codes end in an alert built by OnCvvBlocked.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Models.Dtos;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.ViewModels
{
    public class ActivateCvvViewModel : BaseViewModel
    {
        #region [Constants]
        /// <summary>
        /// Keys into NavigationParameters: the card comes in on push, and the code and back request
        /// come in when another screen pops back here.
        /// </summary>
        public static readonly ushort PARAM_CARD = 0;
        public static readonly ushort PARAM_2FA_CODE = 1;
        public static readonly ushort PARAM_BACK = 2;

        /// <summary>
        /// Backend error codes compared against response.GetErrorCode() to choose the outcome of an
        /// enrollment attempt.
        /// </summary>
        const string ERROR_CODE_2FA = "2209";
        const string ERROR_CODE_INTENTO_N = "2212";
        const string ERROR_CODE_INTENTOS_EXCEDIDOS = "2211";
        const string ERROR_CODE_CUENTA_BLOQUEADA = "2210";
        const ushort JUNUARY = 1;
        const ushort DECEMBER = 12;
        /// <summary>
        /// CENTURY turns a two-digit expiry year into a full year. CVV_LENGTH is the exact length
        /// required for the CVV.
        /// </summary>
        const ushort CENTURY = 100,
                     CVV_LENGTH = 3;
        #endregion

        #region [Properties]
        public IActivateCvvView View { get; set; }

        /// <summary>
        /// Set only in Navigated on push. ValidateFields and ActivateCvvAsync dereference it, so
        /// this screen must be pushed with PARAM_CARD.
        /// </summary>
        CardDto card;
        public ICommand FieldsChangedCommand { get; private set; }

        public ICommand ShowCvvInfoCommand { get; private set; }

        public ICommand OnRequestCodeClicked { get; private set; }
        #endregion

        #region [Ctor]

        public ActivateCvvViewModel()
        {
            FieldsChangedCommand = new Command(OnFieldsChanged);

            ShowCvvInfoCommand = new Command(async () => await ShowCvvInfoAsync());

            // The button starts an attempt without a code; a code is sent only after the
            // two-factor round trip.
            OnRequestCodeClicked = new Command(async () => await ActivateCvvAsync());
        }
        #endregion

        #region [Base Overrides]

        public override void OnViewLoaded()
        {
            base.OnViewLoaded();

            View.ShowMessage(GetDefaultMessage());

            // Sets the initial state of the request button from whatever the fields already hold.
            OnFieldsChanged();
        }
        public override void Navigated(NavigationParameters navParams)
        {
            base.Navigated(navParams);

            // A push carries the card. Every other Navigated call means a later screen popped back
            // here.
            if (navParams.IsPushed())
            {
                card = navParams?.GetValue<CardDto>(PARAM_CARD);
            }
            else
            {
                // If a popped screen returned a card under CardDetailViewModel.PARAM_GO_TO_CVV,
                // this screen pops too and hands the card one step further back under the same
                // key.
                CardDto fromIncorrectCvv = navParams?.GetValue<CardDto>(CardDetailViewModel.PARAM_GO_TO_CVV);

                if (fromIncorrectCvv != null)
                {
                    NavigationService.Pop(CardDetailViewModel.PARAM_GO_TO_CVV, fromIncorrectCvv);
                }

                // The code is placed here by the validateCodeFn callback built in
                // RequestCodeAsync. The enrollment is resubmitted with it; Navigated does not wait
                // for the call to finish.
                string code = navParams?.GetValue<string>(PARAM_2FA_CODE);

                if (code != null && !string.IsNullOrEmpty(code))
                {
                    ActivateCvvAsync(code).GetAwaiter();
                }
                // The presence of PARAM_BACK means the returning screen asked for this one to
                // close as well.
                if (navParams?.ContainsKey(PARAM_BACK) == true)
                {
                    NavigationService.Pop();
                }
            }

        }
        #endregion

        #region [View Invokes]

        /// <summary>
        /// Shows the cvv Information.
        /// </summary>
        public async static Task ShowCvvInfoAsync()
        {
            AnalyticsService.ActivateCvvdCvvInfoButtonTapEvent();

            await HudService.ShowImageWithExplanationAsync("cvv_image", Strings.ActivateCvvViewCvvExplanation, Strings.ActivateCvvViewCvvContinue);
        }
        #endregion

        #region [Methods]
        /// <summary>
        /// A first attempt carries no two-factor code.
        /// </summary>
        private async Task ActivateCvvAsync()
        {
            await ActivateCvvAsync(null);
        }

        /// <summary>
        /// Sends one enrollment attempt, optionally with a two-factor code, and routes the result.
        /// Each lockout branch returns after pushing its alert.
        /// </summary>
        private async Task ActivateCvvAsync(string code)
        {
            // Invalid data shows an alert and disables the button. It is enabled again only when
            // OnFieldsChanged runs after a field edit.
            if (!ValidateFields())
            {
                await HudService.ShowAlertAsync(Strings.ActivateCvvIncorrectData);
                View.CanRequestCode = false;
                return;
            }

            View.ShowMessage(GetDefaultMessage());

            await HudService.ShowProgressAsync();

            // The card number is sent without spaces. The expiry is month followed by year as
            // typed, so "07" and "27" become "0727". The product enum is sent as its int value.
            ApiResponse<EnrollmentDto> response = await EnrollmentApiService.EnrollAsync(
                                                                                 View.CardNumber.RemoveSpaces(),
                                                                                 View.ExpirationMonth + View.ExpirationYear,
                                                                                 View.Cvv,
                                                                                 code,
                                                                                  (int)card.Product, cancellationTokenSource);

            await HudService.HideProgressAsync();

            if (response.IsSuccess())// enrolled account, change status on session and go
            {
                AnalyticsService.ActivateCvvdResultSuccessfulEvent();

                // Reuses the card's existing enrollment object or creates one, then marks it
                // Enrolled. The updated card is written to the cache before moving on.
                EnrollmentDto enrollmentDto = card.Enrollment ?? new EnrollmentDto();
                enrollmentDto.Status = EnrollmentStatus.Enrolled;

                card.Enrollment = enrollmentDto;

                await Cache.SetCardAsync(new Cache<CardDto>(card));

                await NavigationService.PushAsync(nameof(FinishedCvvViewModel), FinishedCvvViewModel.PARAM_CARD, card);
            }
            else if (response.GetErrorCode() == ERROR_CODE_2FA)
            {
                // 2209 means the backend requires a second factor, so a code is requested and the
                // attempt is repeated later from Navigated.
                await RequestCodeAsync();
            }
            else if (response.GetErrorCode() == ERROR_CODE_INTENTO_N)
            {
                AnalyticsService.ActivateCvvdFailedByIncorrectDataEvent();

                await HudService.ShowAlertAsync(response.GetErrorMessage());
            }
            else if (response.GetErrorCode() == ERROR_CODE_INTENTOS_EXCEDIDOS)
            {
                // 2211 (attempts exceeded) shows the alert but keeps the session. 2210 below shows
                // it and closes the session.
                await OnCvvBlocked(response.GetErrorMessage(),false);
                return;
            }
            else if (response.GetErrorCode() == ERROR_CODE_CUENTA_BLOQUEADA)
            {
                await OnCvvBlocked(response.GetErrorMessage(), true);
                return;
            }
            else
            {
                // Any other failure goes to HandleErrorAsync, whose retry repeats this same call
                // with the same code.
                await HandleErrorAsync(response, async () => await ActivateCvvAsync(code));
            }
        }
        /// <summary>
        /// Asks the backend to send a CVV-activation secure code for the session user's email, then
        /// branches on the response. Success opens the code-entry screen. LockedUser shows an alert
        /// with the lock time. ReintentsUserTimeRemaining shows a countdown alert. Anything else is
        /// handled with a retry of this method.
        /// </summary>
        public async Task RequestCodeAsync()
        {
            await HudService.ShowProgressAsync();

            UserDto user = new UserDto
            {
                Email = SessionService.User.Email
            };

            var response = await UserApiService.RetrieveSecureCodeAsync(user, TwoFactorAuthCodeType.CvvActivation, cancellationTokenSource);

            await HudService.HideProgressAsync();

            if (response.IsSuccess())
            {
                // Called by the confirm screen with the entered code. It pops back here and passes
                // the code under PARAM_2FA_CODE, which Navigated picks up.
                Func<UserDto, Task> validateCodeFn = async (UserDto dto) =>
                {
                    await NavigationService.PopAsync(PARAM_2FA_CODE, dto.CodePassword);
                };

                await NavigationService.PushAsync(nameof(ConfirmSecureCodeViewModel), new Dictionary<ushort, object>
                    {
                        { ConfirmSecureCodeViewModel.VALIDATE_CODE_FN, validateCodeFn },
                        { ConfirmSecureCodeViewModel.CODE_TYPE_PARAM, TwoFactorAuthCodeType.CvvActivation },
                        { ConfirmSecureCodeViewModel.TITLE_PARAM, Strings.AlertCvvSendCodeTitle },
                        { ConfirmSecureCodeViewModel.USER_PARAM , user },
                    });
            }
            else if (response?.Code == TwoFactorAuthErrorType.LockedUser.ToString())
            {
                // The alert's continue action only pops the alert.
                Func<Task> actionDownloadApk = () => NavigationService.PopAsync();

                await NavigationService.PushAsync(nameof(AlertViewModel), new Dictionary<ushort, object>
                    {
                        { AlertViewModel.PARAM_TITLE, Strings.BlockingByExcessCode },
                        { AlertViewModel.PARAM_MESSAGE, string.Format(Strings.TryTo24Hours, response?.Result.TimeLocked)},
                        { AlertViewModel.PARAM_IMAGE_NAME, "alert_clock" },
                        { AlertViewModel.PARAM_CONTINUE_TEXT, Strings.OpenExternalSiteBackButton },
                        { AlertViewModel.PARAM_CONTINUE_FUNC, actionDownloadApk }
                    });
            }
            else if (response?.Code == TwoFactorAuthErrorType.ReintentsUserTimeRemaining.ToString())
            {
                await response.ShowAlertWithTimmerAsync();
            }
            else
            {
                await HandleErrorAsync(response, async () => await RequestCodeAsync(), false);
            }
        }

        /// <summary>
        /// Shows the blocked-CVV alert. With closeSession true, dismissing it ends the session,
        /// logs out of Intercom and resets the root to the launcher with an empty email under
        /// LoginViewModel.PARAM_EMAIL. With false, dismissing it only pops the alert.
        /// </summary>
        private async static Task OnCvvBlocked(string msg, bool closeSession)
        {
            Func<Task> dismiss = async () =>
            {
                if (closeSession)
                {
                    SessionService.CloseSession();
                    IntercomService.Logout();
                    await NavigationService.SetRootAsync(nameof(LauncherViewModel), LoginViewModel.PARAM_EMAIL, string.Empty);
                }
                else
                {
                    await NavigationService.PopAsync();
                }
            };

            // Hides any progress indicator still showing before the alert is pushed.
            await HudService.HideProgressAsync();

            await NavigationService.PushAsync(nameof(AlertViewModel), new Dictionary<ushort, object>
            {
                { AlertViewModel.PARAM_TITLE, Strings.AlertCvvLockTitle },
                { AlertViewModel.PARAM_MESSAGE, msg },
                { AlertViewModel.PARAM_IMAGE_NAME, "alert_clock" },
                { AlertViewModel.PARAM_CONTINUE_FUNC, dismiss },
                { AlertViewModel.PARAM_CONTINUE_TEXT, Strings.CancellationFolioAlertButton }
            });
        }

        void OnFieldsChanged()
        {
            View.ShowMessage(GetDefaultMessage());

            // The button depends only on all four fields being non-empty. Format and match checks
            // happen later in ValidateFields.
            View.CanRequestCode = !string.IsNullOrEmpty(View.CardNumber) && !string.IsNullOrEmpty(View.ExpirationMonth) && !string.IsNullOrEmpty(View.ExpirationYear) && !string.IsNullOrEmpty(View.Cvv);
        }

        /// <summary>
        /// The month must be from 1 to 12 and not in the past for the current year. For example, in
        /// June 2025, "05"/"25" gives 2025 with month 5, which is before 6, so it fails; "05"/"26"
        /// passes. Unparsable text parses to 0 and fails the range check.
        /// </summary>
        bool ValidateExpirationMonth()
        {
            bool correct = false;

            if (View.ExpirationMonth.Length > 0)
            {
                _ = int.TryParse(View.ExpirationMonth, out int month);
                if (month >= JUNUARY && month <= DECEMBER)
                {
                    _ = int.TryParse(View.ExpirationYear, out int year);
                    correct = GetWholeYear(year) != DateTime.Now.Year || month >= DateTime.Now.Month ? true : false;
                }
            }

            return correct;
        }

        /// <summary>
        /// An unparsable year becomes 0, which maps to the first year of the current century (2000
        /// in 2025) and fails unless that is the current year.
        /// </summary>
        bool ValidateExpirationYear()
        {
            _ = int.TryParse(View.ExpirationYear, out int year);

            return GetWholeYear(year) >= DateTime.Now.Year ? true : false;
        }

        /// <summary>
        /// Adds the current century's first year to a two-digit year. In 2025 that base is 2025 -
        /// 25 = 2000, so 27 becomes 2027.
        /// </summary>
        static int GetWholeYear(int year)
        {
            int strDate = DateTime.Now.Year - (DateTime.Now.Year % CENTURY);
            return year + strDate;
        }

        bool ValidateFields()
        {
            // Valid only when the typed number, without spaces, equals the stored card number
            // exactly, month and year pass their checks, and the CVV without spaces is exactly
            // three characters long.
            if (View.CardNumber.RemoveSpaces() == card.Number && ValidateExpirationMonth() && ValidateExpirationYear() && View.Cvv.RemoveSpaces().Length == CVV_LENGTH)
            {
                return true;
            }
            return false;
        }

        static string GetDefaultMessage()
        {
            string hiddenEmail = Regex.Replace(SessionService.User.Email, @"(?<=[\w]{1})[\w-\._\+%]*(?=[\w]{1}@)", m => new string('*', m.Length));

            // The message is built as an HTML page with a centered paragraph in Montserrat at
            // 16px, colored with ColorsService.Primary after a '#'.
            return "<html><head>" +
                            "<link href='https://fonts.googleapis.com/css?family=Montserrat' rel='stylesheet'>" +
                            "<style>" +
                            "body{" +
                            "font-family: 'Montserrat';" +
                            "font-size: 16px;" +
                            "}" +
                            "</style></head><body>" +
                            "<p " +
                            "style=\"text-align: center;" +
                            "background: transparent;" +
                            "color: #" + ColorsService.Primary + ";" +
                            "font-weight: 100;" +
                            "\">" +
                            string.Format(Strings.ActivateCvvViewInfoFormat, hiddenEmail) +
                            "</p></body></html>";
        }
        #endregion
    }
}
