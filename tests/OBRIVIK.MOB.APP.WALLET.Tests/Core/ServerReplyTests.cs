/*
 * Builds BaseResponse objects from a success flag and an error list, then checks the three
 * extension readings the screens rely on: response type, error code, and message with its default
 * alert text. A separate theory feeds sign-in error codes to HandleErrorSessionFactory.Create and
 * checks the handler type that comes back. TestPlatform.Init runs before the extension checks
 * because the expected default text is read from the IStringsService registered in ServiceLocator.
 */
using System;
using System.Collections.Generic;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Helpers.Session;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Models.Dtos;
using OBRIVIK.MOB.APP.WALLET.Models.Responses;
using OBRIVIK.MOB.APP.WALLET.Services;
using Xunit;

namespace OBRIVIK.MOB.APP.WALLET.Tests.Core
{
    /// <summary>
    /// How a decrypted server reply becomes the ApiResponse the screens read (the BaseResponse extensions
    /// WalletApiService.PostAsync applies), and which handler a sign-in error code reaches.
    /// </summary>
    public class ServerReplyTests
    {
        /// <summary>
        /// The type is Error only when an error with a non-empty message exists and Success is not
        /// true. Success true with an error stays Success. An error with an empty message is still
        /// Success: its code is kept, but the message falls back to the default text. With two
        /// errors, the first one's code and message are reported.
        /// </summary>
        [Theory]
        // Success flag, first error (code, message), second error message; then type, code, message (null = default alert text)
        [InlineData(true, null, null, null, ApiResponseType.Success, "", null)]
        [InlineData(false, "3", "Wrong password", null, ApiResponseType.Error, "3", "Wrong password")]
        [InlineData(null, "404", "Unknown e-mail", null, ApiResponseType.Error, "404", "Unknown e-mail")]
        [InlineData(true, "7", "Attempts left: 2", null, ApiResponseType.Success, "7", "Attempts left: 2")]
        [InlineData(false, "550", "", null, ApiResponseType.Success, "550", null)]
        [InlineData(false, "", "First", "Second", ApiResponseType.Error, "", "First")]
        public void ReplyBecomesApiResponse(bool? success, string code, string message, string secondMessage,
            ApiResponseType expectedType, string expectedCode, string expectedMessage)
        {
            TestPlatform.Init();
            var errors = new List<ErrorDto>();
            // A null code adds no error at all, which differs from a row with an empty code.
            if (code != null)
            {
                errors.Add(new ErrorDto { Code = code, Message = message });
            }
            if (secondMessage != null)
            {
                // The second error gets its own code, so a row can show that the first entry's
                // code is the one reported.
                errors.Add(new ErrorDto { Code = "1", Message = secondMessage });
            }
            var reply = new BaseResponse { Success = success, ErrorList = errors };

            Assert.Equal(expectedType, reply.GetTypeBasedOnErrorAndSuccess());
            Assert.Equal(expectedCode, reply.GetErrorCode());
            // A null expected message stands for the default alert text.
            Assert.Equal(expectedMessage ?? ServiceLocator.Get<IStringsService>().AlertErrorDefault, reply.GetErrorOrDefault());
        }

        [Fact]
        public void MissingReplyIsSuccessWithDefaultText()
        {
            TestPlatform.Init();
            // The extensions are called on a null reference, which an extension method allows. A
            // missing reply reads as Success with an empty code and the default text.
            BaseResponse reply = null;

            Assert.Equal(ApiResponseType.Success, reply.GetTypeBasedOnErrorAndSuccess());
            Assert.Equal(string.Empty, reply.GetErrorCode());
            Assert.Equal(ServiceLocator.Get<IStringsService>().AlertErrorDefault, reply.GetErrorOrDefault());
        }

        /// <summary>
        /// Codes match as exact strings, so "0404" does not reach the 404 handler, and unknown,
        /// empty or null codes fall to HandleGeneralError. Several codes share a handler; for
        /// example, 551 and 552 both reach HandleExpiredToken.
        /// </summary>
        [Theory]
        [InlineData("3", typeof(HandleLocked))]
        [InlineData("7", typeof(HandleLocked))]
        [InlineData("404", typeof(HandleUnregister))]
        [InlineData("550", typeof(HandleAnotherSession))]
        [InlineData("551", typeof(HandleExpiredToken))]
        [InlineData("552", typeof(HandleExpiredToken))]
        [InlineData("453", typeof(HandleRequireMfa))]
        [InlineData("454", typeof(HandleRequireMfa))]
        [InlineData("666", typeof(HandleAppUpdateRequired))]
        [InlineData("10007", typeof(HandleAccountInactive))]
        [InlineData("10005", typeof(HandleLockedFraudPrevention))]
        [InlineData("10006", typeof(HandleLockedFraudPrevention))]
        [InlineData("2209", typeof(HandleLockedFraudPrevention))]
        [InlineData("1", typeof(HandleGeneralError))]
        [InlineData("0404", typeof(HandleGeneralError))]
        [InlineData("", typeof(HandleGeneralError))]
        [InlineData(null, typeof(HandleGeneralError))]
        public void SignInErrorCodeReachesHandler(string code, Type expectedHandler)
        {
            // Only the type of the returned handler is checked.
            Assert.IsType(expectedHandler, HandleErrorSessionFactory.Create(code));
        }
    }
}
