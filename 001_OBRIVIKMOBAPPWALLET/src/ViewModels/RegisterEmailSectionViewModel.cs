/*
 * First registration step: collects an email, validates its format locally, then asks the server
 * whether it is available. If it is available, the password step is pushed with the shared user
 * object. If not, the server's message and colour are shown inline. The user object travels
 * between steps under PARAM_USER, and the password step returns it on Back, so entered values
 * survive going back and forth.
 */
using System.Windows.Input;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Models.Responses;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.Views;

namespace OBRIVIK.MOB.APP.WALLET.ViewModels
{
    public class RegisterEmailSectionViewModel : BaseViewModel
    {
        /// <summary>
        /// Key used by this step and the password step to pass the user object in both directions.
        /// </summary>
        public static readonly ushort PARAM_USER = 0;

        UserDto user;

        public IRegisterEmailSectionView View { get; set; }

        public ICommand ContinueCommand { get; private set; }

        public ICommand FieldsChangedCommand { get; private set; }

        public RegisterEmailSectionViewModel()
        {
            ContinueCommand = new Command(async () => await CheckEmailAvailabilityAsync());
            FieldsChangedCommand = new Command(OnFieldsChanged);
        }

        public override void OnViewLoaded()
        {
            base.OnViewLoaded();
            // A fresh user on each load, which Navigated may replace with one passed in.
            user = new UserDto();
            View.EmailValidation = (email) => new ControlValidation(email.IsValidEmail(), Strings.ErrorInvalidEmailForRegister);
            View.Title = Strings.RegisterEmailSectionView;
        }

        public override void Navigated(NavigationParameters navParams)
        {
            base.Navigated(navParams);

            if (navParams != null)
            {
                // Falls back to the current user when the parameter is absent.
                user = navParams.GetValue<UserDto>(PARAM_USER, user);
            }

            // A null email is shown as empty, which fails validation and keeps Continue disabled.
            View.Email = user.Email ?? string.Empty;
            OnFieldsChanged();
        }

        private void OnFieldsChanged()
        {

            View.CanContinue = View.IsEmailOk;
            // Keeps user.Email mirroring the field, so the object pushed on Continue carries the
            // checked email.
            user.Email = View.Email;
        }

        public async System.Threading.Tasks.Task CheckEmailAvailabilityAsync()
        {
            await HudService.ShowProgressAsync();

            // The check uses the view's email, which OnFieldsChanged has already copied into user.
            ApiResponse<ValidateEmailResponse> response = await UserApiService.ValidateEmail(View.Email, cancellationTokenSource);

            // Progress is hidden before branching, so the inline error and error handling are not
            // covered by it.
            await HudService.HideProgressAsync();

            if (response.IsSuccess())
            {
                if (response.Result.IsEmailAvailable)
                {
                    AnalyticsService.ValidateEmailBeforeRegisterSuccessfulEvent();
                    await NavigationService.PushAsync(ViewNames.RegisterPasswordSectionViewModel, PARAM_USER, user);
                }
                else
                {
                    AnalyticsService.ValidateEmailBeforeRegisterFailedEvent(response.Result.EventParameter);
                    // Shows the server-provided message and colour next to the field; no
                    // navigation happens.
                    View.ShowErrorEmailAvailavility(response.Result.ErrorMessage, "email_error", response.Result.ErrorHexColor);
                }
            }
            else
            {
                // Other failures use the shared handler, and the retry repeats the availability
                // check.
                await HandleErrorAsync(response, async () => await CheckEmailAvailabilityAsync());
            }
        }
    }
}
