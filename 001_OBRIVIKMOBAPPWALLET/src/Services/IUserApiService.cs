/*
 * Declares the asynchronous account calls the app makes to a user service. They cover sign-in by
 * credentials, social identifiers or biometrics, registration and activation, and secure-code
 * retrieval and confirmation. They also cover password, email, phone and profile changes and
 * account cancellation. Every method takes a CancellationTokenSource rather than a token, so the
 * implementation gets the source itself and can both observe and trigger cancellation. Results
 * come wrapped in ApiResponse: the generic form when a payload such as UserDto is returned, and
 * the plain form when only the outcome is reported.
 */
using System.Threading;
using System.Threading.Tasks;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Models.Dtos;
using System.Collections.Generic;
using OBRIVIK.MOB.APP.WALLET.Models.Responses;
namespace OBRIVIK.MOB.APP.WALLET.Services
{
    public interface IUserApiService
    {
        /// <summary>
        /// Overload that adds a pinMfa argument; the next overload takes the same credentials
        /// without it.
        /// </summary>
        Task<ApiResponse<UserDto>> LoginAsync(string username, string password, string facebookId, string appleId, string pinMfa, CancellationTokenSource cancellationTokenSource);
        Task<ApiResponse<UserDto>> LoginAsync(string username, string password, string facebookId, string appleId, CancellationTokenSource cancellationTokenSource);
        Task<ApiResponse<UserDto>> GetStatusAsync(string username, CancellationTokenSource cancellationTokenSource);
        Task<ApiResponse> SendEmailConfirmationAsync(string username, CancellationTokenSource cancellationTokenSource);
        /// <summary>
        /// RetrieveSecureCodeAsync and RetrieveUserSecureCodeAsync take identical arguments but
        /// return different payload types, RetrieveCodePasswordDto here and
        /// RetrieveCodePasswordResponse on the next member.
        /// </summary>
        Task<ApiResponse<RetrieveCodePasswordDto>> RetrieveSecureCodeAsync(UserDto user, TwoFactorAuthCodeType codeType, CancellationTokenSource cancellationTokenSource);
        Task<ApiResponse<RetrieveCodePasswordResponse>> RetrieveUserSecureCodeAsync(UserDto user, TwoFactorAuthCodeType codeType, CancellationTokenSource cancellationTokenSource);
        Task<ApiResponse<RetrieveCodePasswordResponse>> ConfirmSecureCodeAsync(UserDto user, string codePassword, TwoFactorAuthCodeType codeType, CancellationTokenSource cancellationTokenSource);
        /// <summary>
        /// Same as ConfirmSecureCodeAsync except for the extra oldEmail argument.
        /// </summary>
        Task<ApiResponse<RetrieveCodePasswordResponse>> ConfirmEmailSecureCodeAsync(UserDto user, string codePassword, string oldEmail, TwoFactorAuthCodeType codeType, CancellationTokenSource cancellationTokenSource);
        Task<ApiResponse> PasswordChangeWithCodeAsync(UserDto user, TwoFactorAuthCodeType codeType, CancellationTokenSource cancellationTokenSource);
        Task<ApiResponse> RegisterAsync(string username, string password, string name, string surnameFather, string codeMfa, CancellationTokenSource cancellationTokenSource);
        Task<ApiResponse> UpdateProfileAsync(UserDto userDto, CancellationTokenSource cancellationTokenSource);
        Task<ApiResponse> SetPasswordAsync(UserDto user, CancellationTokenSource cancellationTokenSource);
        /// <summary>
        /// Takes a UserDto plus pinMfa instead of a username and password.
        /// </summary>
        Task<ApiResponse<UserDto>> LoginBiometrics(UserDto userDto, string pinMfa, CancellationTokenSource cancellationTokenSource);
        Task<ApiResponse> LogOut(UserDto userDto, CancellationTokenSource cancellationTokenSource);
        Task<ApiResponse<List<QuestionDto>>> GetQuestionList(CancellationTokenSource cancellationTokenSource);
        /// <summary>
        /// Takes the user together with a list of AnswerDto; GetQuestionList is the member that
        /// returns QuestionDto items.
        /// </summary>
        Task<ApiResponse> CancelAccount(UserDto userDto, List<AnswerDto> answers, CancellationTokenSource cancellationTokenSource);
        Task<ApiResponse> ChangeMainEmailAsync(UserDto user, CancellationTokenSource cancellationTokenSource);
        Task<ApiResponse<PhoneNumberDto>> SetPhoneNumberAsync(PhoneNumberDto phoneNumber, CancellationTokenSource cancellationTokenSource);
        Task<ApiResponse<List<VerificationMethodDto>>> GetMfaMethodAsync(UserDto userDto, TwoFactorAuthCodeType codeType, CancellationTokenSource cancellationTokenSource);
        Task<ApiResponse> ActivationAccountMfaAsync(UserDto user, string codeMfa, CancellationTokenSource cancellationTokenSource);
        Task<ApiResponse<ValidateEmailResponse>> ValidateEmail(string email, CancellationTokenSource cancellationTokenSource);
    }
}
