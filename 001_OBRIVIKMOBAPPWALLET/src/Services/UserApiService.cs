/*
 * Wraps the user account calls of the wallet back end. Each public method builds a request object,
 * usually around a UserDto, and posts it through the IWalletApiService from the ServiceLocator,
 * passing on the caller's CancellationTokenSource. Where a typed result is wanted, a selector
 * lambda picks the payload out of the raw response. Login adds device details from
 * IGeneralService, then turns some account statuses sent back by the server into error responses,
 * using texts from IStringsService. ValidateEmail reads failure details that the server packs as
 * JSON inside the error message.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Threading;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Models.Dtos;
using OBRIVIK.MOB.APP.WALLET.Models.Requests;
using OBRIVIK.MOB.APP.WALLET.Models.Responses;

namespace OBRIVIK.MOB.APP.WALLET.Services
{
    /// <summary>
    /// Holds no fields, so it carries no state between calls. Every method resolves the services it
    /// needs from ServiceLocator at call time.
    /// </summary>
    public class UserApiService : IUserApiService
    {
        public async Task<ApiResponse<UserDto>> GetStatusAsync(string username, CancellationTokenSource cancellationTokenSource)
        {
            var userDto = new UserDto
            {
                Email = username.ToLowerSafely()
            };

            // The selector yields an empty UserDto instead of null when the server reports failure
            // or leaves out the user. Callers reading Result from that mapping get an object, not
            // null.
            var response = await ServiceLocator.Get<IWalletApiService>().PostAsync<UserExecuteRequest, UserExecuteResponse, UserDto>(new UserExecuteRequest(UserExecuteOperation.GetAccountStatus, userDto), resp => resp.Success && resp.User != null ? resp.User : new UserDto(), cancellationTokenSource);

            return response;
        }

        public async Task<ApiResponse<UserDto>> LoginAsync(string username, string password, string facebookId, string appleId, CancellationTokenSource cancellationTokenSource)
        {
            // Convenience overload that forwards to the full LoginAsync with a null MFA PIN.
            var result = await LoginAsync(
                username,
                password,
                facebookId,
                appleId,
                null,
                cancellationTokenSource);

            return result;
        }

        /// <summary>
        /// Picks the login operation from which identifiers are present, posts it, and copies the
        /// raw response into an ApiResponse of UserDto. When the call succeeds, it adds password
        /// and virtual card flags and checks the returned account status.
        /// </summary>
        public async Task<ApiResponse<UserDto>> LoginAsync(string username, string password, string facebookId, string appleId, string pinMfa, CancellationTokenSource cancellationTokenSource)
        {
            var generalSerive = ServiceLocator.Get<IGeneralService>();
            var operation = UserExecuteOperation.Login;
            var userDto = new UserDto
            {
                Email = username.ToLowerSafely(),
                Password = password,
                DevicePlataform = $"{generalSerive.OperatingSystem}",
                DeviceIdentifier = generalSerive.DeviceIdentifier,
                DeviceModel = generalSerive.DeviceModel
            };
            // A Facebook identifier switches to the Facebook operation and blanks the password, so
            // no password is sent alongside a social login.
            if (!string.IsNullOrEmpty(facebookId))
            {
                operation = UserExecuteOperation.LoginWithFacebook;
                userDto.LoginType = (int)LoginType.FaceBook;
                userDto.Password = string.Empty;
                userDto.FacebookIdentifier = facebookId;
            }
            // This check runs after the Facebook one. If both identifiers are given, the Apple
            // operation wins, while FacebookIdentifier and LoginType stay set on the DTO.
            if (!string.IsNullOrEmpty(appleId))
            {
                operation = UserExecuteOperation.LoginWithApple;
                userDto.Password = string.Empty;
                userDto.AppleIdentifier = appleId;
            }

            // The identity selector keeps the whole UserExecuteResponse. The WithPassword and
            // ItIsVirtualCard flags sit beside User and are read further down.
            var response = await ServiceLocator.Get<IWalletApiService>().PostAsync<UserExecuteRequest, UserExecuteResponse, UserExecuteResponse>(new UserExecuteRequest(operation, userDto, pinMfa), resp => resp, cancellationTokenSource);

            // Result falls back to a new UserDto, so the status checks below always have an object
            // to work on.
            var result = new ApiResponse<UserDto>
            {
                Result = response.Result?.User ?? new UserDto(),
                Type = response.Type,
                Code = response.Code,
                ErrorMessage = response.ErrorMessage,
                TokenSession = response.TokenSession
            };

            // Status checks only run on success. A failed call is returned exactly as the server
            // described it.
            if (result.IsSuccess())
            {
                // Both flags stay false when the response carries no payload.
                result.Result.HasPassword = response.Result != null && response.Result.WithPassword;
                result.Result.HasAnyVirtualCard = response.Result != null && response.Result.ItIsVirtualCard;
                var errorMessage = GetLoginError(result);
                // Example: an Apple login whose returned user has status TemporaryPassword gets
                // ErrorChangePassword from GetLoginError. IsTempPassword… returns true, so the
                // result goes back as a success instead of an error.
                if (IsTempPasswordOnLoginWithSocialNetworks(result, errorMessage))
                {
                    return result;
                }
                // A cancelled, locked, suspended or temporary-password account turns a successful
                // call into an Error. TokenSession copied above stays on the result.
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    result.Type = ApiResponseType.Error;
                    result.ErrorMessage = errorMessage;
                }
            }

            return result;
        }

        /// <summary>
        /// Maps an account status to its localized error text. Any other status, or a null response
        /// or user, gives an empty string, which LoginAsync treats as no error.
        /// </summary>
        private static string GetLoginError(ApiResponse<UserDto> response)
        {
            switch (response?.Result?.Status)
            {
                case UserStatus.Cancel:
                    return ServiceLocator.Get<IStringsService>().ErrorCanceledAccount;
                case UserStatus.Locked:
                    return ServiceLocator.Get<IStringsService>().ErrorLockedAccount;
                case UserStatus.Suspended:
                    return ServiceLocator.Get<IStringsService>().ErrorSuspendedAccount;
                case UserStatus.TemporaryPassword:
                    return ServiceLocator.Get<IStringsService>().ErrorChangePassword;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Looks at the identifiers on the user returned by the server, not the ones sent in the
        /// request.
        /// </summary>
        private static bool IsTempPasswordOnLoginWithSocialNetworks(ApiResponse<UserDto> response, string error)
        {
            var isSocialNetworks = !string.IsNullOrEmpty(response.Result?.FacebookIdentifier) ||
                !string.IsNullOrEmpty(response.Result?.AppleIdentifier);

            // The status is recognized by comparing texts, so this relies on IStringsService
            // returning the same ErrorChangePassword text on both calls.
            var isPasswordType = error == ServiceLocator.Get<IStringsService>().ErrorChangePassword;

            return isSocialNetworks && isPasswordType;
        }

        public async Task<ApiResponse> SendEmailConfirmationAsync(string username, CancellationTokenSource cancellationTokenSource)
        {
            var userDto = new UserDto
            {
                Email = username.ToLowerSafely()
            };
            var response = await ServiceLocator.Get<IWalletApiService>().PostAsync<UserExecuteRequest, UserExecuteResponse>(new UserExecuteRequest(UserExecuteOperation.SendEmailConfirmation, userDto), cancellationTokenSource);
            return response;
        }

        public async Task<ApiResponse<RetrieveCodePasswordDto>> RetrieveSecureCodeAsync(UserDto user, TwoFactorAuthCodeType codeType, CancellationTokenSource cancellationTokenSource)
        {
            // A null user is replaced by an empty one. A non-null user is changed in place, so the
            // caller's object ends up with the email rewritten by ToLowerSafely.
            user = user ?? new UserDto();
            user.Email = user.Email.ToLowerSafely();
            var response = await ServiceLocator.Get<IWalletApiService>().PostAsync<RetrieveCodePasswordRequest, RetrieveCodePasswordResponse, RetrieveCodePasswordDto>(new RetrieveCodePasswordRequest(UserExecuteOperation.RetrieveSecureCode, user, codeType), resp => resp.RetrieveCodePassword, cancellationTokenSource);

            return response;
        }

        /// <summary>
        /// Sends the same RetrieveSecureCode request as RetrieveSecureCodeAsync. Here the whole
        /// response is returned instead of only its RetrieveCodePassword part.
        /// </summary>
        public async Task<ApiResponse<RetrieveCodePasswordResponse>> RetrieveUserSecureCodeAsync(UserDto user, TwoFactorAuthCodeType codeType, CancellationTokenSource cancellationTokenSource)
        {
            user = user ?? new UserDto();
            user.Email = user.Email.ToLowerSafely();
            var response = await ServiceLocator.Get<IWalletApiService>().PostAsync<RetrieveCodePasswordRequest, RetrieveCodePasswordResponse, RetrieveCodePasswordResponse>(new RetrieveCodePasswordRequest(UserExecuteOperation.RetrieveSecureCode, user, codeType), resp => resp, cancellationTokenSource);

            return response;
        }

        public async Task<ApiResponse<RetrieveCodePasswordResponse>> ConfirmSecureCodeAsync(UserDto user, string codePassword, TwoFactorAuthCodeType codeType, CancellationTokenSource cancellationTokenSource)
        {
            user = user ?? new UserDto();
            user.Email = user.Email.ToLowerSafely();
            // The code the user typed travels in the request as codePassword, under the
            // ConfirmSecureCode operation.
            var response = await ServiceLocator.Get<IWalletApiService>().PostAsync<RetrieveCodePasswordRequest, RetrieveCodePasswordResponse, RetrieveCodePasswordResponse>(new RetrieveCodePasswordRequest(UserExecuteOperation.ConfirmSecureCode, user, codeType, codePassword), resp => resp, cancellationTokenSource);

            return response;
        }

        public async Task<ApiResponse<RetrieveCodePasswordResponse>> ConfirmEmailSecureCodeAsync(UserDto user, string codePassword, string oldEmail, TwoFactorAuthCodeType codeType, CancellationTokenSource cancellationTokenSource)
        {
            user = user ?? new UserDto();
            user.Email = user.Email.ToLowerSafely();
            // The new email goes both inside the user and in the Email property after
            // lower-casing. OldEmail is passed exactly as the caller gave it.
            var response = await ServiceLocator.Get<IWalletApiService>().PostAsync<UpdateMainEmailRequest, RetrieveCodePasswordResponse, RetrieveCodePasswordResponse>(new UpdateMainEmailRequest(user)
            {
                CodeMfa = codePassword,
                CodeType = codeType,
                Email = user.Email,
                OldEmail = oldEmail,
            }, resp => resp, cancellationTokenSource);

            return response;
        }

        public async Task<ApiResponse> PasswordChangeWithCodeAsync(UserDto user, TwoFactorAuthCodeType codeType, CancellationTokenSource cancellationTokenSource)
        {
            // With a null user, CodeMfa is null and the request is still posted.
            var request = new ChangePassword2FARequest(codeType, user)
            {
                CodeMfa = user?.CodePassword
            };

            var response = await ServiceLocator.Get<IWalletApiService>().PostAsync<ChangePassword2FARequest, UserExecuteResponse>(request, cancellationTokenSource);
            return response;
        }

        public async Task<ApiResponse> RegisterAsync(string username, string password, string name, string surnameFather, string codeMfa, CancellationTokenSource cancellationTokenSource)
        {
            var generalSerive = ServiceLocator.Get<IGeneralService>();
            var userDto = new UserDto
            {
                Email = username.ToLowerSafely(),
                Password = password,
                Name = name,
                SurNameFather = surnameFather,
                AddedByUserId = ServiceLocator.Get<IGeneralService>().OperatingSystem == Enums.OperatingSystem.Android ? 1 : 3,
                DevicePlataform = $"{generalSerive.OperatingSystem}",
                DeviceIdentifier = generalSerive.DeviceIdentifier,
                DeviceModel = generalSerive.DeviceModel
            };
            var response = await ServiceLocator.Get<IWalletApiService>().PostAsync<UserExecuteRequest, UserExecuteResponse>(new UserExecuteRequest(UserExecuteOperation.Register, userDto, codeMfa), cancellationTokenSource);
            return response;
        }

        public async Task<ApiResponse> UpdateProfileAsync(UserDto userDto, CancellationTokenSource cancellationTokenSource)
        {
            var response = await ServiceLocator.Get<IWalletApiService>().PostAsync<UserExecuteRequest, UserExecuteResponse>(new UserExecuteRequest(UserExecuteOperation.SaveProfileInformation, userDto), cancellationTokenSource);
            return response;
        }

        public async Task<ApiResponse> SetPasswordAsync(UserDto user, CancellationTokenSource cancellationTokenSource)
        {
            // Uses the PasswordChangeWithCode operation through a plain UserExecuteRequest. No
            // code type or CodeMfa is set here, unlike PasswordChangeWithCodeAsync.
            var response = await ServiceLocator.Get<IWalletApiService>().PostAsync<UserExecuteRequest, UserExecuteResponse>(new UserExecuteRequest(UserExecuteOperation.PasswordChangeWithCode, user), cancellationTokenSource);
            return response;
        }

        public async Task<ApiResponse<UserDto>> LoginBiometrics(UserDto userDto, string pinMfa, CancellationTokenSource cancellationTokenSource)
        {
            // Result is whatever User the response holds, which can be null, since this selector
            // has no fallback.
            var response = await ServiceLocator.Get<IWalletApiService>().PostAsync<LoginBiometricsRequest, UserExecuteResponse, UserDto>(new LoginBiometricsRequest(userDto, pinMfa), resp => resp.User, cancellationTokenSource);
            return response;
        }

        public async Task<ApiResponse> LogOut(UserDto userDto, CancellationTokenSource cancellationTokenSource)
        {
            var response = await ServiceLocator.Get<IWalletApiService>().PostAsync<SignOffRequest, UserExecuteResponse>(new SignOffRequest(userDto), cancellationTokenSource);
            return response;
        }

        public async Task<ApiResponse<List<QuestionDto>>> GetQuestionList(CancellationTokenSource cancellationTokenSource)
        {
            var response = await ServiceLocator.Get<IWalletApiService>().PostAsync<QuestionGetListRequest, QuestionGetListResponse, List<QuestionDto>>(new QuestionGetListRequest(), resp => resp.QuestionList, cancellationTokenSource);
            return response;
        }

        public async Task<ApiResponse> CancelAccount(UserDto userDto, List<AnswerDto> answers, CancellationTokenSource cancellationTokenSource)
        {
            // The MFA code comes from the user's CodePassword and is null when userDto is null.
            // The answers travel with the same request.
            var response = await ServiceLocator.Get<IWalletApiService>().PostAsync<UserExecuteRequest, UserExecuteResponse>(new UserExecuteRequest(UserExecuteOperation.CancelAccount, answers, userDto)
            {
                CodeMfa = userDto?.CodePassword
            }, cancellationTokenSource);

            return response;
        }

        public async Task<ApiResponse> ChangeMainEmailAsync(UserDto user, CancellationTokenSource cancellationTokenSource)
        {
            var response = await ServiceLocator.Get<IWalletApiService>().PostAsync<UpdateMainEmailRequest, UserExecuteResponse>(new UpdateMainEmailRequest(user), cancellationTokenSource);
            return response;
        }

        public async Task<ApiResponse> ActivationAccountMfaAsync(UserDto user, string codeMfa, CancellationTokenSource cancellationTokenSource)
        {
            var response = await ServiceLocator.Get<IWalletApiService>().PostAsync<UserActivationMfaRequest, UserExecuteResponse>(new UserActivationMfaRequest(user, codeMfa), cancellationTokenSource);
            return response;
        }

        public async Task<ApiResponse<PhoneNumberDto>> SetPhoneNumberAsync(PhoneNumberDto phoneNumber, CancellationTokenSource cancellationTokenSource)
        {
            return await Task.FromResult(new ApiResponse<PhoneNumberDto>());
        }

        public async Task<ApiResponse<List<VerificationMethodDto>>> GetMfaMethodAsync(UserDto userDto, TwoFactorAuthCodeType codeType, CancellationTokenSource cancellationTokenSource)
        {
            return await Task.FromResult(new ApiResponse<List<VerificationMethodDto>>());
        }

        public async Task<ApiResponse<ValidateEmailResponse>> ValidateEmail(string email, CancellationTokenSource cancellationTokenSource)
        {
            var userDto = new UserDto
            {
                Email = email.ToLowerSafely()
            };

            var response = await ServiceLocator.Get<IWalletApiService>().PostAsync<UserExecuteRequest, UserExecuteResponse>(new UserExecuteRequest(UserExecuteOperation.ValidateEmail, userDto), cancellationTokenSource);
            // A successful validation is read as the email being free to use.
            if (response.IsSuccess())
            {
                return new ApiResponse<ValidateEmailResponse>(new ValidateEmailResponse { IsEmailAvailable = true });
            }
            // On failure the server's error message is expected to be a JSON
            // ValidateEmailResponse. A null or malformed message, or a missing ErrorHexColor,
            // throws and falls through to the catch.
            try
            {
                var result = JsonConvert.DeserializeObject<ValidateEmailResponse>(response?.ErrorMessage);
                // The response code is copied into EventParameter so callers can react to the
                // specific failure.
                result.EventParameter = response?.Code;
                // The color is stripped of every '#', so "#AABBCC" becomes "AABBCC".
                result.ErrorHexColor = result.ErrorHexColor.Replace("#", string.Empty, System.StringComparison.OrdinalIgnoreCase);
                return new ApiResponse<ValidateEmailResponse>(result);
            }
            catch
            {
                // Falls back to a plain error response with the original code and message. The
                // type defaults to Error when the response itself is null.
                return new ApiResponse<ValidateEmailResponse>(response?.Code, response?.Type ?? ApiResponseType.Error, response?.ErrorMessage ?? string.Empty);
            }
        }
    }
}
