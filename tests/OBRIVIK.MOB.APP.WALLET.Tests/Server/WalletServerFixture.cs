// Test helper: the wallet server stand-in (stubs/WalletServer) started in-process on the app's own WalletApiEndpoint,
// with its e-mails (one-time codes) captured, so tests drive it through the app's own services.
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using OBRIVIK.MOB.APP.WALLET.Helpers;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Server;
using OBRIVIK.MOB.APP.WALLET.Services;
using Xunit;

namespace OBRIVIK.MOB.APP.WALLET.Tests.Server
{
    /// <summary>
    /// Tests that talk to the wallet server share one fixture: the server listens on a fixed port.
    /// </summary>
    [CollectionDefinition(NAME)]
    public class WalletServerCollection : ICollectionFixture<WalletServerFixture>
    {
        public const string NAME = "Wallet server";
    }

    /// <summary>
    /// Owns the in-process server. Restart gives each test the seed's state again.
    /// </summary>
    public sealed class WalletServerFixture : IDisposable
    {
        #region Constants

        /// <summary>Seed users (stubs/WalletServer/seed.json).</summary>
        public const string ANA_EMAIL = "ana.torres@mail.example", ANA_PASSWORD = "Wallet2024";
        public const string LEO_APPLE_IDENTIFIER = "000417.8c1f2e5a9b7d4c3e.1203";
        public const string MIA_UNCONFIRMED_EMAIL = "mia.chen@mail.example";

        #endregion

        #region Fields

        readonly StringWriter mails = new StringWriter();
        WebApplication server;

        #endregion

        #region Methods

        public WalletServerFixture()
        {
            TestPlatform.Init();
        }

        public void Restart()
        {
            Stop();
            mails.GetStringBuilder().Clear();
            server = WalletServer.Start(mailWriter: mails);
        }

        /// <summary>
        /// Signs in through the app's UserApiService and keeps the user as the session user, as LoginViewModel does.
        /// </summary>
        public static async Task<ApiResponse<UserDto>> SignInAsync(string email, string password)
        {
            var response = await ServiceLocator.Get<IUserApiService>().LoginAsync(email, password, null, null, new CancellationTokenSource());
            if (response.IsSuccess())
            {
                ServiceLocator.Get<ISessionService>().User = response.Result;
            }
            return response;
        }

        /// <summary>
        /// The code in the last e-mail the server sent to this address.
        /// </summary>
        public string LastCodeSentTo(string email)
        {
            var text = mails.ToString();
            var start = text.LastIndexOf($"e-mail to {email} ", StringComparison.Ordinal);
            Assert.True(start >= 0, $"No e-mail was sent to {email}.");
            return Regex.Match(text.Substring(start), @"code is (\d{6})").Groups[1].Value;
        }

        public void Dispose() => Stop();

        public void Stop()
        {
            if (server != null)
            {
                server.StopAsync().GetAwaiter().GetResult();
                ((IDisposable)server).Dispose();
                server = null;
            }
        }

        #endregion
    }
}
