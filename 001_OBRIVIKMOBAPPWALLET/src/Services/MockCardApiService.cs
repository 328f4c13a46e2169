/*
 * Stands in for the card API with an in-memory card list that every instance shares. Each call
 * waits briefly, then reads or changes that list and returns a canned ApiResponse. GetListAsync
 * picks its outcome from a fixed scenario number, caches successful results and fills the
 * session's legal links. AddAsync and ActivatePlasticLessCardAsync keep per-instance counters that
 * step through fixed error responses before a call succeeds. A successful add appends its card to
 * the shared list, so later list, lock and balance calls see it. The static enrollment helpers
 * read and change the same list without an instance.
 */
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Models.Responses;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace OBRIVIK.MOB.APP.WALLET.Services
{
    public class MockCardApiService : ICardApiService
    {
        #region Properties

        /// <summary>
        /// The field is readonly and has no constructor assigning it, so GetListAsync always takes
        /// the branch for 4. Choosing another scenario means editing this initializer.
        /// </summary>
        private readonly int counter = 4; // 0= api error, 1=no internet, 2=empty list, 3=one_card, 4= api_success
        /// <summary>
        /// Task.Delay reads this as milliseconds, so most calls pause for about 2 ms.
        /// ReorderCardsAsync and CancelAsync wait 1000 ms instead.
        /// </summary>
        private const int MAX_DELAY = 2;
        private const int GET_LIST_ERROR_SERVER = 0;
        private const int GET_LIST_ERROR_INTERNET = 1;
        private const int GET_LIST_EMPTY_LIST = 2;
        private const int GET_LIST_ONE_CARD = 3;
        private const int GET_LIST_MANY_CARDS = 4;
        /// <summary>
        /// GetTransactionListAsync passes this name to FileTo for every card.
        /// </summary>
        private const string TRANSACTION_GET_LIST_JSON = "Responses.TransactionGetList_Result";
        private const string URL_LANDING = "https://www.vouchers.example/conoce-tu-tarjeta/vale-despensas32/";
        private const string URL_LOCKTON = "https://www.belockton.com/PARTNER/?utm_source=App&utm_medium=AppMTW&utm_campaign=Salud%20y%20bienestar#/";
        private const string URL_MEDICATO = "https://bewell.medicato.com/";
        private const string URL_WOS = "https://www.getwos.co/partner";
        /// <summary>
        /// The list is static, so one copy serves all instances for the life of the process.
        /// AddAsync appends to it, RemoveAsync deletes from it, and the lock, unlock, cancel,
        /// activation and enrollment methods change its entries in place.
        /// </summary>
        private static readonly IList<CardDto> cards = new List<CardDto>
        {
            new CardDto
            {
                Number = "6363182136364312",
                ProductNullable = CardProduct.Optima,
                Balance = "96.00",
                StatusNullable = CardStatus.Active,
                Enrollment = new EnrollmentDto { Status = EnrollmentStatus.Enrolled },
                LandingUrl = new Uri(URL_LANDING),
                HasSmartTicketNullable = false,
                HasServicesPayNullable = true,
                HasForwardPaymentNullable = false,
                HasLocktonNullable = true,
                LocktonUrl = new Uri(URL_LOCKTON),
                HasMedicatoNullable = true,
                MedicatoUrl = new Uri(URL_MEDICATO),
                WosData = URL_WOS
            },
            new CardDto
            {
                Number = "6363182036361243",
                ProductNullable = CardProduct.OptimaPlus,
                Balance = "95.00",
                StatusNullable = CardStatus.Active,
                Enrollment = new EnrollmentDto { Status = EnrollmentStatus.NoEnrolled },
                LandingUrl = new Uri(URL_LANDING),
                HasSmartTicketNullable = false,
                HasServicesPayNullable = true,
                HasForwardPaymentNullable = false,
                HasLocktonNullable = true,
                LocktonUrl = new Uri(URL_LOCKTON),
                HasMedicatoNullable = true,
                MedicatoUrl = new Uri(URL_MEDICATO),
                WosData = URL_WOS
            }
        };
        /// <summary>
        /// Index into AddAsync's four canned responses. It counts 0 to 3 and goes back to 0 after
        /// the successful fourth call.
        /// </summary>
        private int COUNT_ERROR_ADD_CARD = 0;

        /// <summary>
        /// Counts ActivatePlasticLessCardAsync calls on this instance. Calls 1 to 3 fail, and the
        /// fourth succeeds and resets the count to 0.
        /// </summary>
        private int activatePlasticLessCardAux = 0;

        /// <summary>
        /// The cache service is fetched from ServiceLocator on each access rather than stored.
        /// </summary>
        private static ICacheService Cache => ServiceLocator.Get<ICacheService>();

        #endregion Properties

        #region Public methods

        public async Task<ApiResponse<IList<CardDto>>> GetListAsync(CancellationTokenSource cancellationTokenSource)
        {
            await Task.Delay(MAX_DELAY);
            ApiResponse<IList<CardDto>> response;
            switch (counter)
            {
                case GET_LIST_ERROR_SERVER:
                    response = new ApiResponse<IList<CardDto>>(ApiResponseType.InternalServerError);
                    break;

                case GET_LIST_ERROR_INTERNET:
                    response = new ApiResponse<IList<CardDto>>(ApiResponseType.NoInternet);
                    break;

                case GET_LIST_EMPTY_LIST:
                    response = new ApiResponse<IList<CardDto>>(new List<CardDto>());
                    break;

                case GET_LIST_ONE_CARD:
                    // Only the first card is returned, converted to its basic form.
                    response = new ApiResponse<IList<CardDto>>(new List<CardDto> { cards.First().ToBasicCard() });
                    break;

                case GET_LIST_MANY_CARDS:
                    response = new ApiResponse<IList<CardDto>>(GetBasicCardList(cards.Clone()));
                    break;

                default:
                    response = new ApiResponse<IList<CardDto>>(GetBasicCardList(cards.Clone()));
                    break;
            }

            #region Update cache

            if (response.IsSuccess())
            {
                // Only successful responses reach the cache. It receives a new list holding the
                // response's cards, not the response's own list object.
                await Cache.SetCachedCardsAsync(new List<CardDto>(response.Result));
            }

            #endregion Update cache

            // This runs after the switch with no condition, so the session's legal links are
            // replaced on every call, including error outcomes.
            ServiceLocator.Get<ISessionService>().FintechLegalInfo = new LegalContainerDto
            {
                Success = true,
                Legales = new List<LegalLinkDto>
                {
                    new LegalLinkDto
                    {
                        Label = "Contacto UNE",
                        Link = "www.google.com"
                    },
                    new LegalLinkDto
                    {
                        Label = "Términos y condiciones",
                        Link = "www.google.com/images"

                    },
                    new LegalLinkDto
                    {
                        Label = "Aviso de privacidad",
                        Link = "www.google.com/maps"

                    },
                },
            };
            return response;
        }

        public async Task<ApiResponse<CardDto>> GetCardBalanceAsync(CardDto card, CancellationTokenSource cancellationTokenSource)
        {
            await Task.Delay(MAX_DELAY);
            var response = new ApiResponse<CardDto>();
            // The branch depends on the card's position in the shared list, or -1 when it is
            // absent. Cases 7 and 8 can only be reached after AddAsync has grown the list to at
            // least 8 or 9 cards.
            switch (cards.IndexOf(cards.FirstOrDefault(x => x.Number == card.Number)))
            {
                case 7:
                    response.Type = ApiResponseType.InternalServerError;
                    break;
                case 8:
                    response.Type = ApiResponseType.NoInternet;
                    break;
                default:
                    response.Type = ApiResponseType.Success;
                    response.Result = cards.FirstOrDefault(x => x.Number == card.Number).Clone();
                    break;
            }

            #region Update cache

            if (response.IsSuccess())
            {
                // A successful balance is written to the cache wrapped in a Cache<CardDto>.
                await Cache.SetCardAsync(new Cache<CardDto>(response.Result));
            }

            #endregion Update cache

            return response;
        }

        public async Task<ApiResponse<CardDto>> AddAsync(CardDto card, CancellationTokenSource cancellationTokenSource)
        {
            // A null card yields a null task result, not an ApiResponse.
            if (card == null)
                return null;
            await Task.Delay(MAX_DELAY);
            var c = card.Number.GenerateCard();
            c.StatusNullable = CardStatus.Active;

            var request = new List<ApiResponse<CardDto>>
            {
                new ApiResponse<CardDto>
                {
                    Code = "2207",
                    Type = ApiResponseType.Error,
                    Result = new CardDto()
                },
                new ApiResponse<CardDto>
                {
                    Code = "3002",
                    Type = ApiResponseType.Error,
                    Result = new CardDto()
                },
                new ApiResponse<CardDto>
                {
                    Code = "10022",
                    Type = ApiResponseType.Error,
                    Result = new CardDto()
                },
                new ApiResponse<CardDto>{ Result = c}
            };

            // Calls on one instance step through the list in order. The first returns 2207, the
            // second 3002, the third 10022 and the fourth the success response. Because that
            // success response holds c itself, the fields set below also appear in what the caller
            // receives.
            ApiResponse<CardDto> item = request[COUNT_ERROR_ADD_CARD];
            COUNT_ERROR_ADD_CARD++;
            if (request.Count == COUNT_ERROR_ADD_CARD)
            {
                COUNT_ERROR_ADD_CARD = 0;
                c.Balance = "100.10";
                c.StatusNullable = CardStatus.Active;
                c.Enrollment = new EnrollmentDto { Status = EnrollmentStatus.NoEnrolled };
                
                c.LandingUrl = new Uri(URL_LANDING);
                c.HasSmartTicketNullable = false;
                c.HasServicesPayNullable = true;
                c.HasForwardPaymentNullable = false;
                c.HasLocktonNullable = true;
                c.LocktonUrl = new Uri(URL_LOCKTON);
                c.HasMedicatoNullable = true;
                c.MedicatoUrl = new Uri(URL_MEDICATO);
                c.WosData = URL_WOS;
                // The card goes into the shared list, so GetListAsync returns it afterwards.
                // Adding the same number again creates a duplicate, and the First lookups
                // elsewhere then match the earlier entry.
                cards.Add(c);
            }
            return item;
        }

        public async Task<ApiResponse<CardDto>> ActivateCardAsync(CardDto card, UserDto user, CancellationTokenSource cancellationTokenSource)
        {
            if (card == null)
                return null;
            await Task.Delay(MAX_DELAY);
            // The activated card is a new object built from the number. The matching entry in the
            // shared list is left unchanged.
            var c = card.Number.GenerateCard();
            c.StatusNullable = CardStatus.Active;
            return new ApiResponse<CardDto>(c);
        }

        public async Task<ApiResponse> RemoveAsync(CardDto card, CancellationTokenSource cancellationTokenSource)
        {
            await Task.Delay(MAX_DELAY);
            // First throws InvalidOperationException when the number is not in the list. The same
            // applies to the lock, unlock, cancel and plastic-less activation lookups.
            cards.RemoveAt(cards.IndexOf(cards.First(x => x.Number == card.Number)));
            return new ApiResponse(ApiResponseType.Success);
        }

        private static IList<CardDto> GetBasicCardList(IEnumerable<CardDto> cardList)
        {
            var basicCardList = new List<CardDto>();
            // Each card is converted with ToBasicCard into a new list that the caller receives.
            cardList.ToList().ForEach(x => basicCardList.Add(x.ToBasicCard()));
            return basicCardList;
        }

        public async Task<ApiResponse> LockAsync(CardDto card, CancellationTokenSource cancellationTokenSource)
        {
            await Task.Delay(MAX_DELAY);
            // The status changes on the shared entry, so later list and balance calls report the
            // card as Locked.
            cards[cards.IndexOf(cards.First(x => x.Number == card.Number))].StatusNullable = CardStatus.Locked;
            return new ApiResponse(ApiResponseType.Success);
        }

        public async Task<ApiResponse> UnlockAsync(CardDto card, CancellationTokenSource cancellationTokenSource)
        {
            await Task.Delay(MAX_DELAY);
            cards[cards.IndexOf(cards.First(x => x.Number == card.Number))].StatusNullable = CardStatus.Active;
            return new ApiResponse(ApiResponseType.Success);
        }

        public async Task<ApiResponse<List<TransactionDto>>> GetTransactionListAsync(CardDto card, CancellationTokenSource cancellationTokenSource)
        {
            await Task.Delay(MAX_DELAY);
            // The same transaction set is returned whatever card is passed.
            return new ApiResponse<List<TransactionDto>>(TRANSACTION_GET_LIST_JSON.FileTo<TransactionGetListResponse>().Transactions);
        }

        /// <summary>
        /// First throws when no card has this number. Otherwise the card's Enrollment is replaced
        /// with a new object holding only the given status.
        /// </summary>
        public static void ChangeEnrollmentState(string cardNumber, EnrollmentStatus enrollmentStatus)
        {
            cards.First(x => x.Number == cardNumber).Enrollment = new EnrollmentDto
            {
                Status = enrollmentStatus
            };
        }

        public static EnrollmentStatus GetEnrollmentState(string cardNumber)
        {
            // Returns None when the card exists but has no Enrollment. An unknown number throws
            // from First instead.
            return cards.First(x => x.Number == cardNumber)?.Enrollment?.Status ?? EnrollmentStatus.None;
        }

        public async Task<ApiResponse> ReorderCardsAsync(IList<CardDto> cards, CancellationTokenSource cancellationTokenSource)
        {
            // The parameter named cards hides the static field, so the new order is not stored and
            // only the 1000 ms delay is simulated.
            await Task.Delay(1000);
            return new ApiResponse(ApiResponseType.Success);
        }

        public async Task<ApiResponse<string>> CancelAsync(CardDto card, CancellationTokenSource cancellationTokenSource)
        {
            await Task.Delay(1000);
            // Marks the shared entry as Canceled and returns a fixed string as the result.
            cards.First(x => x.Number == card.Number).StatusNullable = CardStatus.Canceled;
            return new ApiResponse<string>("123456");
        }

        #endregion Public methods

        public async Task<ApiResponse<ValidatePayrollNumberDto>> ActivatePlasticLessCardAsync(CardDto card, string payrollNumber, CancellationTokenSource cancellationTokenSource)
        {
            await Task.Delay(MAX_DELAY);
            // Calls 1 and 2 return code 600 with the attempt message. Call 3 returns 601 with
            // CurrentDate set to now, FechaValidacionError set 10 seconds earlier and TimeLocked
            // set to 24. Call 4 resets the count and activates the card. The lookup below runs
            // before the switch, so an unknown card throws even on the error calls.
            activatePlasticLessCardAux++;
            var myCard = cards[cards.IndexOf(cards.First(x => x.Number == card.Number))];
            switch (activatePlasticLessCardAux)
            {
                case 1:
                    return new ApiResponse<ValidatePayrollNumberDto>("600", ApiResponseType.Error, "Número de nómina incorrecto |  1 intento de 3");
                case 2:
                    return new ApiResponse<ValidatePayrollNumberDto>("600", ApiResponseType.Error, "Número de nómina incorrecto |  2 intento de 3");

                case 3:
                    return new ApiResponse<ValidatePayrollNumberDto>("601", ApiResponseType.Error, string.Empty)
                    {
                        Result = new ValidatePayrollNumberDto
                        {
                            CurrentDate = DateTime.Now,
                            FechaValidacionError = DateTime.Now.AddSeconds(-10),
                            TimeLocked = 24
                        }
                    };
                default:
                    activatePlasticLessCardAux = 0;
                    myCard.StatusNullable = CardStatus.Active;
                    return new ApiResponse<ValidatePayrollNumberDto>(ApiResponseType.Success);
            }
        }

        public async Task<ApiResponse<Uri>> GenerateEcomponentUriAsync(CardDto card,
            CancellationTokenSource cancellationTokenSource)
        {
            await Task.Delay(2);
            // The cast selects the constructor that takes a Uri result, so the response carries a
            // null Uri.
            return new ApiResponse<Uri>((Uri)null);
        }
    }
}
