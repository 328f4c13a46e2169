// Stand-in for the wallet backend's data and business rules: users and their sessions, the issuer's cards and
// what each card holder may do with them, one-time codes sent by e-mail, enrolment and dynamic CVVs, ratings,
// product groups and establishments. Everything lives in memory, starting from seed.json; each rule below is the
// one that produces an error code the app handles.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace OBRIVIK.MOB.APP.WALLET.Server
{
    #region Seed data

    /// <summary>
    /// Contents of seed.json, embedded in the assembly.
    /// </summary>
    public sealed class Seed
    {
        public string MinimumAppVersion { get; set; }
        public bool LegalNoticeActive { get; set; }
        public List<ProductGroup> ProductGroups { get; set; } = new List<ProductGroup>();
        public JsonArray FintechLegalLinks { get; set; } = new JsonArray();
        public List<IssuedCard> Cards { get; set; } = new List<IssuedCard>();
        public List<Account> Users { get; set; } = new List<Account>();
        public JsonArray Questions { get; set; } = new JsonArray();
        public List<JsonObject> EnrolledStores { get; set; } = new List<JsonObject>();
        public List<JsonObject> Establishments { get; set; } = new List<JsonObject>();

        public static Seed Load()
        {
            using var stream = typeof(Seed).Assembly.GetManifestResourceStream("WalletServer.seed.json");
            return JsonSerializer.Deserialize<Seed>(stream, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }
    }

    public sealed class ProductGroup
    {
        public int Identifier { get; set; }
        public string ProductName { get; set; }
        public List<Product> ProductList { get; set; } = new List<Product>();
    }

    /// <summary>
    /// A card product: the wire fields (Identifier, Bin, CardNumberLength, Factory) plus the issuer's rules for it.
    /// </summary>
    public sealed class Product
    {
        public int Identifier { get; set; }
        public string Bin { get; set; }
        public int CardNumberLength { get; set; }
        public int Factory { get; set; }
        /// <summary>"ExpiryAndCvv" or "EmployeeAndBirth": what the holder must prove to add a card.</summary>
        public string AddRequires { get; set; }
        public bool IsFintech { get; set; }
        public string LandingUrl { get; set; }
        public string LandingExtension { get; set; }
        /// <summary>Cards of this product are handled by another app (error 10022 carries this object).</summary>
        public JsonObject RelatedApp { get; set; }
    }

    /// <summary>
    /// A card known to the issuer. Status, enrolment and technology use the numbers of the app's enums
    /// (CardStatusOtherProducts, EnrollmentStatus, CardTechnology).
    /// </summary>
    public sealed class IssuedCard
    {
        public string Number { get; set; }
        public int Product { get; set; }
        public int Factory { get; set; }
        public decimal Balance { get; set; }
        public string ExpirationMonth { get; set; }
        public string ExpirationYear { get; set; }
        public string Cvv { get; set; }
        public string EmployeeNumber { get; set; }
        public DateTime? DateOfBirth { get; set; }
        public string PayrollNumber { get; set; }
        public bool IsPlasticless { get; set; }
        public int Status { get; set; }
        public int Enrollment { get; set; }
        public int Technology { get; set; }
        public JsonObject LockMessage { get; set; }
        public string CancellationFolio { get; set; }
        public List<JsonObject> Transactions { get; set; } = new List<JsonObject>();

        internal string DynamicCvv;
        internal DateTime DynamicCvvExpires;
        internal int EnrollAttempts;
        internal int PayrollAttempts;
        internal DateTime? PayrollLockedAt;
    }

    /// <summary>
    /// A user account and its wallet (card numbers in the user's order). Status uses the app's UserStatus numbers.
    /// </summary>
    public sealed class Account
    {
        public string Identifier { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string Name { get; set; }
        public string SurNameFather { get; set; }
        public DateTime? DateOfBirth { get; set; }
        public int Status { get; set; }
        public string AppleIdentifier { get; set; }
        /// <summary>Signing in from a device not seen before asks for an e-mailed code.</summary>
        public bool VerifyNewDevices { get; set; }
        public List<string> KnownDevices { get; set; } = new List<string>();
        public DateTime? LastAccessDate { get; set; }
        public string AccessPlatform { get; set; }
        public List<string> Cards { get; set; } = new List<string>();

        internal int FailedLogins;
        internal DateTime? LockedUntil;
        internal int WrongOldPasswords;
        internal DateTime? OldPasswordLockedAt;
        internal int WrongCardData;
        internal readonly Dictionary<string, int> CardDataAttempts = new Dictionary<string, int>();
        internal readonly Dictionary<string, DateTime> CardDataLockedUntil = new Dictionary<string, DateTime>();
        internal string SessionToken;
        internal string SessionDevice;
        internal JsonObject Rating;
    }

    #endregion

    /// <summary>
    /// Answers each method and operation the app calls, changing the in-memory state. One lock serialises the
    /// calls, so every call sees the changes of the ones before it.
    /// </summary>
    public sealed class WalletState
    {
        #region Numbers shared with the app (001 src/Enums)

        enum UserOperation { Login = 0, Register = 1, PasswordChangeWithCode = 3, GetAccountStatus = 9, SaveProfileInformation = 11, CancelAccount = 16, AddRating = 22, UpdateRating = 23, GetRatingExists = 24, LoginWithApple = 25, RetrieveSecureCode = 26, ConfirmSecureCode = 27, ValidateEmail = 28 }

        enum CardOperation { GetCardList = 0, AddCard = 1, RemoveCard = 2, LockCard = 4, UnlockCard = 5, CancelCard = 6, ActivateCard = 9, ReorderedCards = 15, GenerateEcomponentUri = 16 }

        enum EnrollmentOperation { Enroll = 0, GenerateCvv = 3 }

        enum CodeType { CodeChangePasswordOutSession = 1, CodeChangePasswordInSession = 2, CodeCancelAccount = 3, ChangeMainMailStepTwo = 5, VerificationAccount = 6, VerificationAccountAppleId = 7, CvvActivation = 8, Register = 10 }

        const int USER_INACTIVE = 1, USER_ACTIVE = 2, USER_CANCEL = 3, USER_LOCKED = 6;
        const int CARD_ACTIVE = 1, CARD_INACTIVE = 2, CARD_CANCELED = 3, CARD_LOCKED = 4, CARD_LOCKED_BY_FRAUD_PREVENTION = 10;
        const int ENROLLMENT_NO_ENROLLED = 2, ENROLLMENT_ENROLLED = 4, ENROLLMENT_BLOCKED = 5;

        /// <summary>
        /// ErrorCodePassword: too many codes asked for today, locked after wrong codes, wrong current password.
        /// ApiErrorCode (IpBlocked30Minutes, ErrorBlockChange, CodeOutOfAttempts) and TwoFactorAuthErrorType use the
        /// same numbers.
        /// </summary>
        const string CODE_TIED_GENERATE_DAY = "450", CODE_LOCKED_TIME = "451", CODE_WRONG_PASSWORD = "10001";

        #endregion

        #region Rules

        const int MAX_ATTEMPTS = 3;
        const int ACCOUNT_WRONG_CARD_DATA_LIMIT = 6;
        const int CODE_REQUESTS_PER_DAY = 5;
        const int DYNAMIC_CVV_SECONDS = 60;
        const string EXPIRY_AND_CVV = "ExpiryAndCvv", EMPLOYEE_AND_BIRTH = "EmployeeAndBirth";
        static readonly TimeSpan LOGIN_LOCK = TimeSpan.FromMinutes(15);
        static readonly TimeSpan CODE_LIFETIME = TimeSpan.FromMinutes(10);
        static readonly TimeSpan CODE_LOCK = TimeSpan.FromMinutes(15);
        static readonly TimeSpan CODE_REQUEST_WINDOW = TimeSpan.FromHours(24);
        static readonly TimeSpan OLD_PASSWORD_LOCK = TimeSpan.FromMinutes(30);
        static readonly TimeSpan CARD_DATA_LOCK = TimeSpan.FromHours(24);
        static readonly TimeSpan PAYROLL_LOCK = TimeSpan.FromHours(24);
        static readonly Regex PASSWORD_RULE = new Regex("^(?=.*[0-9])(?=.*[a-z])(?=.*[A-Z])[A-Za-z0-9]{8,12}$");
        static readonly Regex EMAIL_RULE = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        #endregion

        #region Fields

        readonly object sync = new object();
        readonly Seed seed;
        readonly TextWriter mail;
        readonly Uri endpoint;
        readonly Dictionary<string, Func<JsonObject, string, JsonObject>> methods;
        readonly Dictionary<string, OneTimeCode> codes = new Dictionary<string, OneTimeCode>();
        int lastRatingIdentifier;

        sealed class OneTimeCode
        {
            public string Code;
            public DateTime CreatedAt;
            public int WrongAttempts;
            public DateTime? LockedAt;
            public readonly List<DateTime> Requests = new List<DateTime>();

            public bool IsLocked => LockedAt.HasValue && Now - LockedAt.Value < CODE_LOCK;
        }

        #endregion

        #region Constructors

        public WalletState(Seed seed, TextWriter mail, Uri endpoint)
        {
            this.seed = seed;
            this.mail = mail;
            this.endpoint = endpoint;
            methods = new Dictionary<string, Func<JsonObject, string, JsonObject>>(StringComparer.OrdinalIgnoreCase)
            {
                ["UserExecute"] = UserExecute,
                ["LoginBiometrics"] = (request, version) => LoginBiometrics(request),
                ["SignOff"] = (request, version) => SignOff(request),
                ["RetrieveCodePassword"] = (request, version) => RetrieveCodePassword(request),
                ["UpdateMainEmail"] = (request, version) => UpdateMainEmail(request),
                ["ChangePassword2FA"] = (request, version) => ChangePassword2FA(request),
                ["QuestionGetList"] = (request, version) => Reply.Ok().With("QuestionList", seed.Questions.DeepClone()),
                ["CardExecute"] = (request, version) => CardExecute(request),
                ["CardBalanceGetItem"] = (request, version) => CardBalanceGetItem(request),
                ["TransactionGetList"] = (request, version) => TransactionGetList(request),
                ["ValidatePayrollNumberEandC"] = (request, version) => ValidatePayrollNumber(request),
                ["EnrollmentExecute"] = (request, version) => EnrollmentExecute(request),
                ["GetStoreList"] = (request, version) => GetStoreList(request),
                ["ProductGroupGetList"] = ProductGroupGetList,
                ["EstablishmentGetList"] = (request, version) => EstablishmentGetList(request),
                ["ActivateLegal"] = (request, version) => Reply.Ok().With("ItIsLegallyActive", seed.LegalNoticeActive)
            };
        }

        #endregion

        #region Dispatch

        public JsonObject Handle(string method, JsonObject request, string version)
        {
            lock (sync)
            {
                return methods.TryGetValue(method, out var handler)
                    ? handler(request, version)
                    : Reply.Fail("1", $"The service has no method {method}.");
            }
        }

        JsonObject UserExecute(JsonObject request, string version)
        {
            var operation = (UserOperation)(Number(request, "Operation") ?? -1);
            switch (operation)
            {
                case UserOperation.Login:
                case UserOperation.LoginWithApple:
                    return Login(request, version, operation == UserOperation.LoginWithApple);
                case UserOperation.Register:
                    return Register(request);
                case UserOperation.GetAccountStatus:
                    return GetAccountStatus(request);
                case UserOperation.ValidateEmail:
                    return ValidateEmail(request);
            }

            var failure = InSession(request, out var account);
            if (failure != null)
            {
                return failure;
            }
            switch (operation)
            {
                case UserOperation.PasswordChangeWithCode:
                    return SetPassword(account, User(request));
                case UserOperation.SaveProfileInformation:
                    return SaveProfile(account, User(request));
                case UserOperation.CancelAccount:
                    return CancelAccount(account, request);
                case UserOperation.GetRatingExists:
                    return Reply.Ok()
                        .With("ExistsRating", account.Rating != null)
                        .With("RatingExists", account.Rating?.DeepClone() ?? new JsonObject { ["Identifier"] = 0, ["Rate"] = 0, ["VersionName"] = string.Empty });
                case UserOperation.AddRating:
                case UserOperation.UpdateRating:
                    return Rate(account, request["Rating"] as JsonObject, operation == UserOperation.UpdateRating);
                default:
                    return Reply.Fail("1", "This operation is not available.");
            }
        }

        #endregion

        #region Sign-in and session

        JsonObject Login(JsonObject request, string version, bool withApple)
        {
            if (IsOutdated(version))
            {
                return Reply.Fail("666", "A new version of the app is available. Update it to keep using your wallet.");
            }
            var user = User(request);
            var appleIdentifier = Text(user, "AppleIdentifier");
            var account = withApple
                ? seed.Users.FirstOrDefault(x => !string.IsNullOrEmpty(appleIdentifier) && x.AppleIdentifier == appleIdentifier)
                : ByEmail(Text(user, "Email"));
            if (account == null)
            {
                return Reply.Fail("404", withApple ? "No account is linked to this Apple ID." : "There is no account with this e-mail. Do you want to sign up?");
            }

            if (!withApple)
            {
                var locked = LoginLock(account);
                if (locked != null)
                {
                    return locked;
                }
                if (account.Password == null || account.Password != Text(user, "Password"))
                {
                    account.FailedLogins++;
                    if (account.FailedLogins >= MAX_ATTEMPTS)
                    {
                        account.LockedUntil = Now + LOGIN_LOCK;
                        return LoginLock(account);
                    }
                    return Reply.Fail("3", "Wrong e-mail or password. You have {0} attempts left.")
                        .With("User", new JsonObject { ["Identification"] = account.Identifier, ["Email"] = account.Email, ["LoginFailedAttemptsCount"] = account.FailedLogins });
                }
                account.FailedLogins = 0;
            }

            return OpenSession(account, user, Text(request, "CodeMfa"), withApple);
        }

        /// <summary>
        /// Error 7 while the account is locked after three wrong passwords, with the time left.
        /// </summary>
        JsonObject LoginLock(Account account)
        {
            if (account.LockedUntil == null)
            {
                return null;
            }
            var left = account.LockedUntil.Value - Now;
            if (left <= TimeSpan.Zero)
            {
                account.LockedUntil = null;
                account.FailedLogins = 0;
                return null;
            }
            return Reply.Fail("7", "Your account is locked after too many wrong passwords.")
                .With("User", new JsonObject
                {
                    ["Identification"] = account.Identifier,
                    ["Email"] = account.Email,
                    ["LoginFailedAttemptsCount"] = MAX_ATTEMPTS,
                    ["TimeRemainingToUnlock"] = left.ToString(@"hh\:mm\:ss", CultureInfo.InvariantCulture)
                });
        }

        /// <summary>
        /// The checks after the credentials: an unconfirmed account, a closed one, a new device to verify and
        /// another device's open session. Then the session opens on this device.
        /// </summary>
        JsonObject OpenSession(Account account, JsonObject user, string codeMfa, bool withApple)
        {
            if (account.Status == USER_INACTIVE)
            {
                return Reply.Fail("10007", "Confirm your e-mail to finish creating your account.").With("User", UserJson(account));
            }
            if (account.Status != USER_ACTIVE)
            {
                // The app shows its own message for a cancelled, locked or suspended account.
                return Reply.Ok().With("User", UserJson(account));
            }

            var device = Text(user, "DeviceIdentifier") ?? account.SessionDevice ?? string.Empty;
            if (account.VerifyNewDevices && !account.KnownDevices.Contains(device))
            {
                if (string.IsNullOrEmpty(codeMfa))
                {
                    return Reply.Fail("454", "This device is new. Confirm it with the code we send to your e-mail.").With("User", UserJson(account));
                }
                var type = withApple ? CodeType.VerificationAccountAppleId : CodeType.VerificationAccount;
                if (CheckCode(account.Email, type, codeMfa, consume: true) != null)
                {
                    return Reply.Fail("453", "The verification code is not valid. Ask for a new one.").With("User", UserJson(account));
                }
                account.KnownDevices.Add(device);
            }
            if (account.SessionToken != null && account.SessionDevice != device)
            {
                return Reply.Fail("550", "Your account is open on another device. Close that session and continue here?")
                    .With("User", new JsonObject { ["Identification"] = account.Identifier, ["Email"] = account.Email });
            }

            account.SessionToken = Guid.NewGuid().ToString("N");
            account.SessionDevice = device;
            var reply = Reply.Ok()
                .With("User", UserJson(account))
                .With("WithPassword", account.Password != null)
                .With("ItIsVirtualCard", account.Cards.Any(number => CardByNumber(number)?.IsPlasticless == true))
                .With("TokenSession", account.SessionToken);
            account.LastAccessDate = Now;
            account.AccessPlatform = Text(user, "DevicePlataform") ?? account.AccessPlatform;
            return reply;
        }

        JsonObject LoginBiometrics(JsonObject request)
        {
            var user = User(request);
            var account = ById(Text(user, "Identification")) ?? ByEmail(Text(user, "Email"));
            if (account == null)
            {
                return Reply.Fail("404", "There is no account for this device. Sign in with your e-mail.");
            }
            return LoginLock(account) ?? OpenSession(account, user, Text(request, "CodeMfa"), false);
        }

        JsonObject SignOff(JsonObject request)
        {
            var account = ById(Text(User(request), "Identification"));
            if (account != null)
            {
                account.SessionToken = null;
            }
            return Reply.Ok();
        }

        /// <summary>
        /// The app never sends its session token, so a call made in session is accepted while the user's
        /// session is open (from sign-in to sign-off) and answered with 551 otherwise.
        /// </summary>
        JsonObject InSession(JsonObject request, out Account account)
        {
            account = ById(Text(User(request), "Identification"));
            return account?.SessionToken == null
                ? Reply.Fail("551", "Your session has ended. Sign in again.")
                : null;
        }

        bool IsOutdated(string version)
            => Version.TryParse(version, out var current)
               && Version.TryParse(seed.MinimumAppVersion, out var minimum)
               && current < minimum;

        #endregion

        #region Account

        JsonObject Register(JsonObject request)
        {
            var user = User(request);
            var email = Lower(Text(user, "Email"));
            var password = Text(user, "Password");
            var existing = ByEmail(email);
            if (existing != null && existing.Status != USER_INACTIVE)
            {
                return Reply.Fail("1", "This e-mail is already registered.");
            }
            if (existing == null && (email == null || !EMAIL_RULE.IsMatch(email) || string.IsNullOrWhiteSpace(Text(user, "Name"))))
            {
                return Reply.Fail("1", "Enter your e-mail and your name.");
            }
            if ((existing == null || !string.IsNullOrEmpty(password)) && !PASSWORD_RULE.IsMatch(password ?? string.Empty))
            {
                return PasswordRuleFailure();
            }
            var failure = CheckCode(email, CodeType.Register, Text(request, "CodeMfa"), consume: true);
            if (failure != null)
            {
                return failure;
            }

            var account = existing ?? new Account { Identifier = NextUserIdentifier(), Email = email };
            account.Name = Text(user, "Name") ?? account.Name;
            account.SurNameFather = Text(user, "SurNameFather") ?? account.SurNameFather;
            account.Password = string.IsNullOrEmpty(password) ? account.Password : password;
            account.Status = USER_ACTIVE;
            if (existing == null)
            {
                seed.Users.Add(account);
            }
            return Reply.Ok().With("User", UserJson(account));
        }

        /// <summary>
        /// The app reads success as "this e-mail already has an account" and error code 1 as "it is free".
        /// </summary>
        JsonObject GetAccountStatus(JsonObject request)
        {
            var account = ByEmail(Text(User(request), "Email"));
            return account == null
                ? Reply.Fail("1", "No account uses this e-mail.")
                : Reply.Ok().With("User", new JsonObject { ["Identification"] = account.Identifier, ["Email"] = account.Email, ["Status"] = account.Status });
        }

        /// <summary>
        /// A taken e-mail is answered with the inline message the registration screen shows, as JSON.
        /// </summary>
        JsonObject ValidateEmail(JsonObject request)
        {
            var email = Lower(Text(User(request), "Email"));
            string problem = null;
            if (email == null || !EMAIL_RULE.IsMatch(email))
            {
                problem = "Enter a valid e-mail.";
            }
            else if (ByEmail(email) != null)
            {
                problem = "This e-mail is already registered. Sign in or use another one.";
            }
            return problem == null
                ? Reply.Ok()
                : Reply.Fail("1", new JsonObject { ["IsEmailAvailable"] = false, ["ErrorMessage"] = problem, ["ErrorHexColor"] = "#D32F2F" }.ToJsonString());
        }

        JsonObject SaveProfile(Account account, JsonObject user)
        {
            account.Name = NonEmpty(Text(user, "Name")) ?? account.Name;
            account.SurNameFather = NonEmpty(Text(user, "SurNameFather")) ?? account.SurNameFather;
            account.DateOfBirth = Date(user, "DateOfBirth") ?? account.DateOfBirth;
            return Reply.Ok().With("User", UserJson(account));
        }

        /// <summary>
        /// Sets the first password of an account that signs in with Apple.
        /// </summary>
        JsonObject SetPassword(Account account, JsonObject user)
        {
            if (account.Password != null)
            {
                return Reply.Fail("1", "Your account already has a password. Change it from your profile.");
            }
            return NewPassword(account, user);
        }

        JsonObject NewPassword(Account account, JsonObject user)
        {
            var password = Text(user, "Password");
            var confirmation = Text(user, "PasswordConfirmation");
            if (confirmation != null && confirmation != password)
            {
                return Reply.Fail("1", "The passwords do not match.");
            }
            if (!PASSWORD_RULE.IsMatch(password ?? string.Empty))
            {
                return PasswordRuleFailure();
            }
            account.Password = password;
            account.FailedLogins = 0;
            account.LockedUntil = null;
            return Reply.Ok();
        }

        static JsonObject PasswordRuleFailure()
            => Reply.Fail("1", "The password must have 8 to 12 letters and digits, with an upper-case letter, a lower-case letter and a digit.");

        JsonObject CancelAccount(Account account, JsonObject request)
        {
            var failure = CheckCode(account.Email, CodeType.CodeCancelAccount, Text(request, "CodeMfa"), consume: true);
            if (failure != null)
            {
                return failure;
            }
            account.Status = USER_CANCEL;
            account.Cards.Clear();
            account.SessionToken = null;
            return Reply.Ok();
        }

        JsonObject Rate(Account account, JsonObject rating, bool update)
        {
            var rate = Number(rating, "Rate") ?? 0;
            if (rate < 1 || rate > 5)
            {
                return Reply.Fail("1", "Choose from one to five stars.");
            }
            if (update && (account.Rating == null || Number(account.Rating, "Identifier") != Number(rating, "Identifier")))
            {
                return Reply.Fail("1", "There is no rating to update.");
            }
            account.Rating = new JsonObject
            {
                ["Identifier"] = update ? Number(rating, "Identifier") : ++lastRatingIdentifier,
                ["Rate"] = rate,
                ["Comments"] = Text(rating, "Comments"),
                ["VersionName"] = Text(rating, "VersionName"),
                ["SystemCode"] = Text(rating, "SystemCode"),
                ["SystemVersion"] = Text(rating, "SystemVersion")
            };
            return Reply.Ok();
        }

        #endregion

        #region One-time codes

        /// <summary>
        /// Operation 26 sends a code (the e-mail is printed), operation 27 checks it without using it up: the
        /// call that finally needs the code (Register, ChangePassword2FA, CancelAccount, Enroll, sign-in on a
        /// new device) uses it up.
        /// </summary>
        JsonObject RetrieveCodePassword(JsonObject request)
        {
            var user = User(request);
            var type = (CodeType)(Number(request, "CodeType") ?? 0);
            var email = Lower(Text(user, "Email"));
            var account = ById(Text(user, "Identification")) ?? ByEmail(email);

            if ((UserOperation)(Number(request, "Operation") ?? -1) == UserOperation.ConfirmSecureCode)
            {
                var code = Text(request, "CodeMfa") ?? Text(user, "CodePassword");
                var failure = CheckCode(email, type, code, consume: false);
                return failure ?? Reply.Ok().With("User", account != null ? UserJson(account) : new JsonObject { ["Email"] = email });
            }

            string recipient;
            switch (type)
            {
                case CodeType.Register:
                    account = ByEmail(email);
                    if (account != null && account.Status != USER_INACTIVE)
                    {
                        return Reply.Fail("1", "This e-mail is already registered.");
                    }
                    recipient = email;
                    break;
                case CodeType.ChangeMainMailStepTwo:
                    account = ById(Text(user, "Identification"));
                    if (account == null || ByEmail(email) != null)
                    {
                        return Reply.Fail("1", account == null ? "Sign in again to change your e-mail." : "This e-mail is already registered.");
                    }
                    recipient = email;
                    break;
                case CodeType.CodeChangePasswordInSession:
                    if (account == null)
                    {
                        return Reply.Fail("551", "Your session has ended. Sign in again.");
                    }
                    var wrongPassword = CheckCurrentPassword(account, Text(user, "Password"));
                    if (wrongPassword != null)
                    {
                        return wrongPassword;
                    }
                    recipient = account.Email;
                    break;
                default:
                    if (account == null || account.Status == USER_CANCEL)
                    {
                        return Reply.Fail("404", "There is no account with this e-mail.");
                    }
                    recipient = account.Email;
                    break;
            }

            var refusal = IssueCode(recipient, type);
            return refusal ?? Reply.Ok()
                .With("User", account != null ? UserJson(account) : new JsonObject { ["Email"] = recipient, ["Name"] = Text(user, "Name"), ["SurNameFather"] = Text(user, "SurNameFather") })
                .With("RetrieveCodePassword", CodeDto(Now, 0));
        }

        /// <summary>
        /// Changing the password in session first proves the current one: a wrong one is refused, and the third
        /// wrong one locks password changes for 30 minutes.
        /// </summary>
        JsonObject CheckCurrentPassword(Account account, string password)
        {
            if (account.OldPasswordLockedAt.HasValue && Now - account.OldPasswordLockedAt.Value < OLD_PASSWORD_LOCK)
            {
                return Reply.Fail(CODE_LOCKED_TIME, "Password changes are locked after too many wrong passwords.")
                    .With("RetrieveCodePassword", CodeDto(account.OldPasswordLockedAt.Value, (int)OLD_PASSWORD_LOCK.TotalMinutes));
            }
            if (password == account.Password)
            {
                account.WrongOldPasswords = 0;
                return null;
            }
            if (++account.WrongOldPasswords >= MAX_ATTEMPTS)
            {
                account.WrongOldPasswords = 0;
                account.OldPasswordLockedAt = Now;
                return CheckCurrentPassword(account, password);
            }
            return Reply.Fail(CODE_WRONG_PASSWORD, "Your current password is not correct.");
        }

        /// <summary>
        /// Sends a fresh random code unless the address asked for too many today (450) or is locked after wrong
        /// codes (451).
        /// </summary>
        JsonObject IssueCode(string recipient, CodeType type)
        {
            var key = Key(recipient, type);
            if (!codes.TryGetValue(key, out var entry))
            {
                codes[key] = entry = new OneTimeCode();
            }
            var now = Now;
            if (entry.IsLocked)
            {
                return CodeLocked(entry);
            }
            entry.Requests.RemoveAll(time => now - time >= CODE_REQUEST_WINDOW);
            if (entry.Requests.Count >= CODE_REQUESTS_PER_DAY)
            {
                var hoursLeft = (int)Math.Ceiling((entry.Requests[0] + CODE_REQUEST_WINDOW - now).TotalHours);
                return Reply.Fail(CODE_TIED_GENERATE_DAY, "You asked for too many codes. Try again later.")
                    .With("RetrieveCodePassword", CodeDto(entry.Requests[0], hoursLeft));
            }

            entry.Code = RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6", CultureInfo.InvariantCulture);
            entry.CreatedAt = now;
            entry.WrongAttempts = 0;
            entry.LockedAt = null;
            entry.Requests.Add(now);

            mail.WriteLine($"----- e-mail to {recipient} -----");
            mail.WriteLine($"Subject: Your {Purpose(type)} code");
            mail.WriteLine($"Your {Purpose(type)} code is {entry.Code}. It is valid for {CODE_LIFETIME.TotalMinutes} minutes.");
            mail.WriteLine("If you did not ask for it, ignore this message.");
            mail.WriteLine("-----");
            mail.Flush();
            return null;
        }

        /// <summary>
        /// Null when the code is right; otherwise 454 (none asked for), 451 (locked), 452 (expired) or 453 (wrong).
        /// The third wrong code locks the address for this purpose.
        /// </summary>
        JsonObject CheckCode(string recipient, CodeType type, string code, bool consume)
        {
            if (!codes.TryGetValue(Key(recipient, type), out var entry))
            {
                return Reply.Fail("454", "Ask for a code first.");
            }
            var now = Now;
            if (entry.IsLocked)
            {
                return CodeLocked(entry);
            }
            if (entry.Code == null)
            {
                return Reply.Fail("454", "Ask for a code first.");
            }
            if (now - entry.CreatedAt > CODE_LIFETIME)
            {
                return Reply.Fail("452", "This code has expired. Ask for a new one.");
            }
            if (code != entry.Code)
            {
                if (++entry.WrongAttempts >= MAX_ATTEMPTS)
                {
                    entry.Code = null;
                    entry.LockedAt = now;
                    return CodeLocked(entry);
                }
                return Reply.Fail("453", "The code is not valid.");
            }
            if (consume)
            {
                entry.Code = null;
            }
            return null;
        }

        static JsonObject CodeLocked(OneTimeCode entry)
            => Reply.Fail(CODE_LOCKED_TIME, "Too many wrong codes. Wait before asking for a new one.")
                .With("RetrieveCodePassword", CodeDto(entry.LockedAt.Value, (int)CODE_LOCK.TotalMinutes));

        /// <summary>
        /// RetrieveCodePasswordDto: the app counts TimeLocked (hours for 450, minutes for 451) from FechaCodigoError.
        /// </summary>
        static JsonObject CodeDto(DateTime since, int timeLocked) => new JsonObject
        {
            ["FechaCreacion"] = Stamp(since),
            ["FechaModificacion"] = Stamp(Now),
            ["FechaCodigoError"] = Stamp(since),
            ["CurrentDate"] = Stamp(Now),
            ["TimeLocked"] = timeLocked
        };

        static string Key(string recipient, CodeType type) => $"{Lower(recipient)}|{(int)type}";

        static string Purpose(CodeType type)
        {
            switch (type)
            {
                case CodeType.CodeChangePasswordOutSession: return "password recovery";
                case CodeType.CodeChangePasswordInSession: return "password change";
                case CodeType.CodeCancelAccount: return "account cancellation";
                case CodeType.ChangeMainMailStepTwo: return "e-mail change";
                case CodeType.VerificationAccount:
                case CodeType.VerificationAccountAppleId: return "device verification";
                case CodeType.CvvActivation: return "dynamic CVV activation";
                case CodeType.Register: return "registration";
                default: return "verification";
            }
        }

        /// <summary>
        /// Second step of the e-mail change: the code sent to the new address moves the account to it.
        /// </summary>
        JsonObject UpdateMainEmail(JsonObject request)
        {
            var email = Lower(Text(request, "Email") ?? Text(User(request), "Email"));
            var account = ById(Text(User(request), "Identification")) ?? ByEmail(Text(request, "OldEmail"));
            if (account == null)
            {
                return Reply.Fail("551", "Your session has ended. Sign in again.");
            }
            if (ByEmail(email) != null)
            {
                return Reply.Fail("1", "This e-mail is already registered.");
            }
            var failure = CheckCode(email, CodeType.ChangeMainMailStepTwo, Text(request, "CodeMfa"), consume: true);
            if (failure != null)
            {
                return failure;
            }
            account.Email = email;
            return Reply.Ok().With("User", UserJson(account));
        }

        /// <summary>
        /// Recovery (code type 1) or in-session change (type 2): the e-mailed code sets the new password.
        /// </summary>
        JsonObject ChangePassword2FA(JsonObject request)
        {
            var user = User(request);
            var account = ById(Text(user, "Identification")) ?? ByEmail(Text(user, "Email"));
            if (account == null)
            {
                return Reply.Fail("404", "There is no account with this e-mail.");
            }
            var type = (CodeType)(Number(request, "CodeType") ?? (int)CodeType.CodeChangePasswordOutSession);
            var code = Text(request, "CodeMfa") ?? Text(user, "CodePassword");
            var result = CheckCode(account.Email, type, code, consume: false) ?? NewPassword(account, user);
            if (!result.IsFailure())
            {
                CheckCode(account.Email, type, code, consume: true);
                account.SessionToken = null;
            }
            return result;
        }

        #endregion

        #region Cards

        JsonObject CardExecute(JsonObject request)
        {
            var failure = InSession(request, out var account);
            if (failure != null)
            {
                return failure;
            }
            var operation = (CardOperation)(Number(request, "Operation") ?? -1);
            var number = Digits(Text(request["Card"], "Number"));
            switch (operation)
            {
                case CardOperation.GetCardList:
                    return Reply.Ok()
                        .With("Cards", new JsonArray(account.Cards.Select(x => (JsonNode)CardJson(CardByNumber(x))).ToArray()))
                        .With("LegalContainer", new JsonObject
                        {
                            ["Success"] = account.Cards.Any(x => ProductOf(CardByNumber(x))?.IsFintech == true),
                            ["Legales"] = seed.FintechLegalLinks.DeepClone()
                        });
                case CardOperation.AddCard:
                    return AddCard(account, number, request);
                case CardOperation.ActivateCard:
                    return ActivateCard(account, number, User(request));
                case CardOperation.ReorderedCards:
                    return Reorder(account, request["Cards"] as JsonArray);
            }

            var card = account.Cards.Contains(number) ? CardByNumber(number) : null;
            if (card == null)
            {
                return Reply.Fail("1", "This card is not in your wallet.");
            }
            switch (operation)
            {
                case CardOperation.LockCard:
                    return ChangeStatus(card, CARD_ACTIVE, CARD_LOCKED, "Only an active card can be locked.");
                case CardOperation.UnlockCard:
                    return ChangeStatus(card, CARD_LOCKED, CARD_ACTIVE, card.Status == CARD_LOCKED_BY_FRAUD_PREVENTION
                        ? "This card was locked for your protection. Call us to unlock it."
                        : "Only a locked card can be unlocked.");
                case CardOperation.CancelCard:
                    if (card.Status != CARD_ACTIVE)
                    {
                        return Reply.Fail("1", "Only an active card can be cancelled.");
                    }
                    card.Status = CARD_CANCELED;
                    card.CancellationFolio = "F-" + RandomNumberGenerator.GetInt32(100000, 1000000).ToString(CultureInfo.InvariantCulture);
                    return Reply.Ok().With("CancellationFolio", card.CancellationFolio);
                case CardOperation.RemoveCard:
                    if (card.IsPlasticless || card.Status == CARD_LOCKED || card.Status == CARD_LOCKED_BY_FRAUD_PREVENTION)
                    {
                        return Reply.Fail("1", card.IsPlasticless ? "Cards issued by your employer cannot be removed." : "Unlock the card before removing it.");
                    }
                    account.Cards.Remove(number);
                    return Reply.Ok();
                case CardOperation.GenerateEcomponentUri:
                    if (!card.IsPlasticless || (card.Status != CARD_ACTIVE && card.Status != CARD_LOCKED))
                    {
                        return Reply.Fail("1", "The digital card is available for active cards without plastic.");
                    }
                    return Reply.Ok().With("EcomponentUrl", new Uri(endpoint, "ecomponent/" + Guid.NewGuid().ToString("N")).ToString());
                default:
                    return Reply.Fail("1", "This operation is not available.");
            }
        }

        static JsonObject ChangeStatus(IssuedCard card, int from, int to, string refusal)
        {
            if (card.Status != from)
            {
                return Reply.Fail("1", refusal);
            }
            card.Status = to;
            return Reply.Ok();
        }

        /// <summary>
        /// Adding proves the holder: unknown number, a card of another app (10022), another holder (2214), an
        /// expired card (3002), expiry and CVV asked for (2207) and checked (2215), employee data asked for (5).
        /// </summary>
        JsonObject AddCard(Account account, string number, JsonObject request)
        {
            var card = CardByNumber(number);
            if (card == null)
            {
                return Reply.Fail("1", "We could not find a card with this number. Check it and try again.");
            }
            var product = ProductOf(card);
            if (product?.RelatedApp != null)
            {
                return Reply.Fail("10022", product.RelatedApp.ToJsonString());
            }
            var refusal = CanAdd(account, card);
            if (refusal != null)
            {
                return refusal;
            }
            if (product?.AddRequires == EMPLOYEE_AND_BIRTH)
            {
                return Reply.Fail("5", "Enter your employee number and date of birth to add this card.");
            }
            if (product?.AddRequires == EXPIRY_AND_CVV)
            {
                var cardRequest = request["Card"];
                var cvv = Text(request, "PhysicalCVV");
                if (string.IsNullOrEmpty(cvv))
                {
                    return Reply.Fail("2207", "Enter the expiry date and the CVV printed on your card.");
                }
                if (Text(cardRequest, "ExpirationMonth") != card.ExpirationMonth || Text(cardRequest, "ExpirationYear") != card.ExpirationYear || cvv != card.Cvv)
                {
                    return WrongCardData(account, card, "2215", "The expiry date or the CVV are not correct.");
                }
            }
            return AddToWallet(account, card);
        }

        /// <summary>
        /// Adds a card whose product asks for the holder's employee number and date of birth.
        /// </summary>
        JsonObject ActivateCard(Account account, string number, JsonObject user)
        {
            var card = CardByNumber(number);
            if (card == null || ProductOf(card)?.AddRequires != EMPLOYEE_AND_BIRTH)
            {
                return Reply.Fail("1", "We could not find a card with this number. Check it and try again.");
            }
            var refusal = CanAdd(account, card);
            if (refusal != null)
            {
                return refusal;
            }
            if (!string.Equals(NonEmpty(Text(user, "EmployerNumber"))?.Trim(), card.EmployeeNumber, StringComparison.OrdinalIgnoreCase)
                || Date(user, "DateOfBirth") != card.DateOfBirth?.Date)
            {
                return WrongCardData(account, card, "2215", "The employee number or the date of birth do not match this card.");
            }
            return AddToWallet(account, card);
        }

        JsonObject CanAdd(Account account, IssuedCard card)
        {
            if (account.Cards.Contains(card.Number))
            {
                return Reply.Fail("1", "This card is already in your wallet.");
            }
            if (Holder(card.Number) != null)
            {
                return Reply.Fail("2214", "This card belongs to another account. If it is yours, contact us.");
            }
            if (IsExpired(card) || card.Status == CARD_CANCELED)
            {
                return Reply.Fail("3002", "This card has expired or was cancelled, so it cannot be added.");
            }
            if (account.CardDataLockedUntil.TryGetValue(card.Number, out var until) && until > Now)
            {
                return Reply.Fail("2216", "This card is locked for a day after too many wrong attempts.");
            }
            return null;
        }

        /// <summary>
        /// Counts a wrong expiry, CVV or employee detail: the third on one card locks it for a day (2216), the
        /// sixth on the account locks the account (2210).
        /// </summary>
        JsonObject WrongCardData(Account account, IssuedCard card, string code, string message)
        {
            var accountLocked = CountWrongCardData(account);
            if (accountLocked != null)
            {
                return accountLocked;
            }
            account.CardDataAttempts.TryGetValue(card.Number, out var attempts);
            if (++attempts >= MAX_ATTEMPTS)
            {
                account.CardDataAttempts.Remove(card.Number);
                account.CardDataLockedUntil[card.Number] = Now + CARD_DATA_LOCK;
                return Reply.Fail("2216", "Too many wrong attempts. This card is locked for a day.");
            }
            account.CardDataAttempts[card.Number] = attempts;
            return Reply.Fail(code, $"{message} You have {MAX_ATTEMPTS - attempts} attempts left.");
        }

        /// <summary>
        /// Wrong card details count on the account as well, whether adding a card or turning on its CVV.
        /// </summary>
        static JsonObject CountWrongCardData(Account account)
        {
            if (++account.WrongCardData < ACCOUNT_WRONG_CARD_DATA_LIMIT)
            {
                return null;
            }
            account.Status = USER_LOCKED;
            account.SessionToken = null;
            return Reply.Fail("2210", "Your account was locked after too many wrong card details. Contact us to unlock it.");
        }

        JsonObject AddToWallet(Account account, IssuedCard card)
        {
            account.CardDataAttempts.Remove(card.Number);
            account.Cards.Insert(0, card.Number);
            return Reply.Ok().With("Card", CardJson(card));
        }

        JsonObject Reorder(Account account, JsonArray cards)
        {
            var numbers = (cards ?? new JsonArray()).Select(x => Digits(Text(x, "Number"))).ToList();
            if (numbers.Count != account.Cards.Count || numbers.Except(account.Cards).Any())
            {
                return Reply.Fail("1", "Your cards changed. Refresh the list and try again.");
            }
            account.Cards.Clear();
            account.Cards.AddRange(numbers);
            return Reply.Ok();
        }

        JsonObject CardBalanceGetItem(JsonObject request)
        {
            var failure = WalletCard(request, out var card);
            if (failure != null)
            {
                return failure;
            }
            return Reply.Ok()
                .With("Card", CardJson(card))
                .With("Message", card.Status == CARD_LOCKED_BY_FRAUD_PREVENTION ? card.LockMessage?.ToJsonString() ?? "{}" : string.Empty);
        }

        JsonObject TransactionGetList(JsonObject request)
        {
            var failure = WalletCard(request, out var card);
            if (failure != null)
            {
                return failure;
            }
            var transactions = card.Transactions
                .OrderByDescending(x => (string)x["Date"], StringComparer.Ordinal)
                .Select(x => x.DeepClone())
                .ToArray();
            return Reply.Ok().With("Transactions", new JsonArray(transactions));
        }

        /// <summary>
        /// Activates a plastic-less card with the holder's payroll number: 600 for a wrong one, 601 with the lock
        /// after the third.
        /// </summary>
        JsonObject ValidatePayrollNumber(JsonObject request)
        {
            var failure = WalletCard(request, out var card);
            if (failure != null)
            {
                return failure;
            }
            if (!card.IsPlasticless || card.Status != CARD_INACTIVE)
            {
                return Reply.Fail("1", "This card does not need to be activated.");
            }
            var now = Now;
            if (card.PayrollLockedAt.HasValue && now - card.PayrollLockedAt.Value < PAYROLL_LOCK)
            {
                return PayrollLocked(card);
            }
            var payrollNumber = NonEmpty(Text(User(request), "PayrollNumber"))?.Trim();
            if (!string.Equals(payrollNumber, card.PayrollNumber, StringComparison.OrdinalIgnoreCase))
            {
                if (++card.PayrollAttempts >= MAX_ATTEMPTS)
                {
                    card.PayrollAttempts = 0;
                    card.PayrollLockedAt = now;
                    return PayrollLocked(card);
                }
                return Reply.Fail("600", $"The payroll number does not match this card. You have {MAX_ATTEMPTS - card.PayrollAttempts} attempts left.");
            }
            card.PayrollAttempts = 0;
            card.Status = CARD_ACTIVE;
            return Reply.Ok().With("ValidatePayrollNumber", new JsonObject { ["CurrentDate"] = Stamp(now), ["FechaValidacionError"] = Stamp(now), ["TimeLocked"] = 0 });
        }

        static JsonObject PayrollLocked(IssuedCard card)
            => Reply.Fail("601", "Activation is locked after too many wrong payroll numbers.")
                .With("ValidatePayrollNumber", new JsonObject
                {
                    ["CurrentDate"] = Stamp(Now),
                    ["FechaValidacionError"] = Stamp(card.PayrollLockedAt.Value),
                    ["TimeLocked"] = (int)PAYROLL_LOCK.TotalHours
                });

        /// <summary>
        /// The card of a call made in session, which must be in the caller's wallet.
        /// </summary>
        JsonObject WalletCard(JsonObject request, out IssuedCard card)
        {
            card = null;
            var failure = InSession(request, out var account);
            if (failure != null)
            {
                return failure;
            }
            var number = Digits(Text(request["Card"], "Number") ?? Text(request, "CardNumber"));
            card = account.Cards.Contains(number) ? CardByNumber(number) : null;
            return card == null ? Reply.Fail("1", "This card is not in your wallet.") : null;
        }

        JsonObject CardJson(IssuedCard card)
        {
            var product = ProductOf(card);
            return new JsonObject
            {
                ["Number"] = card.Number,
                ["ProductIdentification"] = card.Product,
                ["FactoryIdentifier"] = card.Factory,
                ["StatusIdentifier"] = card.Status,
                ["Balance"] = card.Balance.ToString("0.00", CultureInfo.InvariantCulture),
                ["IsPlasticlessCard"] = card.IsPlasticless,
                ["IsItLegal"] = product?.IsFintech == true,
                ["ulrLanding"] = product?.LandingUrl,
                ["ulrLandingExtension"] = product?.LandingExtension,
                ["CardTechnologyTypeIdentification"] = card.Technology,
                ["Enrollment"] = new JsonObject { ["Status"] = card.Enrollment }
            };
        }

        #endregion

        #region Enrolment and dynamic CVV

        JsonObject EnrollmentExecute(JsonObject request)
        {
            switch ((EnrollmentOperation)(Number(request, "Operation") ?? -1))
            {
                case EnrollmentOperation.Enroll:
                    return Enroll(request);
                case EnrollmentOperation.GenerateCvv:
                    var failure = WalletCard(request, out var card);
                    if (failure != null)
                    {
                        return failure;
                    }
                    return GenerateCvv(card);
                default:
                    return Reply.Fail("1", "This operation is not available.");
            }
        }

        /// <summary>
        /// Turns on the dynamic CVV: the holder confirms an e-mailed code (2209 asks for it), then the card's
        /// expiry and CVV (2212 wrong, 2211 locked on the third).
        /// </summary>
        JsonObject Enroll(JsonObject request)
        {
            var number = Digits(Text(request, "CardNumber"));
            var card = CardByNumber(number);
            var account = Holder(number);
            if (card == null || account == null)
            {
                return Reply.Fail("1", "This card is not in your wallet.");
            }
            if (account.SessionToken == null)
            {
                return Reply.Fail("551", "Your session has ended. Sign in again.");
            }
            if (card.Enrollment == ENROLLMENT_BLOCKED)
            {
                return Reply.Fail("2211", "The dynamic CVV of this card is locked after too many attempts.");
            }
            if (card.Enrollment != ENROLLMENT_NO_ENROLLED || card.Status != CARD_ACTIVE)
            {
                return Reply.Fail("1", "The dynamic CVV cannot be turned on for this card.");
            }
            var code = Text(User(request), "CodePassword");
            if (string.IsNullOrEmpty(code))
            {
                return Reply.Fail("2209", "To protect your card, confirm with the code we send to your e-mail.");
            }
            var failure = CheckCode(account.Email, CodeType.CvvActivation, code, consume: false);
            if (failure != null)
            {
                return failure;
            }
            if (Text(request, "ExpirationMonth") != card.ExpirationMonth || Text(request, "ExpirationYear") != card.ExpirationYear || Text(request, "Cvv") != card.Cvv)
            {
                var accountLocked = CountWrongCardData(account);
                if (accountLocked != null)
                {
                    return accountLocked;
                }
                if (++card.EnrollAttempts >= MAX_ATTEMPTS)
                {
                    card.Enrollment = ENROLLMENT_BLOCKED;
                    return Reply.Fail("2211", "The dynamic CVV of this card is locked after too many attempts.");
                }
                return Reply.Fail("2212", $"The card details are not correct. You have {MAX_ATTEMPTS - card.EnrollAttempts} attempts left.");
            }
            CheckCode(account.Email, CodeType.CvvActivation, code, consume: true);
            card.EnrollAttempts = 0;
            card.Enrollment = ENROLLMENT_ENROLLED;
            return Reply.Ok().With("Enrollment", new JsonObject { ["Status"] = card.Enrollment });
        }

        /// <summary>
        /// A dynamic CVV lives 60 seconds: asking again within that time returns the same one with the time left.
        /// </summary>
        static JsonObject GenerateCvv(IssuedCard card)
        {
            if (card.Enrollment != ENROLLMENT_ENROLLED || card.Status != CARD_ACTIVE)
            {
                return Reply.Fail("1", "Turn on the dynamic CVV for this card first.");
            }
            var now = Now;
            if (card.DynamicCvv == null || card.DynamicCvvExpires <= now)
            {
                card.DynamicCvv = RandomNumberGenerator.GetInt32(0, 1000).ToString("D3", CultureInfo.InvariantCulture);
                card.DynamicCvvExpires = now.AddSeconds(DYNAMIC_CVV_SECONDS);
            }
            return Reply.Ok().With("Enrollment", new JsonObject
            {
                ["Status"] = card.Enrollment,
                ["DynamicCVV"] = card.DynamicCvv,
                ["ExpireTimeCVV"] = (int)Math.Ceiling((card.DynamicCvvExpires - now).TotalSeconds)
            });
        }

        JsonObject GetStoreList(JsonObject request)
        {
            var product = Number(request, "ProductIdentifier");
            var stores = seed.EnrolledStores
                .Where(x => product == null || (x["Products"] as JsonArray)?.Any(p => (int)p == product) == true)
                .Select(x => (JsonNode)new JsonObject { ["Name"] = (string)x["Name"], ["URL"] = (string)x["URL"] })
                .ToArray();
            return Reply.Ok().With("EnrolledStores", new JsonArray(stores));
        }

        #endregion

        #region Products and establishments

        JsonObject ProductGroupGetList(JsonObject request, string version)
        {
            if (IsOutdated(version))
            {
                return Reply.Fail("666", "A new version of the app is available. Update it to keep using your wallet.");
            }
            var groups = seed.ProductGroups.Select(group => (JsonNode)new JsonObject
            {
                ["Identifier"] = group.Identifier,
                ["ProductName"] = group.ProductName,
                ["ProductList"] = new JsonArray(group.ProductList.Select(product => (JsonNode)new JsonObject
                {
                    ["Identifier"] = product.Identifier,
                    ["Bin"] = product.Bin,
                    ["CardNumberLength"] = product.CardNumberLength,
                    ["Factory"] = product.Factory
                }).ToArray())
            }).ToArray();
            return Reply.Ok().With("ProductGroupList", new JsonArray(groups));
        }

        /// <summary>
        /// Establishments within the distance (metres) of the point, accepting one of the product groups asked
        /// for and, with the fuel filter, one of the fuels and technologies; nearest first.
        /// </summary>
        JsonObject EstablishmentGetList(JsonObject request)
        {
            var failure = InSession(request, out _);
            if (failure != null)
            {
                return failure;
            }
            var filter = request["Establishment"] as JsonObject;
            var location = filter?["Address"]?["Location"];
            var latitude = Coordinate(location?["Latitude"]);
            var longitude = Coordinate(location?["Longitude"]);
            if (latitude == null || longitude == null)
            {
                return Reply.Fail("1", "The location could not be read.");
            }
            var maximum = Real(filter, "Distance") ?? 4000;
            var groups = Identifiers(request["ProductGroups"])
                .Concat((filter?["ManufactureList"] as JsonArray ?? new JsonArray()).SelectMany(x => Identifiers(x?["ProductGroupList"])))
                .ToList();
            var fuels = (request["Fuels"] as JsonArray)?.Select(x => (int)x).ToList() ?? new List<int>();
            var technologies = Identifiers(request["CardTechnologies"]);

            var found = new List<(double Distance, JsonObject Establishment)>();
            foreach (var establishment in seed.Establishments)
            {
                var place = establishment["Address"]?["Location"];
                var distance = Metres(latitude.Value, longitude.Value, Coordinate(place?["Latitude"]).Value, Coordinate(place?["Longitude"]).Value);
                var matches = distance <= maximum
                    && (groups.Count == 0 || Identifiers(establishment["ProductGroupList"]).Intersect(groups).Any())
                    && (fuels.Count == 0 || (establishment["Fuels"] as JsonArray)?.Any(x => fuels.Contains((int)x)) == true)
                    && (technologies.Count == 0 || Identifiers(establishment["TechnologyList"]).Intersect(technologies).Any());
                if (matches)
                {
                    var copy = (JsonObject)establishment.DeepClone();
                    copy["Distance"] = Math.Round(distance);
                    found.Add((distance, copy));
                }
            }
            return Reply.Ok().With("Establishments", new JsonArray(found.OrderBy(x => x.Distance).Select(x => (JsonNode)x.Establishment).ToArray()));
        }

        static List<int> Identifiers(JsonNode list)
            => (list as JsonArray)?.Select(x => Number(x, "Identifier")).Where(x => x.HasValue).Select(x => x.Value).ToList() ?? new List<int>();

        /// <summary>
        /// The app writes coordinates in the phone's culture, so a decimal comma is read as a point.
        /// </summary>
        static double? Coordinate(JsonNode node)
        {
            var text = node is JsonValue value && value.TryGetValue(out double number) ? number.ToString(CultureInfo.InvariantCulture) : (string)node;
            return double.TryParse(text?.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var result) ? result : null;
        }

        static double Metres(double latitude1, double longitude1, double latitude2, double longitude2)
        {
            const double EARTH_RADIUS = 6371000;
            double Radians(double degrees) => degrees * Math.PI / 180;
            var a = Math.Pow(Math.Sin(Radians(latitude2 - latitude1) / 2), 2)
                + Math.Cos(Radians(latitude1)) * Math.Cos(Radians(latitude2)) * Math.Pow(Math.Sin(Radians(longitude2 - longitude1) / 2), 2);
            return 2 * EARTH_RADIUS * Math.Asin(Math.Sqrt(a));
        }

        #endregion

        #region Lookups and JSON helpers

        static DateTime Now => DateTime.Now;

        static string Stamp(DateTime time) => time.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);

        Account ById(string identifier) => identifier == null ? null : seed.Users.FirstOrDefault(x => x.Identifier == identifier);

        Account ByEmail(string email) => string.IsNullOrWhiteSpace(email) ? null : seed.Users.FirstOrDefault(x => string.Equals(x.Email, email.Trim(), StringComparison.OrdinalIgnoreCase));

        Account Holder(string number) => seed.Users.FirstOrDefault(x => x.Cards.Contains(number));

        IssuedCard CardByNumber(string number) => number == null ? null : seed.Cards.FirstOrDefault(x => x.Number == number);

        Product ProductOf(IssuedCard card) => card == null ? null : seed.ProductGroups.SelectMany(x => x.ProductList).FirstOrDefault(x => x.Identifier == card.Product);

        static bool IsExpired(IssuedCard card)
            => int.TryParse(card.ExpirationMonth, out var month) && int.TryParse(card.ExpirationYear, out var year)
               && new DateTime(2000 + year, month, 1).AddMonths(1) <= Now;

        string NextUserIdentifier() => (seed.Users.Select(x => int.TryParse(x.Identifier, out var number) ? number : 0).DefaultIfEmpty(1000).Max() + 1).ToString(CultureInfo.InvariantCulture);

        JsonObject UserJson(Account account) => new JsonObject
        {
            ["Identification"] = account.Identifier,
            ["Email"] = account.Email,
            ["Name"] = account.Name,
            ["SurNameFather"] = account.SurNameFather,
            ["DateOfBirth"] = account.DateOfBirth.HasValue ? Stamp(account.DateOfBirth.Value) : null,
            ["Status"] = account.Status,
            ["AppleIdentifier"] = account.AppleIdentifier,
            ["LastAccessDate"] = account.LastAccessDate.HasValue ? Stamp(account.LastAccessDate.Value) : null,
            ["AccessPlatform"] = account.AccessPlatform
        };

        static JsonObject User(JsonObject request) => request["User"] as JsonObject;

        static string Text(JsonNode node, string name)
            => (node as JsonObject)?[name] is JsonValue value
                ? (value.TryGetValue(out string text) ? text : value.ToJsonString())
                : null;

        static int? Number(JsonNode node, string name)
        {
            var value = Real(node, name);
            return value.HasValue ? (int)value.Value : null;
        }

        static double? Real(JsonNode node, string name)
            => double.TryParse(Text(node, name), NumberStyles.Float, CultureInfo.InvariantCulture, out var number) ? number : null;

        /// <summary>
        /// The date part of a date the app sends as ISO-8601 text, with or without a time zone.
        /// </summary>
        static DateTime? Date(JsonNode node, string name)
            => DateTimeOffset.TryParse(Text(node, name), CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date.DateTime.Date : null;

        static string Digits(string number) => number == null ? null : new string(number.Where(char.IsDigit).ToArray());

        static string Lower(string text) => text?.Trim().ToLowerInvariant();

        static string NonEmpty(string text) => string.IsNullOrWhiteSpace(text) ? null : text;

        #endregion
    }
}
