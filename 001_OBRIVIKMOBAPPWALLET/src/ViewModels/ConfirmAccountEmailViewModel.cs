/*
 * Asks the signed-in user to retype the account email before a two-factor code is requested for an
 * action chosen by the calling screen. Navigated takes from the caller a success callback, a code
 * type and a title. OnViewLoaded sets a validator comparing the entry with the session email.
 * GetSecureCode requests the code for the session user and, after an alert, opens the secure-code
 * screen. The caller's callback is forwarded to that screen unchanged.
 */
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Models.Dtos;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.Views;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;

namespace OBRIVIK.MOB.APP.WALLET.ViewModels
{
    public class ConfirmAccountEmailViewModel : BaseViewModel
    {
        #region public Properties

        public IConfirmAccountEmailView View { get; set; }
        public static readonly ushort SUCCESS_FUNC_PARAM = 0;
        public static readonly ushort TITLE_PARAM = 1;
        public static readonly ushort CODE_TYPE_PARAM = 2;
        #endregion

        #region private Properties
        /// <summary>
        /// Supplied by the caller and passed unchanged to the secure-code screen, which decides
        /// when to invoke it.
        /// </summary>
        private Func<UserDto, Task> successValidation;
        private TwoFactorAuthCodeType codeTypeValidation;
        #endregion

        #region public Commands
        public ICommand ContinueCommand => new Command(async () => await GetSecureCode());

        public ICommand FieldsChangedCommand => new Command(OnFieldsChanged);
        #endregion

        #region public Properties

        public string Email { get; set; }

		public string ViewTitle { get; set; }

		#endregion

		#region public Methods
		public override void Navigated(NavigationParameters navParams)
        {
            base.Navigated(navParams);
            // Parameters are read only when IsPushed() is true; otherwise the previously stored
            // callback, code type and title stay in place.
            if (navParams != null && navParams.IsPushed())
            {
                successValidation = navParams.GetValue<Func<UserDto, Task>>(SUCCESS_FUNC_PARAM);
                // Read as Enum and cast through object; with no value supplied,
                // TwoFactorAuthCodeType.Default is used.
                codeTypeValidation = (TwoFactorAuthCodeType)(object)navParams.GetValue<Enum>(CODE_TYPE_PARAM, TwoFactorAuthCodeType.Default);
                View.Title = navParams.GetValue<string>(TITLE_PARAM, string.Empty);
            }
        }

        /// <summary>
        /// Override used to initialize the email validation
        /// </summary>
        public override void OnViewLoaded()
        {
            base.OnViewLoaded();
            // Exact comparison with the session email; if SessionService.User is null the email is
            // compared with null.
            View.UsernameValidation = (username) => new ControlValidation(username == SessionService.User?.Email, Strings.ConfirmAccountEmailError);
        }

        /// <summary>
        /// Validates the fields once they have changed
        /// </summary>
        public void OnFieldsChanged()
        {
            View.CanContinue = View.IsUsernameCorrect;
        }

        /// <summary>
        /// Method to get the code that confirms the actions of this account
        /// </summary>
        public async Task GetSecureCode()
		{
            await HudService.ShowProgressAsync();
            // The code is requested for the session user with the caller's code type.
            ApiResponse<RetrieveCodePasswordDto> resp = await UserApiService.RetrieveSecureCodeAsync(SessionService.User, codeTypeValidation, cancellationTokenSource);
            await HudService.HideProgressAsync();

            if (resp.IsSuccess())
            {
                // Only ChangeMainMailStepOne keeps the caller's title; for example, any other type
                // shows the cancel-account confirm title on the code screen.
                string viewTitle = codeTypeValidation == TwoFactorAuthCodeType.ChangeMainMailStepOne ? View.Title : Strings.CancelAccountConfirmTitle;
                Func<Task> navigationFunction = () => NavigationService.PushAsync(nameof(ConfirmSecureCodeViewModel), new Dictionary<ushort, object>
                    {
                        { ConfirmSecureCodeViewModel.VALIDATE_CODE_FN, successValidation },
                        { ConfirmSecureCodeViewModel.CODE_TYPE_PARAM, codeTypeValidation },
                        { ConfirmSecureCodeViewModel.USER_PARAM, SessionService.User },
                        { ConfirmSecureCodeViewModel.TITLE_PARAM, viewTitle }
                    });
                // The secure-code screen opens only from this alert's continue function.
                await NavigationService.PushAsync(nameof(AlertViewModel), new Dictionary<ushort, object>
                    {
                        { AlertViewModel.PARAM_TITLE, Strings.AlertSuccessRecoveryPasswordTitle },
                        { AlertViewModel.PARAM_MESSAGE, Strings.AlertSuccessRecoveryPassword },
                        { AlertViewModel.PARAM_IMAGE_NAME, "alert_welcome" },
                        { AlertViewModel.PARAM_CONTINUE_TEXT, Strings.AlertDefaultContinueButtonText },
                        { AlertViewModel.PARAM_CONTINUE_FUNC, navigationFunction }
                    });
            }
            else
            {
                // The retry repeats the whole request with the same stored code type.
                await HandleErrorAsync(resp, async () => await GetSecureCode());
            }
        }
        #endregion
    }
}
