/*
 * Handles a login response that reports an inactive account by offering to resend the registration
 * confirmation code. Handle clears the progress indicator and asks the user. If the user accepts,
 * it calls SendEmailConfirmationAsync, which requests the code. That method then routes the
 * outcome to the confirmation flow, to one of two lock alerts, or to the shared error table in
 * HandleErrorSessionFactory.
 */
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Models.Responses;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.Views;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace OBRIVIK.MOB.APP.WALLET.Helpers.Session
{
    public class HandleAccountInactive : IHandleErrorSession
    {
        protected static INavigationService NavigationService => ServiceLocator.Get<INavigationService>();
        protected static IHudService HudService => ServiceLocator.Get<IHudService>();
        protected static IStringsService Strings => ServiceLocator.Get<IStringsService>();
        protected static IUserApiService UserApiService => ServiceLocator.Get<IUserApiService>();

        public async Task Handle(ApiResponse<UserDto> response, Action retryAction, ILoginView view)
        {
            // A null response skips the prompt entirely; retryAction and view are not used by this
            // handler.
            if (response != null)
            {
                await HudService.HideProgressAsync();

                // A true answer starts the resend; any other answer ends the handler with nothing
                // more shown.
                if (await HudService.ShowQuestionAsync(Strings.AppName, Strings.ErrorInactiveAccount, Strings.ResendButtonText, Strings.AlertDefaultCancelButtonText))
                {
                    await SendEmailConfirmationAsync(response, new CancellationTokenSource());
                }
            }
        }

        public async Task SendEmailConfirmationAsync(ApiResponse<UserDto> apiResponse, CancellationTokenSource cancellationTokenSource)
        {
            await HudService.ShowProgressAsync();
            // Only the email is copied into the request, so apiResponse.Result must be non-null
            // here.
            UserDto user = new UserDto
            {
                Email = apiResponse.Result.Email,
            };
            ApiResponse<RetrieveCodePasswordResponse> response = await UserApiService.RetrieveUserSecureCodeAsync(user, TwoFactorAuthCodeType.Register, cancellationTokenSource);
            if (response.IsSuccess())
            {
                await HudService.HideProgressAsync();
                response.ConfirmUserAccountSecureCode(response?.Result?.User, cancellationTokenSource);
            }
            else if (response?.Code == TwoFactorAuthErrorType.LockedUser.ToString())
            {
                // Codes are compared with enum member names via ToString, so the server code must
                // match the member name exactly, such as LockedUser.
                await response?.ShowAlert24hLockedAsync();
            }
            else if (response?.Code == TwoFactorAuthErrorType.ReintentsUserTimeRemaining.ToString())
            {
                await response?.ShowAlertWithTimmerAsync();
            }
            else
            {
                // Any other failure goes to the generic handler with the factory's table. Its
                // retry calls this method again with the same response and the same token source.
                await response.HandleErrorAsync(async () => await SendEmailConfirmationAsync(apiResponse, cancellationTokenSource), inSession: false, errorHandledDictionary: HandleErrorSessionFactory.ErrorHandledDictionary);
            }
        }
    }
}
