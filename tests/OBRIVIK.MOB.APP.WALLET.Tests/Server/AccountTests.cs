/*
 * Calls the app's UserApiService and the fixture's SignInAsync directly against the wallet server,
 * with no device UI, and checks response codes and results. The constructor restarts the shared
 * server, so each test begins from the seed alone. One-time codes are read back through
 * server.LastCodeSentTo, which returns the last code the server sent to an address. Within each
 * test the calls run in order and the assertions come afterwards, because each call changes the
 * server state that the next call sees.
 */
using System;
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
    /// Sign-in, registration and one-time codes, through the app's UserApiService against the wallet server.
    /// </summary>
    [Collection(WalletServerCollection.NAME)]
    public class AccountTests
    {
        readonly WalletServerFixture server;

        /// <summary>
        /// Resolved from ServiceLocator on each read, so the tests use the same service the app
        /// registers.
        /// </summary>
        static IUserApiService UserApi => ServiceLocator.Get<IUserApiService>();

        public AccountTests(WalletServerFixture server)
        {
            this.server = server;
            server.Restart();
        }

        [Fact]
        public async Task ThirdWrongPasswordLocksTheAccountWithTimeLeft()
        {
            // Three wrong passwords, then the right one. All four answers are kept and checked
            // afterwards.
            var first = await WalletServerFixture.SignInAsync(WalletServerFixture.ANA_EMAIL, "Wrong1234");
            var second = await WalletServerFixture.SignInAsync(WalletServerFixture.ANA_EMAIL, "Wrong1234");
            var third = await WalletServerFixture.SignInAsync(WalletServerFixture.ANA_EMAIL, "Wrong1234");
            // The right password after the third failure still answers 7, so the lock holds even
            // against the correct password.
            var right = await WalletServerFixture.SignInAsync(WalletServerFixture.ANA_EMAIL, WalletServerFixture.ANA_PASSWORD);

            // The failure count rises 1, 2, 3. The first two failures answer 3; the third switches
            // to 7.
            Assert.Equal(("3", 1), (first.Code, first.Result.LoginFailedAttemptsCount));
            Assert.Equal(("3", 2), (second.Code, second.Result.LoginFailedAttemptsCount));
            Assert.Equal(("7", 3), (third.Code, third.Result.LoginFailedAttemptsCount));
            // The range of 14 to 15 minutes allows for the time spent between the third call and
            // this check.
            Assert.InRange(third.Result.TimeRemainingToUnlock.Value, TimeSpan.FromMinutes(14), TimeSpan.FromMinutes(15));
            Assert.Equal("7", right.Code);
            // An unknown address answers 404, and an unconfirmed account answers 10007.
            Assert.Equal("404", (await WalletServerFixture.SignInAsync("nobody@mail.example", "Wallet2024")).Code);
            Assert.Equal("10007", (await WalletServerFixture.SignInAsync(WalletServerFixture.MIA_UNCONFIRMED_EMAIL, "Pending2024")).Code);
        }

        [Fact]
        public async Task RegistrationNeedsTheEmailedCode()
        {
            const string email = "new.user@mail.example";
            var taken = await UserApi.ValidateEmail(WalletServerFixture.ANA_EMAIL, new CancellationTokenSource());
            var free = await UserApi.ValidateEmail(email, new CancellationTokenSource());
            var sent = await UserApi.RetrieveSecureCodeAsync(new UserDto { Email = email, Name = "Nora" }, TwoFactorAuthCodeType.Register, new CancellationTokenSource());
            // Registering with a code that was never sent answers 453. The code the server really
            // sent then succeeds.
            var withoutCode = await UserApi.RegisterAsync(email, "Newuser2024", "Nora", "Diaz", "000000", new CancellationTokenSource());
            var registered = await UserApi.RegisterAsync(email, "Newuser2024", "Nora", "Diaz", server.LastCodeSentTo(email), new CancellationTokenSource());
            var signedIn = await WalletServerFixture.SignInAsync(email, "Newuser2024");

            Assert.False(taken.Result.IsEmailAvailable);
            // A taken address also returns an error colour, D32F2F.
            Assert.Equal("D32F2F", taken.Result.ErrorHexColor);
            Assert.True(free.Result.IsEmailAvailable);
            Assert.True(sent.IsSuccess());
            Assert.Equal("453", withoutCode.Code);
            Assert.True(registered.IsSuccess());
            // The new account can sign in at once, with the given name and the status Active.
            Assert.Equal(("Nora", UserStatus.Active), (signedIn.Result.Name, signedIn.Result.Status));
        }

        [Fact]
        public async Task ThirdWrongCodeLocksTheCodeAndTheRightOneThenChangesThePassword()
        {
            var user = new UserDto { Email = WalletServerFixture.ANA_EMAIL };
            // A password-change code is requested outside a session. One wrong try answers 453,
            // and the right code returns the user with identifier 1001.
            await UserApi.RetrieveSecureCodeAsync(user, TwoFactorAuthCodeType.CodeChangePasswordOutSession, new CancellationTokenSource());
            var code = server.LastCodeSentTo(WalletServerFixture.ANA_EMAIL);
            var wrong = await UserApi.ConfirmSecureCodeAsync(user, "000000", TwoFactorAuthCodeType.CodeChangePasswordOutSession, new CancellationTokenSource());
            var right = await UserApi.ConfirmSecureCodeAsync(user, code, TwoFactorAuthCodeType.CodeChangePasswordOutSession, new CancellationTokenSource());
            // The confirmed code is passed again as CodePassword for the change itself. The new
            // password then signs in.
            var changed = await UserApi.PasswordChangeWithCodeAsync(new UserDto { Email = user.Email, Password = "Changed2024", PasswordConfirmation = "Changed2024", CodePassword = code },
                TwoFactorAuthCodeType.CodeChangePasswordOutSession, new CancellationTokenSource());
            var signedIn = await WalletServerFixture.SignInAsync(WalletServerFixture.ANA_EMAIL, "Changed2024");

            // A second code is requested and three wrong tries follow. The third answers 451, with
            // TimeLocked set to 15.
            await UserApi.RetrieveSecureCodeAsync(user, TwoFactorAuthCodeType.CodeChangePasswordOutSession, new CancellationTokenSource());
            await UserApi.ConfirmSecureCodeAsync(user, "000000", TwoFactorAuthCodeType.CodeChangePasswordOutSession, new CancellationTokenSource());
            await UserApi.ConfirmSecureCodeAsync(user, "000000", TwoFactorAuthCodeType.CodeChangePasswordOutSession, new CancellationTokenSource());
            var locked = await UserApi.ConfirmSecureCodeAsync(user, "000000", TwoFactorAuthCodeType.CodeChangePasswordOutSession, new CancellationTokenSource());
            // While the code is locked, even asking for a new code answers 451.
            var afterLock = await UserApi.RetrieveSecureCodeAsync(user, TwoFactorAuthCodeType.CodeChangePasswordOutSession, new CancellationTokenSource());

            Assert.Equal("453", wrong.Code);
            Assert.True(right.IsSuccess());
            Assert.Equal("1001", right.Result.User.Identifier);
            Assert.True(changed.IsSuccess());
            Assert.True(signedIn.IsSuccess());
            Assert.Equal("451", locked.Code);
            Assert.Equal(15, locked.Result.RetrieveCodePassword.TimeLocked);
            Assert.Equal("451", afterLock.Code);
        }
    }
}
