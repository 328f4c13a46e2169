/*
 * Simulates the user account API without a network: each call waits a fixed delay, then returns
 * canned or echoed data wrapped in ApiResponse results. Login accepts only two fixed user names
 * paired with one fixed password, and status lookups pick inactive or active from the lowercased
 * user name. A few private fields keep state between calls, so some answers depend on call order.
 * Examples are a phone registration that fails the first time and a password flag that login
 * reports and SetPasswordAsync sets.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using System.Threading;
using OBRIVIK.MOB.APP.WALLET.Models.Dtos;
using OBRIVIK.MOB.APP.WALLET.Models.Responses;

namespace OBRIVIK.MOB.APP.WALLET.Services
{
    /// <summary>
    /// Results depend on the life of the instance, because the counter and flags below live on it
    /// and are never reset here; a new instance starts the sequences over.
    /// </summary>
    public class MockUserApiService : IUserApiService
    {
        /// <summary>
        /// Compared against the lowercased user name in GetStatusAsync, so it must stay lowercase
        /// to ever match.
        /// </summary>
        private const string USER_INACTIVE = "inactive@wallet.example";
        private const string USER = "user@mail.com";
        /// <summary>
        /// Used as the only password LoginAsync accepts; the comparison is case-sensitive.
        /// </summary>
        private const string USER2 = "Abcd1234";
        /// <summary>
        /// Milliseconds passed to Task.Delay at the start of every async method, so each mock call
        /// takes about one second.
        /// </summary>
        private const int DELAY = 1000;
        /// <summary>
        /// Accepted by LoginAsync alongside USER; it is lowercase, which the comparison against the
        /// lowered input needs.
        /// </summary>
        public static readonly string TEST_USER = "walletdevtester@mail.example";

        /// <summary>
        /// While true, the next non-inactive GetStatusAsync call returns InternalServerError and
        /// clears it.
        /// </summary>
        private bool isFirstGetStatus;
        /// <summary>
        /// While true, the next LoginAsync call returns NoInternet and clears it, before
        /// credentials are checked.
        /// </summary>
        private bool isFirstLogin;
        /// <summary>
        /// Copied into UserDto.HasPassword on every successful login.
        /// </summary>
        private bool hasPassword = true;
        /// <summary>
        /// Counts SetPhoneNumberAsync calls; zero means the next call is the first one.
        /// </summary>
        private int countRegisterPhone = 0;

        public async Task<ApiResponse<UserDto>> GetStatusAsync(string username, CancellationTokenSource cancellationTokenSource)
        {
            await Task.Delay(DELAY);
            string normalizedUser = !string.IsNullOrEmpty(username) ? username.ToLowerInvariant() : string.Empty;
            var userDTO = new UserDto();
            // The inactive check runs before the one-shot error, so inactive users never use up
            // isFirstGetStatus.
            if (normalizedUser == USER_INACTIVE)
            {
                userDTO.StatusNullable = UserStatus.Inactive; //Inactive user.
                return new ApiResponse<UserDto> { Type = ApiResponseType.Success, Result = userDTO };
            }

            if (isFirstGetStatus) //First Int Exception
            {
                isFirstGetStatus = false;
                return new ApiResponse<UserDto> { Type = ApiResponseType.InternalServerError, Result = userDTO };
            }
            userDTO.StatusNullable = UserStatus.Active; //Active user.
            return new ApiResponse<UserDto> { Type = ApiResponseType.Success, Result = userDTO };
        }

        public async Task<ApiResponse<UserDto>> LoginAsync(string username, string password, string facebookId, string appleId, CancellationTokenSource cancellationTokenSource)
        {
            await Task.Delay(DELAY);
            // This check comes before normalization and credential checks, so the simulated outage
            // happens whatever was typed.
            if (isFirstLogin)//First NoInternet Exception
            {
                isFirstLogin = false;
                return new ApiResponse<UserDto>(ApiResponseType.NoInternet);
            }
            string normalizedUser = username.ToLowerSafely();

            // Built before the credential check but returned only on success. The email is the
            // lowered input and HasPassword reflects the current field value.
            var userDto = new UserDto
            {
                Identifier = "123",
                Email = normalizedUser,
                Name = "Quentin",
                SurNameFather = "Tarantino",
                DateOfBirth = new DateTime(1963, 03, 27),
                StatusNullable = UserStatus.Active, //Active user.
                LastAccessDate = DateTime.Now,
                AccessPlatform = "APP",
                HasPassword = hasPassword,
                HasAnyVirtualCard = true
            };
            // A new GUID string is issued as the session token on each successful login, so two
            // logins never share a token.
            if ((normalizedUser == USER || normalizedUser == TEST_USER) && password == USER2)
            {
                return new ApiResponse<UserDto>
                {
                    Type = ApiResponseType.Success,
                    Result = userDto,
                    TokenSession = Guid.NewGuid().ToString()
                };

            }
            else
            {
                // The failure message comes from the string service resolved through
                // ServiceLocator at call time; no Result is set.
                return new ApiResponse<UserDto>
                {
                    Type = ApiResponseType.Error,
                    ErrorMessage = ServiceLocator.Get<IStringsService>().LoginViewInvalidCredentials
                };
            }
        }

        public Task<ApiResponse<UserDto>> LoginAsync(string username, string password, string facebookId,
            string appleId, string pinMfa, CancellationTokenSource cancellationTokenSource)
        {
            // The MFA pin is ignored, so this overload behaves exactly like the shorter one,
            // including consuming isFirstLogin.
            return LoginAsync(username, password, facebookId, appleId, cancellationTokenSource);
        }

        public async Task<ApiResponse> SendEmailConfirmationAsync(string username, CancellationTokenSource cancellationTokenSource)
        {
            // The user name is wrapped in a bare UserDto with only Email set. The typed response
            // is handed back through the non-generic ApiResponse return type, so callers see only
            // the outcome fields.
            return await RetrieveSecureCodeAsync(new UserDto { Email = username },
                TwoFactorAuthCodeType.CodeChangePasswordOutSession, cancellationTokenSource);
        }

        public async Task<ApiResponse<RetrieveCodePasswordDto>> RetrieveSecureCodeAsync(UserDto user, TwoFactorAuthCodeType codeType, CancellationTokenSource cancellationTokenSource)
        {
            await Task.Delay(DELAY);
            // This uses the constructor that takes the payload instead of setting Type explicitly.
            // User and codeType do not affect the fixed values.
            return new ApiResponse<RetrieveCodePasswordDto>(new RetrieveCodePasswordDto
            {
                CodigoError = 1,
                CodigoGenerado = 1,
                FechaModificacion = DateTime.Now,
                FechaCodigoError = DateTime.Now,
                CurrentDate = DateTime.Now
            });
        }

        public async Task<ApiResponse<RetrieveCodePasswordResponse>> RetrieveUserSecureCodeAsync(UserDto user, TwoFactorAuthCodeType codeType, CancellationTokenSource cancellationTokenSource)
        {
            await Task.Delay(DELAY);
            var userDto = new UserDto //Mockeamos datos del usuario para poder navegar\"Olvide mi contraseña\"
            {
                Identifier = "123",
                Email = user?.Email,
                Name = "Quentin",
                SurNameFather = "Tarantino",
                DateOfBirth = new DateTime(1963, 03, 27),
                StatusNullable = UserStatus.Active //Active user.
            };
            // The code data always carries the same fixed numbers and current timestamps, whatever
            // user or code type is passed in.
            return new ApiResponse<RetrieveCodePasswordResponse>(new RetrieveCodePasswordResponse
            {
                User = userDto,
                RetrieveCodePassword = new RetrieveCodePasswordDto
                {
                    CodigoError = 1,
                    CodigoGenerado = 1,
                    FechaModificacion = DateTime.Now,
                    FechaCodigoError = DateTime.Now,
                    CurrentDate = DateTime.Now
                }
            });
        }

        public async Task<ApiResponse> RegisterAsync(string username, string password, string name, string surnameFather, string codeMfa, CancellationTokenSource cancellationTokenSource)
        {
            await Task.Delay(DELAY);
            return new ApiResponse { Type = ApiResponseType.Success };
        }

        public async Task<ApiResponse> UpdateProfileAsync(UserDto userDto, CancellationTokenSource cancellationTokenSource)
        {
            await Task.Delay(DELAY);
            return new ApiResponse { Type = ApiResponseType.Success };
        }

        /// <summary>
        /// No code is validated: whatever codePassword arrives is echoed on the returned user. With
        /// a null user, Email is null.
        /// </summary>
        public async Task<ApiResponse<RetrieveCodePasswordResponse>> ConfirmSecureCodeAsync(UserDto user, string codePassword, TwoFactorAuthCodeType codeType, CancellationTokenSource cancellationTokenSource)
        {
            await Task.Delay(DELAY);
            var userDto = new UserDto //Mockeamos datos del usuario para poder navegar\"Olvide mi contraseña\"
            {
                Identifier = "123",
                Email = user?.Email,
                Name = "Quentin",
                SurNameFather = "Tarantino",
                DateOfBirth = new DateTime(1963, 03, 27),
                StatusNullable = UserStatus.Active, //Active user.
                CodePassword = codePassword
            };
            // Unlike RetrieveUserSecureCodeAsync, this one leaves the date fields unset.
            return new ApiResponse<RetrieveCodePasswordResponse>(new RetrieveCodePasswordResponse
            {
                User = userDto,
                RetrieveCodePassword = new RetrieveCodePasswordDto
                {
                    CodigoError = 1,
                    CodigoGenerado = 1
                }
            });
        }

        public async Task<ApiResponse> PasswordChangeWithCodeAsync(UserDto user, TwoFactorAuthCodeType codeType, CancellationTokenSource cancellationTokenSource)
        {
            await Task.Delay(DELAY);
            return new ApiResponse { Type = ApiResponseType.Success };
        }

        public async Task<ApiResponse> SetPasswordAsync(UserDto user, CancellationTokenSource cancellationTokenSource)
        {
            await Task.Delay(DELAY);
            // LoginAsync reads this field, so a login after this call reports HasPassword true.
            hasPassword = true; //Modificamos estado anterior para que permita arrojar la actualización de datos en el Profile ViewModel.
            return new ApiResponse { Type = ApiResponseType.Success };
        }

        public async Task<ApiResponse<UserDto>> LoginBiometrics(UserDto userDto, string pinMfa, CancellationTokenSource cancellationTokenSource)
        {
            await Task.Delay(DELAY);
            // The caller's UserDto and pin come back unchanged, with no session token, so
            // biometric login never fails here.
            return new ApiResponse<UserDto> { Result = userDto, Type = ApiResponseType.Success };
        }

        public async Task<ApiResponse> LogOut(UserDto userDto, CancellationTokenSource cancellationTokenSource)
        {
            await Task.Delay(DELAY);
            // The token is null and the code empty, so a caller reading them after logout gets no
            // session.
            return new ApiResponse { Type = ApiResponseType.Success, TokenSession = null, Code = string.Empty };
        }

        public async Task<ApiResponse<List<QuestionDto>>> GetQuestionList(CancellationTokenSource cancellationTokenSource)
        {
            await Task.Delay(DELAY);
            // Two fixed questions with identifiers 1 and 2; callers that submit answers to
            // CancelAccount can reference these identifiers.
            var aux = new List<QuestionDto>
            {
                new QuestionDto
                {
                    Question = "Pregunta 1",
                    Identifier = 1
                },
                new QuestionDto
                {
                    Question = "Pregunta 2",
                    Identifier = 2
                }
            };
            return new ApiResponse<List<QuestionDto>> { Result = aux, Type = ApiResponseType.Success, TokenSession = null, Code = string.Empty };
        }

        public async Task<ApiResponse> CancelAccount(UserDto userDto, List<AnswerDto> answers,
            CancellationTokenSource cancellationTokenSource)
        {
            await Task.Delay(DELAY);
            // Answers and user are ignored; cancellation always reports success.
            return new ApiResponse { Type = ApiResponseType.Success, TokenSession = null, Code = string.Empty };
        }

        public async Task<ApiResponse> ChangeMainEmailAsync(UserDto user, CancellationTokenSource cancellationTokenSource)
        {
            await Task.Delay(DELAY);
            return new ApiResponse { Type = ApiResponseType.Success, TokenSession = null, Code = string.Empty };
        }

        public async Task<ApiResponse<PhoneNumberDto>> SetPhoneNumberAsync(PhoneNumberDto phoneNumber, CancellationTokenSource cancellationTokenSource)
        {
            await Task.Delay(DELAY);
            ApiResponse<PhoneNumberDto> result;
            // Trace: the first call sees 0 and returns Error with no token; the counter becomes 1,
            // so the second and later calls return Success with a new GUID token. Both paths echo
            // the submitted phone number.
            if (countRegisterPhone != 0)
            {
                result = new ApiResponse<PhoneNumberDto>
                {
                    Result = phoneNumber,
                    Type = ApiResponseType.Success,
                    TokenSession = Guid.NewGuid().ToString()
                };
            }
            else
            {
                result = new ApiResponse<PhoneNumberDto>
                {
                    Result = phoneNumber,
                    Type = ApiResponseType.Error,
                    TokenSession = null
                };
            }
            // The counter increases after the result is chosen, on both the error and success
            // paths.
            countRegisterPhone++;
            return result;
        }

        public async Task<ApiResponse<List<VerificationMethodDto>>> GetMfaMethodAsync(UserDto userDto, TwoFactorAuthCodeType codeType,
            CancellationTokenSource cancellationTokenSource)
        {
            await Task.Delay(DELAY);
            // An empty method list comes back as success, so callers must handle having no
            // verification options to offer.
            return new ApiResponse<List<VerificationMethodDto>>
            {
                Type = ApiResponseType.Success,
                Result = new List<VerificationMethodDto>(),
                TokenSession = Guid.NewGuid().ToString()
            };
        }

        public async Task<ApiResponse> ActivationAccountMfaAsync(UserDto user, string codeMfa, CancellationTokenSource cancellationTokenSource)
        {
            await Task.Delay(DELAY);
            return new ApiResponse { Type = ApiResponseType.Success };
        }

        public async Task<ApiResponse<RetrieveCodePasswordResponse>> ConfirmEmailSecureCodeAsync(UserDto user,
            string codePassword, string oldEmail, TwoFactorAuthCodeType codeType,
            CancellationTokenSource cancellationTokenSource)
        {
            await Task.Delay(DELAY);
            // Every input is ignored. The result is an empty RetrieveCodePasswordResponse with a
            // fresh session token.
            return new ApiResponse<RetrieveCodePasswordResponse>
            {
                Type = ApiResponseType.Success,
                Result = new RetrieveCodePasswordResponse(),
                TokenSession = Guid.NewGuid().ToString()
            };
        }

        public async Task<ApiResponse<ValidateEmailResponse>> ValidateEmail(string email, CancellationTokenSource cancellationTokenSource)
        {
            await Task.Delay(DELAY);
            // Every email is reported as available, so duplicate-address flows cannot be exercised
            // against this mock.
            return new ApiResponse<ValidateEmailResponse>(new ValidateEmailResponse
            {
                IsEmailAvailable = true
            });
        }
    }
}
