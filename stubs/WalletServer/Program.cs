// Stand-in for the wallet backend the app talks to (the service behind WalletApiEndpoint, answering
// "POST /<Method>" with {"value","version"} and replying {"<Method>Result": "<encrypted JSON>"}). It keeps its
// users, cards, codes and ratings in memory, seeded from seed.json, and prints the e-mails it would send. It also
// stands in for the issuer's page behind LoginAppleRedirectUrl: at start it prints, for each Apple-linked account,
// the success address that page sends the browser to after Apple's sign-in.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace OBRIVIK.MOB.APP.WALLET.Server
{
    public static class WalletServer
    {
        #region Constants

        const string RESULT_SUFFIX = "Result";
        const string APPLE_SUCCESS_PATH = "/Account/AppleSuccessRedirect?data=";

        #endregion

        #region Methods

        /// <summary>
        /// dotnet run --project stubs/WalletServer [url]: serves until Ctrl+C.
        /// </summary>
        public static void Main(string[] args)
        {
            var app = Start(args.FirstOrDefault());
            Console.WriteLine($"Wallet server listening on {app.Urls.FirstOrDefault()} (Ctrl+C to stop).");
            PrintAppleSuccessAddresses(WalletSettings.Load());
            app.WaitForShutdown();
        }

        /// <summary>
        /// Starts the server with a fresh state from the seed. The url defaults to the app's WalletApiEndpoint;
        /// e-mails (one-time codes) are written to mailWriter, or to the console. Stop it with StopAsync and
        /// dispose it.
        /// </summary>
        public static WebApplication Start(string url = null, TextWriter mailWriter = null)
        {
            var settings = WalletSettings.Load();
            var endpoint = url == null ? settings.Endpoint : new Uri(url);
            var envelope = new Envelope(settings);
            var state = new WalletState(Seed.Load(), TextWriter.Synchronized(mailWriter ?? Console.Out), endpoint);

            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.UseUrls(endpoint.GetLeftPart(UriPartial.Authority));
            var app = builder.Build();

            var basePath = endpoint.AbsolutePath.TrimEnd('/');
            app.MapPost(basePath + "/{method}", (string method, HttpRequest request) => AnswerAsync(method, request, envelope, state));
            app.Start();
            return app;
        }

        /// <summary>
        /// The address the issuer's page sends the browser to after Apple's sign-in of each Apple-linked account: its
        /// Apple id encrypted with the marketplace key and IV, as the app decrypts it.
        /// </summary>
        static void PrintAppleSuccessAddresses(WalletSettings settings)
        {
            foreach (var account in Seed.Load().Users.Where(x => !string.IsNullOrEmpty(x.AppleIdentifier)))
            {
                using var aes = Aes.Create();
                aes.Key = settings.MarketPlaceKey;
                var data = Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(account.AppleIdentifier), settings.MarketPlaceIv, PaddingMode.PKCS7));
                Console.WriteLine($"Apple sign-in of {account.Email} returns to: {new Uri(settings.AppleRedirectUrl, APPLE_SUCCESS_PATH + Uri.EscapeDataString(data)).AbsoluteUri}");
            }
        }

        /// <summary>
        /// Always answers 200 with a JSON object, because the app hangs on a body that is not JSON.
        /// </summary>
        static async Task<IResult> AnswerAsync(string method, HttpRequest request, Envelope envelope, WalletState state)
        {
            using var reader = new StreamReader(request.Body);
            var body = Parse(await reader.ReadToEndAsync());
            var version = (string)body?["version"];
            var clear = envelope.Open((string)body?["value"]);
            var input = Parse(clear);

            var reply = input == null
                ? Reply.Fail("1", "The request could not be read.")
                : state.Handle(method, input, version);

            var outcome = reply.IsFailure() ? $"error {reply["ErrorList"]?[0]?["Code"]}" : "ok";
            Console.WriteLine($"[wallet] {method} {input?["Operation"]} -> {outcome}");

            var result = new JsonObject { [method + RESULT_SUFFIX] = envelope.Seal(reply.ToJsonString()) };
            return Results.Content(result.ToJsonString(), "application/json");
        }

        static JsonObject Parse(string json)
        {
            try
            {
                return string.IsNullOrWhiteSpace(json)
                    ? null
                    : JsonNode.Parse(json, new JsonNodeOptions { PropertyNameCaseInsensitive = true }) as JsonObject;
            }
            catch (System.Text.Json.JsonException)
            {
                return null;
            }
        }

        #endregion
    }
}
