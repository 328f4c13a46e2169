/*
 * Stands in for the enrollment backend when the Mock environment is selected, answering each call
 * after a one-second delay with canned data. Both confirmation overloads share one attempt counter
 * that steps through in-process, blocked, expired and enrolled results on successive calls.
 * GetConfirmError turns that counter into an HTML message. Enrollment and card-based confirmation
 * also change card state through MockCardApiService, so mock card queries reflect the result.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Models;

namespace OBRIVIK.MOB.APP.WALLET.Services
{
    public class MockEnrollmentApiService : IEnrollmentApiService
    {
        /// <summary>
        /// This counter is shared by both ConfirmCodeAsync overloads and read by GetConfirmError.
        /// It is only ever decremented, so the sequence runs once per instance.
        /// </summary>
        int confirmAttemptCounter = 3;
        const string AmazonLink = "https://www.amazon.com.mx/";
        const string AliExpressLink = "https://es.aliexpress.com/";

        public async Task<ApiResponse<EnrollmentDto>> GenerateCvvAsync(string cardNumber, int productIdentifier, CancellationTokenSource cancellationToken)
        {
            await Task.Delay(1000); //Wait a second.

            // This returns a fixed CVV with an ExpireTimeCvv of 30 and ignores the card number and
            // product.
            return new ApiResponse<EnrollmentDto>(new EnrollmentDto
            {
                ExpireTimeCvv = 30,
                DynamicCvv = "123"
            });
        }

        public async Task<ApiResponse<EnrollmentDto>> EnrollAsync(string cardNumber, string expirationDate, string cvv, string code, int productIdentifier, CancellationTokenSource cancellationToken)
        {
            await Task.Delay(1000); //Wait a second.

            // A null code is the only failure path. It returns error code "2209" and leaves card
            // state untouched.
            if (code is null)
            {
                return new ApiResponse<EnrollmentDto>("2209", ApiResponseType.Error, "The card can not be enrolled because you need additional date for activation.");
            }

            // This marks the card as enrolled in the mock card service. The success response
            // carries no EnrollmentDto.
            MockCardApiService.ChangeEnrollmentState(cardNumber, EnrollmentStatus.Enrolled);

            return new ApiResponse<EnrollmentDto>(ApiResponseType.Success);
        }

        public async Task<ApiResponse<EnrollmentDto>> ConfirmCodeAsync(string code, string token, CancellationTokenSource cancellationToken)
        {
            await Task.Delay(1000); //Wait a second.

            // The counter is decremented before the branches. Starting from 3, calls one and two
            // return InProccess with 2 and 1 attempts left, call three reaches 0 and returns
            // Blocked, and call four reaches -1 and returns Expired. Call five and later fall
            // through to Enrolled.
            confirmAttemptCounter--;
            if (confirmAttemptCounter > 0)
            {
                return new ApiResponse<EnrollmentDto>(new EnrollmentDto
                {
                    Status = EnrollmentStatus.InProccess,
                    EnrollmentMessage = GetConfirmError(),
                })
                {
                    // GetConfirmError runs after the decrement, so the message shows the attempts
                    // that remain, for example 2 on the first call.
                    ErrorMessage = GetConfirmError()
                };
            }

            if (confirmAttemptCounter == 0)
            {
                // The lock window starts now and ends three minutes later, and CurrentDate is also
                // set to now.
                return new ApiResponse<EnrollmentDto>(new EnrollmentDto
                {
                    Status = EnrollmentStatus.Blocked,
                    StartDateLock = DateTime.Now,
                    EndDateLock = DateTime.Now.AddMinutes(3),
                    CurrentDate = DateTime.Now
                });
            }

            if (confirmAttemptCounter == -1)
            {
                return new ApiResponse<EnrollmentDto>(new EnrollmentDto
                {
                    Status = EnrollmentStatus.Expired
                });
            }

            return new ApiResponse<EnrollmentDto>(new EnrollmentDto
            {
                Status = EnrollmentStatus.Enrolled
            });
        }

        public async Task<ApiResponse<EnrollmentDto>> ConfirmCodeAsync(string code, string cardNumber, int productIdentifier, CancellationTokenSource cancellationToken)
        {
            await Task.Delay(1000); //Wait a second.

            // This overload uses the same counter and sequence as the token overload. Because the
            // counter is shared, calls to either overload advance it.
            confirmAttemptCounter--;
            if (confirmAttemptCounter > 0)
            {
                return new ApiResponse<EnrollmentDto>(new EnrollmentDto
                {
                    Status = EnrollmentStatus.InProccess,
                    EnrollmentMessage = GetConfirmError()
                })
                {
                    ErrorMessage = GetConfirmError()
                };
            }

            if (confirmAttemptCounter == 0)
            {
                return new ApiResponse<EnrollmentDto>(new EnrollmentDto
                {
                    Status = EnrollmentStatus.Blocked,
                    StartDateLock = DateTime.Now,
                    EndDateLock = DateTime.Now.AddMinutes(3),
                    CurrentDate = DateTime.Now
                });
            }

            if (confirmAttemptCounter == -1)
            {
                return new ApiResponse<EnrollmentDto>(new EnrollmentDto
                {
                    Status = EnrollmentStatus.Expired
                });
            }

            // On the fall-through path, the card is set to InProccess in the mock card service
            // while the response reports Enrolled.
            MockCardApiService.ChangeEnrollmentState(cardNumber, EnrollmentStatus.InProccess);

            return new ApiResponse<EnrollmentDto>(new EnrollmentDto
            {
                Status = EnrollmentStatus.Enrolled
            });
        }

        /// <summary>
        /// This always succeeds and does not look at the token.
        /// </summary>
        public async Task<ApiResponse> ResendEmailAsync(string token, CancellationTokenSource cancellationToken)
        {
            await Task.Delay(1000); //Wait a second.

            return new ApiResponse(ApiResponseType.Success);
        }

        /// <summary>
        /// This always succeeds and does not look at the card or product.
        /// </summary>
        public async Task<ApiResponse> ResendEmailAsync(string cardNumber, int productIdentifier, CancellationTokenSource cancellationToken)
        {
            await Task.Delay(1000); //Wait a second.

            return new ApiResponse(ApiResponseType.Success);
        }

        public async Task<ApiResponse<List<EnrolledStoreDto>>> GetEnrolledStoresAsync(string token, CancellationTokenSource cancellationToken)
        {
            await Task.Delay(1000); //Wait a second.

            // The same two fixed stores come back whatever the token is. Each Url is parsed from
            // the class constants.
            var stores = new List<EnrolledStoreDto>
            {
                new EnrolledStoreDto{ Name = "Amazon", Url = new Uri(AmazonLink) },
                new EnrolledStoreDto{ Name = "AliExpress", Url = new Uri(AliExpressLink) }
            };

            return new ApiResponse<List<EnrolledStoreDto>>(stores);
        }

        public async Task<ApiResponse<List<EnrolledStoreDto>>> GetEnrolledStoresAsync(int productIdentifier, CancellationTokenSource cancellationToken)
        {
            // This returns the same list as the token overload.
            await Task.Delay(1000); //Wait a second.

            var stores = new List<EnrolledStoreDto>
            {
                new EnrolledStoreDto{ Name = "Amazon", Url = new Uri(AmazonLink) },
                new EnrolledStoreDto{ Name = "AliExpress", Url = new Uri(AliExpressLink) }
            };

            return new ApiResponse<List<EnrolledStoreDto>>(stores);
        }

        /// <summary>
        /// Builds an HTML fragment with an inline style and the complementary colour from the
        /// colours service. The current counter value is embedded in a Spanish line meaning "you
        /// have N more attempts".
        /// </summary>
        string GetConfirmError() =>
            $"<html><head><link href='https://fonts.googleapis.com/css?family=Montserrat' rel='stylesheet'><style>body{{font-family: 'Montserrat';font-size: 16px;}}</style></head><body><p style=\"text-align: center;background: transparent;color: #{ServiceLocator.Get<IColorsService>().Complementary};font-weight: 100;\">Tienes <strong style=\"font-weight: 600;\">{confirmAttemptCounter}</strong> intentos más </p></body></html>";
    }
}
