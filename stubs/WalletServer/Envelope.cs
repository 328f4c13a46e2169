// Stand-in for the wallet backend's transport layer: the settings it shares with the app (the prod section of
// 001_OBRIVIKMOBAPPWALLET/Assets/environments.json), the AES-CBC/PKCS7/Base64 cipher with its fixed IV, and the
// reply shape the app reads (Success, ErrorList[{Code, Message}], then the method's own fields).
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace OBRIVIK.MOB.APP.WALLET.Server
{
    /// <summary>
    /// The endpoint, key and IV of the app's compiled environment (prod), read from the app's own settings file.
    /// </summary>
    public sealed class WalletSettings
    {
        #region Constants

        const string SETTINGS_PATH = "001_OBRIVIKMOBAPPWALLET/Assets/environments.json";
        const string ENVIRONMENT = "prod";

        #endregion

        #region Properties

        public Uri Endpoint { get; private set; }

        public byte[] Key { get; private set; }

        public byte[] Iv { get; private set; }

        /// <summary>The issuer's page Apple's sign-in returns to (LoginAppleRedirectUrl).</summary>
        public Uri AppleRedirectUrl { get; private set; }

        public byte[] MarketPlaceKey { get; private set; }

        public byte[] MarketPlaceIv { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Looks for the settings file in the folders above the program and above the working folder, so the
        /// server reads the same file whether it runs with dotnet run or inside the test host.
        /// </summary>
        public static WalletSettings Load()
        {
            var path = Find(AppContext.BaseDirectory) ?? Find(Directory.GetCurrentDirectory())
                ?? throw new FileNotFoundException($"{SETTINGS_PATH} was not found above {AppContext.BaseDirectory}.");
            var section = JsonNode.Parse(File.ReadAllText(path))?[ENVIRONMENT]
                ?? throw new InvalidDataException($"{path} has no \"{ENVIRONMENT}\" section.");
            return new WalletSettings
            {
                Endpoint = new Uri((string)section["WalletApiEndpoint"]),
                Key = Convert.FromBase64String((string)section["Key"]),
                Iv = Convert.FromBase64String((string)section["Iv"]),
                AppleRedirectUrl = new Uri((string)section["LoginAppleRedirectUrl"]),
                MarketPlaceKey = Convert.FromBase64String((string)section["MarketPlaceKey"]),
                MarketPlaceIv = Convert.FromBase64String((string)section["MarketPlaceIv"])
            };
        }

        static string Find(string folder)
        {
            for (var directory = new DirectoryInfo(folder); directory != null; directory = directory.Parent)
            {
                var candidate = Path.Combine(directory.FullName, SETTINGS_PATH);
                if (File.Exists(candidate))
                {
                    return candidate;
                }
            }
            return null;
        }

        #endregion
    }

    /// <summary>
    /// Opens the "value" of a request and seals a reply, with the cipher the app's EncryptionService uses.
    /// </summary>
    public sealed class Envelope
    {
        #region Fields

        readonly WalletSettings settings;

        #endregion

        #region Constructors

        public Envelope(WalletSettings settings)
        {
            this.settings = settings;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the clear text, or null when the value is not Base64 or does not decrypt with the key.
        /// </summary>
        public string Open(string value)
        {
            try
            {
                using var aes = Create();
                var clear = aes.DecryptCbc(Convert.FromBase64String(value ?? string.Empty), settings.Iv, PaddingMode.PKCS7);
                return Encoding.UTF8.GetString(clear);
            }
            catch (Exception exception) when (exception is FormatException || exception is CryptographicException)
            {
                return null;
            }
        }

        public string Seal(string clearText)
        {
            using var aes = Create();
            return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(clearText), settings.Iv, PaddingMode.PKCS7));
        }

        Aes Create()
        {
            var aes = Aes.Create();
            aes.Key = settings.Key;
            return aes;
        }

        #endregion
    }

    /// <summary>
    /// Reply bodies: the app counts a reply as an error only when ErrorList[0].Message is set and Success is not
    /// true, and it reads ErrorList[0].Code to pick the screen that handles it.
    /// </summary>
    public static class Reply
    {
        public static JsonObject Ok() => new JsonObject { ["Success"] = true };

        public static JsonObject Fail(string code, string message) => new JsonObject
        {
            ["Success"] = false,
            ["ErrorList"] = new JsonArray(new JsonObject { ["Code"] = code, ["Message"] = message })
        };

        /// <summary>
        /// Adds a field to a reply and returns the reply, so payloads can be chained onto Ok and Fail.
        /// </summary>
        public static JsonObject With(this JsonObject reply, string name, JsonNode value)
        {
            reply[name] = value;
            return reply;
        }

        public static bool IsFailure(this JsonObject reply) => reply?["Success"]?.GetValue<bool>() == false;
    }
}
