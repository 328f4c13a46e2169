/*
 * Calls the app's CardApiService and EnrollmentApiService against the wallet server, checking
 * codes and results for adding, activating, reading, locking and enrolling cards. The constructor
 * restarts the server and signs in the seeded user synchronously, failing the test at once if that
 * sign-in fails. Every call below therefore runs in session, with only the seed's cards. Each test
 * makes its calls first and asserts afterwards, since later calls depend on the earlier ones.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Services;
using Xunit;

namespace OBRIVIK.MOB.APP.WALLET.Tests.Server
{
    /// <summary>
    /// Cards, balances, transactions, locking and the dynamic CVV, through the app's CardApiService and
    /// EnrollmentApiService against the wallet server, signed in as the seed's Ana.
    /// </summary>
    [Collection(WalletServerCollection.NAME)]
    public class CardTests
    {
        /// <summary>
        /// Seed cards linked to the user: an active card, and a card that the server reports as
        /// locked by fraud prevention.
        /// </summary>
        const string GROCERIES_CARD = "6001010000000011", FRAUD_LOCKED_CARD = "6005010000000045";
        /// <summary>
        /// Cards the server knows but has not linked to the user. The first asks for CVV and expiry
        /// when added; the second asks for employer data.
        /// </summary>
        const string CARD_WITH_CVV_TO_ADD = "6001010000000094", CARD_WITH_EMPLOYEE_DATA_TO_ADD = "6004010000000102";

        readonly WalletServerFixture server;

        static ICardApiService CardApi => ServiceLocator.Get<ICardApiService>();

        static IEnrollmentApiService EnrollmentApi => ServiceLocator.Get<IEnrollmentApiService>();

        public CardTests(WalletServerFixture server)
        {
            this.server = server;
            server.Restart();
            // A constructor cannot await, so the sign-in is waited on synchronously. The calls in
            // each test rely on the session it opens.
            Assert.True(WalletServerFixture.SignInAsync(WalletServerFixture.ANA_EMAIL, WalletServerFixture.ANA_PASSWORD).GetAwaiter().GetResult().IsSuccess());
        }

        /// <summary>
        /// Sets only the number and the product, so the server answers with whatever else it needs.
        /// </summary>
        static CardDto Card(string number, CardProduct product) => new CardDto(number) { ProductNullable = product };

        [Fact]
        public async Task AddingACardChecksWhatItsProductAsksFor()
        {
            // An unknown number answers 1. The CVV card without data answers 2207, a wrong CVV
            // answers 2215, and CVV 789 with expiry 03/30 adds the card as Active.
            var unknown = await CardApi.AddAsync(Card("6001019999999999", CardProduct.Optima), new CancellationTokenSource());
            var asksForCvv = await CardApi.AddAsync(Card(CARD_WITH_CVV_TO_ADD, CardProduct.Optima), new CancellationTokenSource());
            var wrongCvv = await CardApi.AddAsync(new CardDto(CARD_WITH_CVV_TO_ADD) { ProductNullable = CardProduct.Optima, ExpirationMonth = "03", ExpirationYear = "30", PhysicalCVV = "111" }, new CancellationTokenSource());
            var added = await CardApi.AddAsync(new CardDto(CARD_WITH_CVV_TO_ADD) { ProductNullable = CardProduct.Optima, ExpirationMonth = "03", ExpirationYear = "30", PhysicalCVV = "789" }, new CancellationTokenSource());
            // The employer card answers 5 until it is activated. A birth date one day off answers
            // 2215.
            var asksForEmployee = await CardApi.AddAsync(Card(CARD_WITH_EMPLOYEE_DATA_TO_ADD, CardProduct.TicketEmpresarial), new CancellationTokenSource());
            var wrongBirth = await CardApi.ActivateCardAsync(Card(CARD_WITH_EMPLOYEE_DATA_TO_ADD, CardProduct.TicketEmpresarial), new UserDto { EmployerNumber = "77120", DateOfBirth = new DateTime(1988, 4, 13) }, new CancellationTokenSource());
            var activated = await CardApi.ActivateCardAsync(Card(CARD_WITH_EMPLOYEE_DATA_TO_ADD, CardProduct.TicketEmpresarial), new UserDto { EmployerNumber = "77120", DateOfBirth = new DateTime(1988, 4, 12) }, new CancellationTokenSource());
            // The list starts with the most recently added card, then the one added before it,
            // then the seed's active card.
            var list = await CardApi.GetListAsync(new CancellationTokenSource());

            Assert.Equal("1", unknown.Code);
            Assert.Equal("2207", asksForCvv.Code);
            Assert.Equal("2215", wrongCvv.Code);
            Assert.Equal(CardStatus.Active, added.Result.Status);
            Assert.Equal("5", asksForEmployee.Code);
            Assert.Equal("2215", wrongBirth.Code);
            Assert.True(activated.IsSuccess());
            Assert.Equal(new[] { CARD_WITH_EMPLOYEE_DATA_TO_ADD, CARD_WITH_CVV_TO_ADD, GROCERIES_CARD }, list.Result.Take(3).Select(x => x.Number));
        }

        [Fact]
        public async Task BalanceAndTransactionsComeFromTheIssuer()
        {
            var list = await CardApi.GetListAsync(new CancellationTokenSource());
            // Balance is asked for with the list's own card objects.
            var balance = await CardApi.GetCardBalanceAsync(list.Result.First(x => x.Number == GROCERIES_CARD), new CancellationTokenSource());
            var fraudLocked = await CardApi.GetCardBalanceAsync(list.Result.First(x => x.Number == FRAUD_LOCKED_CARD), new CancellationTokenSource());
            var transactions = await CardApi.GetTransactionListAsync(balance.Result, new CancellationTokenSource());

            // After these calls, the session's FintechLegalInfo reports success.
            Assert.True(ServiceLocator.Get<ISessionService>().FintechLegalInfo.Success);
            Assert.Equal("1520.75", balance.Result.Balance);
            Assert.Equal(EnrollmentStatus.NoEnrolled, balance.Result.Enrollment.Status);
            // A fraud-locked card still returns a balance response, and its lock message carries a
            // number that is checked here.
            Assert.Equal(CardStatus.LockedByFraudPrevention, fraudLocked.Result.Status);
            Assert.Equal("5550100100", fraudLocked.Result.LockMessage.Number);
            Assert.Equal(4, transactions.Result.Count);
            // Comparing the transactions with the same list ordered by Date descending checks that
            // they arrive newest first.
            Assert.Equal(transactions.Result.OrderByDescending(x => x.Date), transactions.Result);
        }

        [Fact]
        public async Task LockedCardUnlocksAgain()
        {
            // A card built locally, with only number and product, is enough for lock, balance and
            // unlock.
            var card = Card(GROCERIES_CARD, CardProduct.Optima);
            var locked = await CardApi.LockAsync(card, new CancellationTokenSource());
            var whileLocked = await CardApi.GetCardBalanceAsync(card, new CancellationTokenSource());
            // Locking a card that is already locked answers an error rather than success.
            var lockedTwice = await CardApi.LockAsync(card, new CancellationTokenSource());
            var unlocked = await CardApi.UnlockAsync(card, new CancellationTokenSource());
            var afterUnlock = await CardApi.GetCardBalanceAsync(card, new CancellationTokenSource());

            Assert.True(locked.IsSuccess());
            Assert.Equal(CardStatus.Locked, whileLocked.Result.Status);
            Assert.Equal(ApiResponseType.Error, lockedTwice.Type);
            Assert.True(unlocked.IsSuccess());
            Assert.Equal(CardStatus.Active, afterUnlock.Result.Status);
        }

        [Fact]
        public async Task EnrolmentNeedsTheCodeAndTheCardDataThenGivesADynamicCvv()
        {
            // Enrolling without a code answers 2209. After a CvvActivation code is sent, a wrong
            // CVV answers 2212 and the right one enrols the card.
            var withoutCode = await EnrollmentApi.EnrollAsync(GROCERIES_CARD, "0829", "123", null, (int)CardProduct.Optima, new CancellationTokenSource());
            await ServiceLocator.Get<IUserApiService>().RetrieveSecureCodeAsync(new UserDto { Email = WalletServerFixture.ANA_EMAIL }, TwoFactorAuthCodeType.CvvActivation, new CancellationTokenSource());
            var code = server.LastCodeSentTo(WalletServerFixture.ANA_EMAIL);
            var wrongCvv = await EnrollmentApi.EnrollAsync(GROCERIES_CARD, "0829", "999", code, (int)CardProduct.Optima, new CancellationTokenSource());
            var enrolled = await EnrollmentApi.EnrollAsync(GROCERIES_CARD, "0829", "123", code, (int)CardProduct.Optima, new CancellationTokenSource());
            // Two requests in a row return the same three digits, with an expiry between 1 and 60.
            // A card that was never enrolled gets an error.
            var cvv = await EnrollmentApi.GenerateCvvAsync(GROCERIES_CARD, (int)CardProduct.Optima, new CancellationTokenSource());
            var again = await EnrollmentApi.GenerateCvvAsync(GROCERIES_CARD, (int)CardProduct.Optima, new CancellationTokenSource());
            var notEnrolled = await EnrollmentApi.GenerateCvvAsync("6002010000000037", (int)CardProduct.TicketRestaurante, new CancellationTokenSource());
            // Two stores are enrolled for Optima.
            var stores = await EnrollmentApi.GetEnrolledStoresAsync((int)CardProduct.Optima, new CancellationTokenSource());

            Assert.Equal("2209", withoutCode.Code);
            Assert.Equal("2212", wrongCvv.Code);
            Assert.True(enrolled.IsSuccess());
            Assert.Matches("^[0-9]{3}$", cvv.Result.DynamicCvv);
            Assert.InRange(cvv.Result.ExpireTimeCvv, 1, 60);
            Assert.Equal(cvv.Result.DynamicCvv, again.Result.DynamicCvv);
            Assert.Equal(ApiResponseType.Error, notEnrolled.Type);
            Assert.Equal(2, stores.Result.Count);
        }
    }
}
