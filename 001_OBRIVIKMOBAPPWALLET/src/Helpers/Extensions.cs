using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using OBRIVIK.MOB.APP.WALLET.Controls;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Helpers.Session;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Models.Dtos;
using OBRIVIK.MOB.APP.WALLET.Models.Refit;
using OBRIVIK.MOB.APP.WALLET.Models.Requests;
using OBRIVIK.MOB.APP.WALLET.Models.Responses;
using OBRIVIK.MOB.APP.WALLET.Services;
using OBRIVIK.MOB.APP.WALLET.ViewModels;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace OBRIVIK.MOB.APP.WALLET.Helpers
{
    /// <summary>
    /// Static extension helpers. Many methods read the session user and other services through
    /// ServiceLocator at call time. They need the locator set up and, for session-based methods, a
    /// session user present.
    /// </summary>
    public static class Extensions
    {
        #region Constants -------------------------------------------------------

        /// <summary>
        /// Default latitude
        /// </summary>
        public static readonly double DEFAULT_LATITUDE = 19.4325424;

        /// <summary>
        /// Default longitude
        /// </summary>
        public static readonly double DEFAULT_LONGITUDE = -99.1333212;

        /// <summary>
        /// Constant wiht value 1
        /// </summary>
        private const int ONE = 1;

        /// <summary>
        /// Regex para validar los telefonos en texto.
        /// </summary>
        private const string REGEX_PHONE_NUMBER = "(\\+\\d{1,2}\\s?)?\\(?\\d{3}\\)?[\\s.-]?\\d{3}[\\s.-]?\\d{4}";

        /// <summary>
        /// Regex para validar los correos.
        /// </summary>
        private const string REGEX_EMAIL = @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z";

        /// <summary>
        /// Regex
        /// </summary>
        private const string REGEX2 = "^[a-zA-Z0-9]+$";

        /// <summary>
        /// Minus sign
        /// </summary>
        private const string MINUS = "-";

        /// <summary>
        /// Plus sign
        /// </summary>
        private const string PLUS = "+";

        /// <summary>
        /// The distance format
        /// </summary>
        private const string FORMAT_DISTANCE = "{0} KM";

        /// <summary>
        /// Constant with default string empty value
        /// </summary>
        private const string STRING_EMPTY = "";

        /// <summary>
        /// Constant with format: query parameters to market place
        /// </summary>
        private const string QUERY_PARAMETERS_FORMAT = "?isMobile=true&data={0}";

        /// <summary>
        /// Constant with card group value
        /// </summary>
        private const ushort CARD_NUMBER_GROUP = 4;

        /// <summary>
        /// Constante con carácter de espacio
        /// </summary>
        private const char SPACE = ' ';

        #endregion

        #region Fields ----------------------------------------------------------

        /// <summary>
        /// Cache service
        /// </summary>
        private static ICacheService Cache
        {
            // Services are resolved through ServiceLocator on every access and nothing is held in
            // this class. Registrations must therefore exist before the first helper that uses
            // them.
            get => ServiceLocator.Get<ICacheService>();
        }

        /// <summary>
        /// Strings service
        /// </summary>
        private static IStringsService Strings
        {
            get => ServiceLocator.Get<IStringsService>();
        }

        /// <summary>
        /// Colors service
        /// </summary>
        private static IColorsService ColorsService
        {
            get => ServiceLocator.Get<IColorsService>();
        }

        /// <summary>
        /// Navigation service
        /// </summary>
        private static INavigationService NavigationService
        {
            get => ServiceLocator.Get<INavigationService>();
        }

        #endregion

        #region Methods ---------------------------------------------------------

        /// <summary>
        /// Checks if an email is valid
        /// </summary>
        /// <param name="email">the email</param>
        /// <returns>true or false</returns>
        public static bool IsValidEmail(this string email)
        {
            try
            {
                // Null input and the 100 ms timeout both land in the catch and give false. \Z also
                // matches before a final newline, so an address followed by one trailing newline
                // passes.
                return Regex.IsMatch(
                    email,
                    REGEX_EMAIL,
                    RegexOptions.IgnoreCase,
                    TimeSpan.FromMilliseconds(100));
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Checks if the password is has only letters and numbers that are allowed
        /// </summary>
        /// <param name="password">the password</param>
        /// <returns></returns>
        public static bool IsValidPassword(this string password)
        {
            try
            {
                // Allows only ASCII letters and digits, and requires at least one. $ also matches
                // before a final newline. Null input or a timeout gives false.
                return Regex.IsMatch(
                    password,
                    REGEX2,
                    RegexOptions.None,
                    TimeSpan.FromMilliseconds(100));
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Checks if the password has only letters and numer that are allowed
        /// </summary>
        /// <param name="password">the password to check</param>
        /// <returns></returns>
        public static bool IsValidPasswordOnlyLettersNumbers(this string password)
            => password.IsValidPassword()
                    && password.All(char.IsLetterOrDigit);

        /// <summary>
        /// Checks if a name has numbers or letters
        /// </summary>
        /// <param name="name">the name</param>
        /// <returns></returns>
        public static bool IsValidName(this string name)
        {
            // This pattern is not anchored and has no timeout. It returns true when the name
            // contains at least one ASCII letter or digit anywhere, so "José!" passes. A null name
            // throws ArgumentNullException, which is not caught here.
            return Regex.IsMatch(
                        name,
                        "[A-Za-z0-9]+");
        }

        /// <summary>
        /// Dinamyc clone for generic types
        /// </summary>
        /// <typeparam name="T">The generic value</typeparam>
        /// <param name="obj">The object to clone</param>
        /// <returns></returns>
        public static T Clone<T>(this T obj)
            => JsonConvert
                .DeserializeObject<T>(
                    JsonConvert.SerializeObject(obj));

        /// <summary>
        /// Dinamyc clone for list types
        /// </summary>
        /// <typeparam name="T">The generic value</typeparam>
        /// <param name="obj">The object to clone</param>
        /// <returns></returns>
        public static IEnumerable<T> Clone<T>(this IEnumerable<T> obj)
        {
            var result = new List<T>();
            // Each element goes through the Json.NET round trip in Clone, so only serialized
            // members survive and shared references become separate copies. A null source throws
            // from ToList.
            obj.ToList().ForEach(x => result.Add(x.Clone()));
            return result;
        }

        /// <summary>
        /// Clone an object async
        /// </summary>
        /// <typeparam name="T">The generic type</typeparam>
        /// <param name="obj">the object</param>
        /// <returns></returns>
        public static async Task<T> CloneAsync<T>(this T obj)
        {
            // The clone runs on a thread-pool thread and its result is handed back through tcs.
            // The Task.Run task itself is not awaited.
            var tcs = new TaskCompletionSource<T>();
            // Spawn a new Task in the background thread and synchronize it to await for its result
            Task.Run(() =>
            {
                try
                {
                    tcs.SetResult(obj.Clone());
                }
                catch (Exception ex)
                {
                    tcs.SetException(ex);
                }
            }).GetAwaiter();
            return await tcs.Task;
        }

        /// <summary>
        /// ICommand extensions to avoid exceptions and validation without no args
        /// </summary>
        /// <param name="command">The command to validate</param>
        public static void Execute(this ICommand command)
        {
            // A null command, or CanExecute returning false, does nothing. The parameter is always
            // null.
            if (command != null
                && command.CanExecute(null))
            {
                command.Execute(null);
            }
        }

        /// <summary>
        /// Convert an enum type to a generic execute request
        /// </summary>
        /// <param name="operation">The execute operation</param>
        /// <returns>Returns a CardExecuteRequest with default information</returns>
        public static CardExecuteRequest ToRequest(this CardExecuteOperation operation)
            => operation.ToRequest(null, null, null);

        /// <summary>
        /// Convert an enum type to a generic execute request
        /// </summary>
        /// <param name="operation">The execute operation</param>
        /// <param name="card">The card to do the operation</param>
        /// <returns>Returns a CardExecuteRequest with default information</returns>
        public static CardExecuteRequest ToRequest(this CardExecuteOperation operation, CardDto card)
            => operation.ToRequest(card, null, null);

        /// <summary>
        /// Convert an enum type to a generic execute request
        /// </summary>
        /// <param name="operation">The execute operation</param>
        /// <param name="cards">The cards to do the operation</param>
        /// <returns>Returns a CardExecuteRequest with default information</returns>
        public static CardExecuteRequest ToRequest(this CardExecuteOperation operation, IList<CardDto> cards)
            => operation.ToRequest(null, cards);

        /// <summary>
        /// Convert an enum type to a generic execute request
        /// </summary>
        /// <param name="operation">The execute operation</param>
        /// <param name="card">The card to do the operation</param>
        /// <param name="user">The user profile</param>
        /// <returns>Returns a CardExecuteRequest with default information</returns>
        public static CardExecuteRequest ToRequest(this CardExecuteOperation operation, CardDto card, UserDto user)
            => operation.ToRequest(card, null, user);

        /// <summary>
        /// Convert an enum type to a generic execute request
        /// </summary>
        /// <param name="operation">The execute operation</param>
        /// <returns>Returns a UserExecuteRequest with default information</returns>
        public static UserExecuteRequest ToRequest(this UserExecuteOperation operation)
            => operation.ToRequest(null);

        /// <summary>
        /// Convert an enum type to a generic execute request
        /// </summary>
        /// <param name="operation">The execute operation</param>
        /// <param name="card">The card to do the operation</param>
        /// <param name="cards">The cards to do the operation</param>
        /// <returns>Returns a CardExecuteRequest with default information</returns>
        public static CardExecuteRequest ToRequest(this CardExecuteOperation operation, CardDto card, IList<CardDto> cards)
            => operation.ToRequest(card, cards, null);

        /// <summary>
        /// Convert an enum type to a generic execute request
        /// </summary>
        /// <param name="operation">The execute operation</param>
        /// <param name="card">The card to do the operation</param>
        /// <param name="cards">The cards to do the operation</param>
        /// <param name="user">The user to do the operation</param>
        /// <returns>Returns a CardExecuteRequest with default information</returns>
        public static CardExecuteRequest ToRequest(this CardExecuteOperation operation, CardDto card, IList<CardDto> cards, UserDto user)
        {
            var sessionService = ServiceLocator.Get<ISessionService>();
            // Identifier and name always come from the session user, which must be set. A passed
            // user contributes only birth date and employer number.
            var executeUser = new UserDto
            {
                Identifier = sessionService.User.Identifier,
                Name = sessionService.User.Name
            };
            // A blank name falls back to the session email.
            if (string.IsNullOrWhiteSpace(executeUser.Name))
            {
                executeUser.Name = sessionService.User.Email;
            }
            if (user != null)
            {
                executeUser.DateOfBirth = user.DateOfBirth;
                executeUser.EmployerNumber = user.EmployerNumber;
                // Email is sent only when a user was passed, and even then it is the session
                // email, not user.Email.
                executeUser.Email = sessionService.User.Email;
            }
            var request = new CardExecuteRequest
            {
                Operation = operation,
                User = executeUser,
                Cards = cards
            };
            if (card != null)
            {
                // Only these fields are copied into a new CardDto, so other card data never
                // reaches the request. PhysicalCVV goes on the request itself, not on the nested
                // card.
                request.Card = new CardDto
                {
                    Number = card.Number,
                    ProductNullable = card.ProductNullable,
                    TokenType = card.TokenType,
                    ExpirationMonth = card.ExpirationMonth,
                    ExpirationYear = card.ExpirationYear
                };
                request.PhysicalCVV = card.PhysicalCVV;
            }
            return request;
        }

        /// <summary>
        /// Convert a user execute operation to a generic request
        /// </summary>
        /// <param name="operation">The operation to execute</param>
        /// <param name="userIdentifier">The optional identifier user</param>
        /// <returns>Returns the generic request</returns>
        public static UserExecuteRequest ToRequest(this UserExecuteOperation operation, string userIdentifier)
            => operation.ToRequest(userIdentifier, null, null, null);

        /// <summary>
        /// Convert a user execute operation to a generic request
        /// </summary>
        /// <param name="operation">The operation to execute</param>
        /// <param name="userIdentifier">The optional identifier user</param>
        /// <param name="rating">The rating value</param>
        /// <param name="comment">The comment</param>
        /// <param name="ratingIdentifier">The rating identifier</param>
        /// <returns></returns>
        public static UserExecuteRequest ToRequest(
            this UserExecuteOperation operation,
            string userIdentifier,
            int? rating,
            string comment,
            int? ratingIdentifier)
        {
            var generalService = ServiceLocator.Get<IGeneralService>();
            var sessionService = ServiceLocator.Get<ISessionService>();
            // Rating is always built, and a null rating or ratingIdentifier becomes 0. A null
            // userIdentifier falls back to the session user.
            return new UserExecuteRequest
            {
                Operation = operation,
                User = new UserDto
                {
                    Identifier = userIdentifier ?? sessionService.User.Identifier,
                    DevicePlataform = $"{generalService.OperatingSystem}",
                    DeviceIdentifier = generalService.DeviceIdentifier,
                    DeviceModel = generalService.DeviceModel
                },
                Rating = new RatingDto
                {
                    VersionName = generalService.AppVersion,
                    Rate = rating ?? default,
                    Comments = comment,
                    Identifier = ratingIdentifier ?? default,
                    SystemCode = generalService.AppVersionCode,
                    SystemVersion = generalService.AppVersion
                }
            };
        }

        /// <summary>
        /// Generate a card based by number
        /// </summary>
        /// <param name="cardNumber">The card number</param>
        /// <returns>Returns the card when success, else null</returns>
        public static CardDto GenerateCard(this string cardNumber)
        {
            CardDto card = null;
            // When the cache has no product groups, no product can match and null is returned.
            var products = Cache.CachedProductGroups?.Value.ToList() ?? new List<ProductGroupDto>();
            products.ForEach(group =>
            {
                group.ProductList.ToList().ForEach(product =>
                {
                    // Every product whose Bin is a prefix of the number overwrites card, so the
                    // last match across all groups wins, not the first or the longest. Example:
                    // with bins "45" then "4" in that order, number "4512..." gives the product
                    // with bin "4". A null cardNumber throws as soon as any product is checked.
                    if (cardNumber.Length >= product.Bin.Length &&
                        cardNumber[..product.Bin.Length] == product.Bin)
                    {
                        card = new CardDto
                        {
                            Number = cardNumber,
                            ProductNullable = (CardProduct)product.Identifier
                        };
                    }
                });
            });
            return card;
        }

        /// <summary>
        /// Checks if a collection only have one element
        /// </summary>
        /// <typeparam name="T">The generic type</typeparam>
        /// <param name="collection">The collection to check</param>
        /// <returns>Returns true if only exist an element, else false</returns>
        public static bool OnlyOne<T>(this ICollection<T> collection)
        {
            return collection?.Count == ONE;
        }

        /// <summary>
        /// Checks if an <see cref="ApiResponse"/> was success
        /// </summary>
        /// <param name="apiResponse">The api response object</param>
        /// <returns>Returns true if success, else false</returns>
        public static bool IsSuccess(this ApiResponse apiResponse)
        {
            return apiResponse?.Type == ApiResponseType.Success;
        }

        /// <summary>
        /// Retrieve the <see cref="ApiResponse.Code"/> from an <see cref="ApiResponse"/>
        /// </summary>
        /// <param name="apiResponse">The api response object</param>
        /// <returns>Returns the error code if exist, else a string empty</returns>
        public static string GetErrorCode(this ApiResponse apiResponse)
        {
            return apiResponse?.Code ?? string.Empty;
        }

        /// <summary>
        /// Retrieve the <see cref="BaseResponse.Code"/> from a <see cref="BaseResponse"/>
        /// </summary>
        /// <param name="response">The api response object</param>
        /// <returns>Returns the error code if exist, else a string empty</returns>
        public static string GetErrorCode(this BaseResponse response)
        {
            var code = response?.ErrorList?.FirstOrDefault()?.Code;
            // Only the first error's code is read.
            return string.IsNullOrEmpty(code) ? string.Empty : code;
        }

        /// <summary>
        /// Retrieve the <see cref="ApiResponse.ErrorMessage"/> from an <see cref="ApiResponse"/>
        /// </summary>
        /// <param name="apiResponse">The api response object</param>
        /// <returns>Returns the error code if exist, else a string empty</returns>
        public static string GetErrorMessage(this ApiResponse apiResponse)
        {
            // Only null falls back to the default text. An empty message is returned as is, unlike
            // GetErrorOrDefault, which treats empty as missing.
            return apiResponse?.ErrorMessage ?? Strings.AlertErrorDefault;
        }

        /// <summary>
        /// Validates if a function <paramref name="isNull"/> is null, else it will generate an <see cref="ApiResponse"/> based on
        /// <see cref="ApiResponseType"/>
        /// </summary>
        /// <param name="isNull">The function to validate if a specific <see cref="object"/> is null</param>
        /// <param name="type">The response type</param>
        /// <param name="errorMessage">The error message</param>
        /// <returns>If is not null returns an <see cref="ApiResponse{T}"/> with the type and errorMessage provided</returns>
        public static ApiResponse GenerateApiResponse(this bool isNull, ApiResponseType type, string errorMessage)
        {
            // True returns null and false returns the response. Example: (x ==
            // null).GenerateApiResponse(...) is null when x is null.
            return isNull ? null : new ApiResponse(type, errorMessage);
        }

        /// <summary>
        /// Validates if a function <paramref name="isNull"/> is null, else it will generate an <see cref="ApiResponse{T}"/> based on
        /// <see cref="ApiResponseType"/>
        /// </summary>
        /// <param name="isNull">The function to validate if a specific <see cref="object"/> is null</param>
        /// <param name="type">The response type</param>
        /// <param name="errorMessage">The error message</param>
        /// <param name="result">The result value</param>
        /// <typeparam name="T">The generics value</typeparam>
        /// <returns>If is not null returns an <see cref="ApiResponse{T}"/> with the type, errorMessage and result
        ///  provided</returns>
        public static ApiResponse<T> GenerateApiResponse<T>(this bool isNull, ApiResponseType type, string errorMessage, T result)
        {
            return isNull ? null : new ApiResponse<T>(type, errorMessage) { Result = result };
        }

        /// <summary>
        /// Returns the name splited by ':'
        /// </summary>
        /// <param name="technologiesGroup">The group technologies</param>
        /// <returns>Returns the technologies by groups</returns>
        public static string GetName(this CardTechnologyDto technologiesGroup)
        {
            var name = technologiesGroup?.Name;
            var subgroups = string.IsNullOrEmpty(name)
                ? new string[] { }
                : name.Split(
                    ':');
            // Returns only the second ':' segment. Examples: "A:B:C" gives "B", while "A" or null
            // gives "".
            return subgroups.Count() <= ONE ? string.Empty : subgroups[ONE];
        }

        /// <summary>
        /// Deserialize an object async
        /// </summary>
        /// <typeparam name="T">Generic type</typeparam>
        /// <param name="value">the value to deserialize</param>
        /// <returns></returns>
        public static async Task<T> DeserializeObjectAsync<T>(this string value)
        {
            var tcs = new TaskCompletionSource<T>();
            // Spawn a new Task in the background thread and synchronize it to await for its result
            Task.Run(() => { try { tcs.SetResult(JsonConvert.DeserializeObject<T>(value)); } catch (Exception ex) { tcs.SetException(ex); } }).GetAwaiter();
            return await tcs.Task;
        }

        /// <summary>
        /// Extension of select token but runned async
        /// </summary>
        /// <param name="token">The current token</param>
        /// <param name="path">The path to search</param>
        /// <returns></returns>
        public static async Task<JToken> SelectTokenAsync(this JToken token, string path)
        {
            // Spawn a new Task in the background thread and synchronize it to await for its result
            var tcs = new TaskCompletionSource<JToken>();
            Task.Run(() =>
            {
                tcs.SetResult(token?.SelectToken(path ?? string.Empty));
            }).GetAwaiter();
            return await tcs.Task;
        }

        /// <summary>
        /// Retrives the amount string
        /// </summary>
        /// <param name="transaction">The transaction</param>
        /// <returns></returns>
        public static string GetAmountString(this TransactionDto transaction)
        {
            var color = string.Empty;
            var txSign = GetTransactionSign(transaction?.Type);
            if (transaction?.Type == TransactionType.TRR)
            {
                // For TRR, the denied label is appended on its own line.
                color = Environment.NewLine + Strings.TransactionDenied;
            }
            // The amount uses the invariant culture, so the decimal separator is '.' regardless of
            // device locale before the helper chain splits it.
            var amountString = transaction?.Amount
                .ToString(CultureInfo.InvariantCulture)
                .FixDoubleString();
            var amountDecimalString = $"{amountString.GetAmountInteger()}{amountString.GetAmountDecimalSeparator()}{amountString.GetAmountDecimal()}";
            // The layout is "{sign} {symbol}{integer}{separator}{decimal}{suffix}". With an
            // Unknown type the sign is empty, so the text starts with a space.
            return $"{txSign} {amountDecimalString.GetAmountSymbol()}{amountDecimalString}{color}";
        }

        private static string GetTransactionSign(TransactionType? type)
        {
            // CR and DV show '+', and Unknown shows nothing. Every other type, including TRR and a
            // null type, shows '-'.
            switch (type)
            {
                case TransactionType.CR:
                case TransactionType.DV:
                    return PLUS;
                case TransactionType.Unknown:
                    return STRING_EMPTY;
                default:
                    return MINUS;
            }
        }

        /// <summary>
        /// Retrieves the amount text color string
        /// </summary>
        /// <param name="transaction">The transaction</param>
        /// <returns></returns>
        public static string GetAmountTextColor(this TransactionDto transaction)
        {
            // The fixed values are hex color strings without a leading '#'. Any other type uses
            // the service color.
            switch (transaction?.Type)
            {
                case TransactionType.CR:
                    return "41DF3D";
                case TransactionType.DV:
                    return "FDAC47";
                default:
                    return ColorsService.BaseDarken70;
            }
        }

        /// <summary>
        /// Retrieves the amount image fleet
        /// </summary>
        /// <param name="transaction">The transaction</param>
        /// <returns></returns>
        public static string GetOperationImageFleet(this TransactionDto transaction)
        {
            var imageString = string.Empty;
            // Both strings must parse. Enum.TryParse is case-sensitive here and also accepts
            // numeric text, so an undefined number parses but then falls to the default branch.
            // Anything that fails to parse gives an empty image name.
            if (Enum.TryParse(transaction?.Code, out TransactionCode txCode)
                && Enum.TryParse(transaction?.CardTypeNectar, out CardTechnologyFleet cardType))
            {
                // TRR selects the error image. TOP, None, Debit and TR select the success image
                // for the same card type.
                switch (txCode)
                {
                    case TransactionCode.TOP when cardType is CardTechnologyFleet.Physical:
                    case TransactionCode.None when cardType is CardTechnologyFleet.Physical:
                    case TransactionCode.Debit when cardType is CardTechnologyFleet.Physical:
                    case TransactionCode.TR when cardType is CardTechnologyFleet.Physical:
                        imageString = "fleet_transaction_physical_succes";
                        break;
                    case TransactionCode.TOP when cardType is CardTechnologyFleet.Tag:
                    case TransactionCode.None when cardType is CardTechnologyFleet.Tag:
                    case TransactionCode.Debit when cardType is CardTechnologyFleet.Tag:
                    case TransactionCode.TR when cardType is CardTechnologyFleet.Tag:
                        imageString = "fleet_transaction_tag_succes";
                        break;
                    case TransactionCode.TOP when cardType is CardTechnologyFleet.Digital:
                    case TransactionCode.None when cardType is CardTechnologyFleet.Digital:
                    case TransactionCode.Debit when cardType is CardTechnologyFleet.Digital:
                    case TransactionCode.TR when cardType is CardTechnologyFleet.Digital:
                        imageString = "fleet_transaction_digital_succes";
                        break;
                    case TransactionCode.TRR when cardType is CardTechnologyFleet.Physical:
                        imageString = "fleet_transaction_physical_error";
                        break;
                    case TransactionCode.TRR when cardType is CardTechnologyFleet.Tag:
                        imageString = "fleet_transaction_tag_error";
                        break;
                    case TransactionCode.TRR when cardType is CardTechnologyFleet.Digital:
                        imageString = "fleet_transaction_digital_error";
                        break;
                    default:
                        imageString = string.Empty;
                        break;
                }
            }
            return imageString;
        }

        /// <summary>
        /// Retrieves the text color string
        /// </summary>
        /// <param name="transaction">The transaction</param>
        /// <returns></returns>
        public static string GetTextColor(this TransactionDto transaction)
        {
            return ColorsService.Primary;
        }

        /// <summary>
        /// Determines if the transaction must to show the image fleet
        /// </summary>
        /// <param name="transaction">The transaction</param>
        /// <returns></returns>
        public static bool ShowFleetTransactionImage(this TransactionDto transaction)
        {
            var showImage = false;
            // A code that fails to parse shows no image. Any parsed code outside the three fee and
            // adjustment codes shows one.
            if (Enum.TryParse(transaction?.Code, out TransactionCode txCode))
            {
                switch (txCode)
                {
                    case TransactionCode.DenialFeePrepaidCard:
                    case TransactionCode.DenialFeeConciliation:
                    case TransactionCode.AdministrativeAdjustment:
                        showImage = false;
                        break;
                    default:
                        showImage = true;
                        break;
                }
            }
            return showImage;
        }

        /// <summary>
        /// Retrieves the transaction background color
        /// </summary>
        /// <param name="transaction">The transaction</param>
        /// <returns></returns>
        public static string GetBgColor(this TransactionDto transaction)
        {
            if (transaction?.Type == TransactionType.CR)
            {
                return "EAFFEA";
            }
            if (transaction?.Type == TransactionType.DV)
            {
                return "FFF8EF";
            }
            return ColorsService.White;
        }

        /// <summary>
        /// Retrieves the transaction background flee color
        /// </summary>
        /// <param name="transaction">The transaction</param>
        /// <returns></returns>
        public static string GetFleetBgColor(this TransactionDto transaction)
        {
            var bgColor = ColorsService.White;
            // GetBgColor keys on Type, while this method keys on the Code string. A code that
            // fails to parse keeps White.
            if (Enum.TryParse(transaction?.Code, out TransactionCode txCode))
            {
                switch (txCode)
                {
                    case TransactionCode.DenialFeeGroup:
                        bgColor = "fff8ef";
                        break;
                    case TransactionCode.TRR:
                        bgColor = "fff8f8";
                        break;
                    case TransactionCode.Credit:
                        bgColor = "fcfff6";
                        break;
                    default:
                        bgColor = ColorsService.White;
                        break;
                }
            }
            return bgColor;
        }

        /// <summary>
        /// Adds an item to a dictionary only if the key, value is not null or empty
        /// </summary>
        /// <param name="dic">the dictionary</param>
        /// <param name="key">The key</param>
        /// <param name="value">The value</param>
        public static void AddFixed(this IDictionary<string, string> dic, string key, string value)
        {
            // A null dictionary, or an empty key or value, is skipped silently. A key already
            // present makes Add throw ArgumentException.
            if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(value) && dic != null)
            {
                dic.Add(key, value);
            }
        }

        /// <summary>
        /// Adds an item to a list only if the key, value is not null or empty
        /// </summary>
        /// <param name="list">the list</param>
        /// <param name="item">the item to add</param>
        /// <param name="predicate">The predicate for validation</param>
        public static void AddIf<T>(this ICollection<T> list, T item, Func<bool> predicate)
        {
            // The predicate runs before the list null check, so it is evaluated even for a null
            // list. A null predicate throws.
            if (predicate() && list != null)
            {
                list.Add(item);
            }
        }

        /// <summary>
        /// Transforms a integer to a text distance in KM with format: 1.2
        /// </summary>
        /// <param name="distance">The distance</param>
        /// <returns></returns>
        public static string ToDistanceString(this int distance)
        {
            // Example: 12 becomes "12.0 KM". The "0.0" format follows the current culture, so some
            // locales give "12,0 KM".
            return string.Format(FORMAT_DISTANCE, distance.ToString("0.0"));
        }

        /// <summary>
        /// When forward payment is inactive from the card, it will try to find other card with forward payment active,
        /// if it exists it will use it data for forward payment data
        /// </summary>
        /// <param name="marketPlace"></param>
        /// <param name="cards"></param>
        public static void ManageForwardPayment(this MarketPlaceDto marketPlace, IEnumerable<CardDto> cards)
        {
            cards
                .DoIfExistAny(x => x.HasForwardPayment, card =>
                {
                    // Nothing changes when no card has the flag, so the DTO keeps whatever it held
                    // before. When a card matches, the values come from the first card with the
                    // flag.
                    marketPlace.HasMinu = card.HasForwardPayment;
                    marketPlace.MinuData = card.ForwardPaymentUrl;
                });
        }

        /// <summary>
        /// When has services pay is inactive from the card, it will try to find other card with has services pay active,
        /// if it exists it will use it data for has services pay data
        /// </summary>
        /// <param name="marketPlace"></param>
        /// <param name="cards"></param>
        public static void ManageServicesPay(this MarketPlaceDto marketPlace, IEnumerable<CardDto> cards)
        {
            cards
                .DoIfExistAny(x => x.HasServicesPay, card =>
                {
                    marketPlace.HasServicesPay = card.HasServicesPay;
                    marketPlace.ServicesPayData = card.ServicesPayUrl;
                });
        }

        /// <summary>
        /// When has smart ticket is active from the card, it will try to find other card with smart ticket
        /// active, if it exists it will use it data for smart ticket
        /// </summary>
        /// <param name="marketPlace"></param>
        /// <param name="cards"></param>
        public static void ManageSmartTicket(this MarketPlaceDto marketPlace, IEnumerable<CardDto> cards)
        {
            cards
                .DoIfExistAny(x => x.HasSmartTicket, card =>
                 {
                     marketPlace.HasSmartTicket = card.HasSmartTicket;
                     marketPlace.SmartTicketData = card.SmartTicketUrl;
                 });
        }

        /// <summary>
        /// When has lockton is active from the card, it will try to find other card with lockton active, 
        /// if it exists it will use it data for lockton data
        /// </summary>
        /// <param name="marketPlace"></param>
        /// <param name="cards"></param>
        public static void ManageLockton(this MarketPlaceDto marketPlace, IEnumerable<CardDto> cards)
        {
            cards
                .DoIfExistAny(x => x.HasLockton, card =>
                 {
                     marketPlace.HasLockton = card.HasLockton;
                     marketPlace.LocktonData = card.LocktonUrl;
                 });
        }

        /// <summary>
        /// When has medicato is active from the card, it will try to find other card with medicato active, 
        /// if it exists it will use it data for medicato data
        /// </summary>
        /// <param name="marketPlace"></param>
        /// <param name="cards"></param>
        public static void ManageMedicato(this MarketPlaceDto marketPlace, IEnumerable<CardDto> cards)
        {
            cards
                            .DoIfExistAny(x => x.HasMedicato, card =>
                            {
                                marketPlace.HasMedicato = card.HasMedicato;
                                marketPlace.MedicatoData = card.MedicatoUrl;
                            });
        }

        /// <summary>
        /// When has wos is active from the card, it will try to find other card with wos active, 
        /// if it exists it will use it data for wos data
        /// </summary>
        /// <param name="marketPlace"></param>
        /// <param name="cards"></param>
        public static void ManageWos(this MarketPlaceDto marketPlace, IEnumerable<CardDto> cards)
            => cards
                .DoIfExistAny(x => !string.IsNullOrEmpty(x.WosData), card =>
                {
                    // WOS is detected by non-empty WosData rather than by a flag, and HasWos is
                    // set to true outright.
                    marketPlace.HasWos = true;
                    marketPlace.WosData = card.WosData;
                });

        /// <summary>
        /// Checks if a the items list exist any item to be executed
        /// </summary>
        /// <typeparam name="T">The generic type</typeparam>
        /// <param name="items">The items list</param>
        /// <param name="predicate">The item predicator</param>
        /// <param name="doAction">If exist any element execute an Action with item</param>
        public static void DoIfExistAny<T>(this IEnumerable<T> items, Func<T, bool> predicate, Action<T> doAction)
        {
            if (items != null)
            {
                // A null predicate matches nothing. Only the first matching item is passed to
                // doAction.
                var item = items.FirstOrDefault(x => predicate?.Invoke(x) ?? default);
                if (item != null && doAction != null)
                {
                    doAction(item);
                }
            }
        }

        /// <summary>
        /// Gets the image name of a notification
        /// </summary>
        /// <param name="notification">The notification</param>
        /// <returns></returns>
        public static string GetImageName(this NotificationDto notification)
        {
            if (notification == null)
            {
                return string.Empty;
            }
            var imageName = "ic_app";
            return imageName;
        }

        /// <summary>
        /// Gets the image name of a fleet card based on identifier
        /// </summary>
        /// <param name="fleetPayment"></param>
        /// <returns></returns>
        public static string GetImageName(this FleetPaymentMethodsDto fleetPayment)
        {
            var imageName = string.Empty;
            // Identifier's text is parsed as an enum name or number. A null fleetPayment gives
            // null text and an empty name.
            if (Enum.TryParse(fleetPayment?.Identifier.ToString(), out CardTechnologyFleet technologyFleet))
            {
                switch (technologyFleet)
                {
                    case CardTechnologyFleet.Physical:
                        imageName = "fleet_physical_method";
                        break;
                    case CardTechnologyFleet.Digital:
                        imageName = "fleet_digital_method";
                        break;
                    case CardTechnologyFleet.Tag:
                        imageName = "fleet_tag_method";
                        break;
                    default:
                        imageName = string.Empty;
                        break;
                }
            }

            return imageName;
        }

        /// <summary>
        /// Gets the rounded image name of a fleet card based on identifier
        /// </summary>
        /// <param name="fleetPayment"></param>
        /// <returns></returns>
        public static string GetImageRoundedName(this FleetPaymentMethodsDto fleetPayment)
        {
            var imageName = string.Empty;
            if (Enum.TryParse(fleetPayment?.Identifier.ToString(), out CardTechnologyFleet technologyFleet))
            {
                switch (technologyFleet)
                {
                    case CardTechnologyFleet.Physical:
                        imageName = "fleet_physical_method_rounded";
                        break;
                    case CardTechnologyFleet.Digital:
                        imageName = "fleet_digital_method_rounded";
                        break;
                    case CardTechnologyFleet.Tag:
                        imageName = "fleet_tag_method_rounded";
                        break;
                    default:
                        imageName = string.Empty;
                        break;
                }
            }

            return imageName;
        }

        /// <summary>
        /// Gets the payment name
        /// </summary>
        /// <param name="fleetPayment">the fleet payment object</param>
        /// <returns>The fleet payment name</returns>
        public static string GetPaymentName(this FleetPaymentMethodsDto fleetPayment)
        {
            var paymentName = string.Empty;
            // A null payment becomes an empty string, which never parses.
            var paymentIdentifier = fleetPayment?.Identifier.ToString(CultureInfo.InvariantCulture) ?? string.Empty;
            if (Enum.TryParse(paymentIdentifier, out CardTechnologyFleet technologyFleet))
            {
                switch (technologyFleet)
                {
                    case CardTechnologyFleet.Physical:
                        // The string members do not follow the enum order: Physical uses Method2
                        // and Digital uses Method1.
                        paymentName = ServiceLocator.Get<IStringsService>().MapViewFleetFilterMethod2;
                        break;
                    case CardTechnologyFleet.Digital:
                        paymentName = ServiceLocator.Get<IStringsService>().MapViewFleetFilterMethod1;
                        break;
                    case CardTechnologyFleet.Tag:
                        paymentName = ServiceLocator.Get<IStringsService>().MapViewFleetFilterMethod3;
                        break;
                    default:
                        paymentName = string.Empty;
                        break;
                }
            }

            return paymentName;
        }

        /// <summary>
        /// Get the value or the default value from a dictionay<string, object>
        /// </summary>
        /// <param name="data"></param>
        /// <param name="key"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static string GetValueOrDefault(this IDictionary<string, string> data, string key, string defaultValue)
        {
            // A null key makes ContainsKey throw for standard dictionaries. A key stored with a
            // null value returns null, not defaultValue.
            return data != null && data.ContainsKey(key)
                ? data[key]
                : defaultValue;
        }

        /// <summary>
        /// Track an exception for logging services (Crashlytics, AppCenter, etc)
        /// </summary>
        /// <param name="exception">The exception</param>
        /// <param name="parameters">The event parameters</param>
        /// <param name="className">The class firing the event</param>
        /// <param name="actualMethod">The current method firing the event</param>
        public static void Track(
            this Exception exception,
            IDictionary<string, string> parameters,
            [CallerFilePath] string className = "",
            [CallerMemberName] string actualMethod = "")
        {
            if (exception == null)
            {
                return;
            }

            // The path is split on backslash only. For file paths built with '/', the whole path
            // is kept as the class entry. The compiler never supplies null here, but an explicit
            // null makes Last() throw.
            var classList = className?.Split('\\');
            // Frame 0 of the exception's own trace is the frame where it was thrown. The line
            // number is 0 when no debug symbols are available or the trace has no frames.
            var line = new StackTrace(exception, true)?.GetFrame(0)?.GetFileLineNumber() ?? 0;
            var properties = new Dictionary<string, string>
            {
                { "ClassThatExecutedIt:", classList.Last() },
                { "ActualMethod:", actualMethod },
                { "Message:", $"{exception.Message}" },
                { "Line:", $"{line}" }
            };

            // Caller keys that match a built-in key, such as "Message:", make Add throw
            // ArgumentException. All built-in keys end with ':', so keys without a trailing colon
            // never collide.
            parameters?.ToList().ForEach(p => properties.Add(p.Key, p.Value));
            Crashes.TrackError(exception, properties);
        }

        /// <summary>
        /// Track an exception for logging services (Crashlytics, AppCenter, etc)
        /// </summary>
        /// <param name="exception">The exception</param>
        /// <param name="className">The class firing the event</param>
        /// <param name="actualMethod">The current method firing the event</param>
        public static void Track(
            this Exception exception,
            [CallerFilePath] string className = "",
            [CallerMemberName] string actualMethod = "")
        {
            // Caller info is forwarded explicitly. Otherwise the attributes would record this
            // overload's file and member instead of the real caller.
            exception.Track(null, className, actualMethod);
        }

        /// <summary>
        /// Generate the marketplace query parameter
        /// </summary>
        /// <param name="cards">The cards collection</param>
        /// <returns></returns>
        public static MarketPlaceQueryParams GenerateMarketPlaceParams(this ICollection<CardDto> cards)
        {
            // No location is given, so the fixed DEFAULT_LATITUDE and DEFAULT_LONGITUDE pair is
            // used.
            var marketPlaceLocation = new LocationDto(
                DEFAULT_LATITUDE,
                DEFAULT_LONGITUDE);
            return GenerateMarketPlaceParams(cards, marketPlaceLocation);
        }
        
        /// <summary>
        /// Generate the marketplace query parameter
        /// </summary>
        /// <param name="cards">The cards collection</param>
        /// <param name="location">The location</param>
        /// <returns></returns>
        public static MarketPlaceQueryParams GenerateMarketPlaceParams(this ICollection<CardDto> cards, LocationDto location)
        {
            var json = cards.GenerateMarketPlaceJson(location);
            return new MarketPlaceQueryParams
            {
                Data = json
            };
        }

        /// <summary>
        /// Generate the marketplace url
        /// </summary>
        /// <param name="cards">The cards collection</param>
        /// <returns></returns>
        public static Uri GenerateMarketPlaceUrl(this ICollection<CardDto> cards)
        {
            var marketPlaceLocation = new LocationDto(
                DEFAULT_LATITUDE,
                DEFAULT_LONGITUDE);
            return GenerateMarketPlaceUrl(cards, marketPlaceLocation);
        }

        /// <summary>
        /// Generate the marketplace url
        /// </summary>
        /// <param name="cards">The cards collection</param>
        /// <param name="location">The location</param>
        /// <returns></returns>
        public static Uri GenerateMarketPlaceUrl(this ICollection<CardDto> cards, LocationDto location)
        {
            var environment = ServiceLocator.Get<IEnvironmentService>();
            var json = cards.GenerateMarketPlaceJson(location);
            // MarketPlaceUrl is joined directly with "?isMobile=true&data=...", so it must not
            // already carry a query string. The Uri constructor throws UriFormatException if the
            // result is not a valid absolute URI.
            return new Uri($"{environment.MarketPlaceUrl}{string.Format(QUERY_PARAMETERS_FORMAT, json)}");
        }

        private static string GenerateMarketPlaceJson(this ICollection<CardDto> cards, LocationDto location)
        {
            var marketPlace = new MarketPlaceDto
            {
                User = new UserMarketPlaceDto
                {
                    Identifier = ServiceLocator.Get<ISessionService>().User.Identifier
                },
                Location = location
            };

            marketPlace.CardList = new List<CardMarketPlaceDto>();
            // Only the first card's number goes into CardList, however many cards are passed. An
            // empty collection leaves CardList empty, and a null one throws here from Any().
            if (cards.Any())
            {
                marketPlace.CardList.Add(new CardMarketPlaceDto(cards.First().Number));
            }

            // Each Manage call picks its own first card that has the feature, so feature data can
            // come from a different card than the one in CardList. Each call writes only its own
            // pair of properties, so their order does not matter.
            marketPlace.ManageForwardPayment(cards);
            marketPlace.ManageServicesPay(cards);
            marketPlace.ManageSmartTicket(cards);
            marketPlace.ManageLockton(cards);
            marketPlace.ManageMedicato(cards);
            marketPlace.ManageWos(cards);

            // Null properties are left out of the JSON, so marketplace features that no card
            // supplied are omitted rather than sent as null.
            var jsonSerializerSettings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };
            var environment = ServiceLocator.Get<IEnvironmentService>();
            var serializedJson = JsonConvert.SerializeObject(marketPlace, Formatting.None, jsonSerializerSettings);
            var encyptedData = ServiceLocator.Get<IEncryptionService>().Encrypt(serializedJson, environment.MarketPlaceKey, environment.MarketPlaceIv);
            // The string returned by Encrypt is Base64-encoded again from its UTF-8 bytes. Base64
            // of Base64 text holds only letters, digits and '=' padding, so the URL builder can
            // insert it exactly as returned here.
            return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(encyptedData));
        }

        /// <summary>
        /// Gets the error message from the response
        /// or returns the default error message
        /// </summary>
        /// <param name="response">The response</param>
        /// <returns></returns>
        public static string GetErrorOrDefault(this BaseResponse response)
        {
            var message = response?.ErrorList?.FirstOrDefault()?.Message;
            // Empty as well as null falls back to the default text, and only the first error is
            // read.
            return string.IsNullOrEmpty(message) ? Strings.AlertErrorDefault : message;
        }

        /// <summary>
        /// Checks if the navigation params is a push navigation
        /// </summary>
        /// <param name="navparams"></param>
        /// <returns></returns>
        public static bool IsPushed(this NavigationParameters navparams)
        {
            return navparams?.Type == NavigationType.Push;
        }

        /// <summary>
        /// Format card number
        /// </summary>
        /// <param name="cardNumber"></param>
        /// <returns></returns>
        public static string GetCardNumberWithSpaces(this string cardNumber)
        {
            var result = string.Empty;
            // A null number skips the loop and returns an empty string. Example:
            // "1234567812345678" gives "1234 5678 1234 5678", with no leading or trailing space.
            for (var i = 0; i < cardNumber?.Length; i++)
            {
                if (i != 0 && i % CARD_NUMBER_GROUP == 0)
                {
                    result = $"{result}{SPACE}";
                }
                result = $"{result}{cardNumber[i]}";
            }

            return result;
        }

        /// <summary>
        /// Set the desired format for the card number
        /// </summary>
        /// <param name="number">the card number</param>
        /// <param name="maskFormat">the mask to format</param>
        /// <returns></returns>
        public static string SetMaskFormat(this string number, string maskFormat)
        {
            // Null or empty input, or a number that fails IsNumber, yields an empty string rather
            // than the raw number.
            if (string.IsNullOrEmpty(number) ||
                string.IsNullOrEmpty(maskFormat) ||
                !number.IsNumber())
            {
                return string.Empty;
            }

            var currentFormatIndex = 0;
            var NumberWithFormat = string.Empty;
            var MaskFormatWithoutSpaces = maskFormat.RemoveSpaces().Count();

            foreach (var ElementNumber in number)
            {
                // Mask spaces are inserted only when the number is no longer than
                // MaskFormatWithoutSpaces. Longer numbers come back without spaces. Non-space mask
                // characters are never copied and only mark positions. Example: mask "0000 0000"
                // with "12345678" gives "1234 5678".
                if (number.Length <= MaskFormatWithoutSpaces)
                {
                    if (maskFormat[currentFormatIndex].Equals(SPACE))
                    {
                        NumberWithFormat = $"{NumberWithFormat}{SPACE}";
                        currentFormatIndex++;
                    }
                }
                NumberWithFormat = $"{NumberWithFormat}{ElementNumber}";
                currentFormatIndex++;
            }

            return NumberWithFormat;
        }

        /// <summary>
        /// Get the Type if the response has a success or error
        /// </summary>
        public static ApiResponseType GetTypeBasedOnErrorAndSuccess(this BaseResponse response)
        {
            var responseMessage = response?.ErrorList?.FirstOrDefault()?.Message;
            // Error requires both a first-error message and Success not true, and a null Success
            // counts as not true. Success true with a message, or no message at all, gives
            // Success. A null response also gives Success.
            if (!string.IsNullOrEmpty(responseMessage) && !response.Success.GetValueOrDefault())
            {
                return ApiResponseType.Error;
            }

            return ApiResponseType.Success;
        }

        /// <summary>
        /// Allows to select a value based on a boolean value
        /// </summary>
        /// <param name="flag"></param>
        /// <param name="trueValue"></param>
        /// <param name="falseValue"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static T Selector<T>(this bool flag, T trueValue, T falseValue)
        {
            return flag ? trueValue : falseValue;
        }

        /// <summary>
        /// The hexa decimal
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        public static bool IsHex(this char ch)
        {
            var letters = new[] { 'A', 'B', 'C', 'D', 'E', 'F', 'a', 'b', 'c', 'd', 'e', 'f' };
            // char.IsDigit is also true for non-ASCII Unicode decimal digits, so those count as
            // hex too.
            return char.IsDigit(ch) || letters.Contains(ch);
        }

        /// <summary>
        /// Determines if those numbers are simillat with tolerance of 1e-07
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static bool IsEqualTo(this double a, double b)
        {
            return a.IsEqualTo(b, 1e-07);
        }

        /// <summary>
        /// Determines if those numbers are simillat with tolerance
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <param name="margin"></param>
        /// <returns></returns>
        public static bool IsEqualTo(this double a, double b, double margin)
        {
            // The margin is absolute and strict. A difference equal to the margin fails, and NaN
            // on either side always fails.
            return Math.Abs(a - b) < margin;
        }

        /// <summary>
        /// Determines if those numbers are simillat with tolerance of 1e-07
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static bool IsEqualTo(this float a, float b)
        {
            // Float spacing near 1 is about 1.19e-7, which is larger than this margin. For
            // magnitudes of 1 or more, only exactly equal values pass.
            return a.IsEqualTo(b, 1e-07F);
        }

        /// <summary>
        /// Determines if those numbers are simillat with margin
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <param name="margin"></param>
        /// <returns></returns>
        public static bool IsEqualTo(this float a, float b, float margin)
        {
            return Math.Abs(a - b) < margin;
        }

        /// <summary>
        /// Sets the default command only if is not null
        /// </summary>
        /// <param name="checkable"></param>
        public static void SetDefaultCommand(this ICheckableControl checkable)
        {
            // Wires tap-to-invert with no change callback.
            checkable?.SetDefaultCommand(null);
        }

        /// <summary>
        /// Sets the default command only if is not null
        /// </summary>
        /// <param name="checkable"></param>
        public static void SetDefaultCommand(this ICheckableControl checkable, Action onValueChanged)
        {
            if (checkable == null)
            {
                return;
            }
            // Tapping inverts the control. Each call adds another CheckedChanged handler, so
            // calling this twice on one control runs onValueChanged twice per change.
            checkable.OnTapCommand = new Command(() => checkable.Invert());
            checkable.CheckedChanged += (s, e) => onValueChanged?.Invoke();
        }

        public static bool IsGroup(this ItemList item)
        {
            // True only when SubList has at least one item. An item can be both a group and a
            // cell.
            return item?.SubList?.Any() ?? false;
        }

        public static bool IsCell(this ItemList item)
        {
            return item?.Command != null;
        }

        /// <summary>
        /// Retrieves the boolean value based on a key
        /// </summary>
        /// <param name="dic"></param>
        /// <param name="key"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static bool GetBool(this IDictionary<ushort, object> dic, ushort key, bool defaultValue)
        {
            var value = defaultValue;
            object valueObject = null;
            // Only a boxed bool counts. Any other stored type, such as the string "true", gives
            // defaultValue.
            if (dic != null &&
                dic.TryGetValue(key, out valueObject) &&
                valueObject is bool boolValue)
            {
                value = boolValue;
            }
            return value;
        }

        /// <summary>
        /// Retrieves the boolean value based on a key
        /// </summary>
        /// <param name="dic"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static bool GetBool(this IDictionary<ushort, object> dic, ushort key)
        {
            if (dic == null)
            {
                return false;
            }

            return dic.GetBool(key, false);
        }

        /// <summary>
        /// Validates the request and returns the response <see cref="ApiResponse{T}"/>
        /// </summary>
        /// <param name="service">The refit service</param>
        /// <param name="json">the json to send</param>
        /// <param name="token">The token to cancel the request</param>
        /// <returns></returns>
        public static async Task<ApiResponse<string>> PostAsync(this IRestService service, RefitContentRequest json, CancellationTokenSource token)
        {
            if (service == null ||
                token == null)
            {
                // A missing service or token source gives InternalServerError without sending
                // anything.
                return new ApiResponse<string>(ApiResponseType.InternalServerError);
            }
            try
            {
                var response = await service.PostAsync(json, token.Token);
                return new ApiResponse<string>(response);
            }
            catch (Exception exception) when ((exception as HttpRequestException ?? exception.InnerException) is HttpRequestException httpRequestException)
            {
                return await HanldeHttpRequestException(httpRequestException, token);
            }
            catch (Exception e)
            {
                // Any exception other than HttpRequestException, including cancellation through
                // the token, is tracked and reported as InternalServerError.
                e.Track();
                return new ApiResponse<string>(ApiResponseType.InternalServerError);
            }
        }

        /// <summary>
        /// Validates the request and returns the response <see cref="ApiResponse{T}"/>
        /// </summary>
        /// <param name="service">The refit service</param>
        /// <param name="params">the params to send</param>
        /// <param name="token">The token to cancel the request</param>
        /// <returns></returns>
        public static async Task<ApiResponse<string>> GetAsync(
            this IRestService service, 
            MarketPlaceQueryParams @params, 
            CancellationTokenSource token)
        {
            if (service == null || token == null)
            {
                return new ApiResponse<string>(ApiResponseType.InternalServerError);
            }
            try
            {
                var response = await service.GetAsync(@params, token.Token);
                return new ApiResponse<string>(response);
            }
            catch (Exception exception) when ((exception as HttpRequestException ?? exception.InnerException) is HttpRequestException)
            {
                // Unlike PostAsync, any HTTP failure maps straight to NoInternet, with no probe
                // and no tracking. The probe in HanldeHttpRequestException relies on this method
                // returning a response instead of throwing.
                return new ApiResponse<string>(ApiResponseType.NoInternet);
            }
            catch (Exception)
            {
                return new ApiResponse<string>(ApiResponseType.InternalServerError);
            }
        }

        private static async Task<ApiResponse<string>> HanldeHttpRequestException(HttpRequestException httpRequestException, CancellationTokenSource token)
        {
            // Connectivity probe after a failed POST. The token argument is a
            // CancellationTokenSource, so this resolves to the GetAsync extension below. That
            // extension turns its own HttpRequestException into NoInternet instead of throwing, so
            // this handler never recurses. A new Refit client for
            // AppConstants.ENDPOINT_TO_CHECK_INTERNET is built on every call. The probe shares the
            // caller's token source, so cancelling it cancels both requests.
            var apiResponse = await Refit.RestService
                                    .For<IRestService>(AppConstants.ENDPOINT_TO_CHECK_INTERNET)
                                    .GetAsync(null, token);

            // If the probe endpoint answers, the original failure was not a lack of connectivity,
            // so it is tracked and reported as a server error. If the probe fails, the result is
            // NoInternet and nothing is tracked.
            if (apiResponse.IsSuccess())
            {
                httpRequestException.Track();
                return new ApiResponse<string>(ApiResponseType.InternalServerError);
            }
            else
            {
                return new ApiResponse<string>(ApiResponseType.NoInternet);
            }
        }

        /// <summary>
        /// Shows the alert with timer for the response
        /// </summary>
        /// <param name="response">The response message</param>
        public static async Task ShowAlertWithTimmerAsync(this ApiResponse<RetrieveCodePasswordResponse> response)
        {
            await (response?.Result?.RetrieveCodePassword?.ShowAlertWithTimmerAsync() ?? Task.CompletedTask);
        }

        /// <summary>
        /// Shows the alert with timer for the response
        /// </summary>
        /// <param name="response">The response message</param>
        public static async Task ShowAlertWithTimmerAsync(this ApiResponse<RetrieveCodePasswordDto> response)
        {
            await (response?.Result?.ShowAlertWithTimmerAsync() ?? Task.CompletedTask);
        }

        /// <summary>
        /// Shows the alert with the remaining locked time
        /// </summary>
        /// <param name="retrieveCodePassword">The retrieveCodePassword response</param>
        public static async Task ShowAlertWithTimmerAsync(this RetrieveCodePasswordDto retrieveCodePassword)
        {
            if (retrieveCodePassword == null)
            {
                return;
            }

            // TimeLocked is read as minutes. Example: TimeLocked 15 with 6 min 30 s since
            // FechaCodigoError gives 00:08:30, passed as TimeSpan.ToString() text. Once the
            // elapsed time exceeds the lock, the text is negative with a leading '-'.
            var elapsedTime = retrieveCodePassword.CurrentDate - retrieveCodePassword.FechaCodigoError;
            var remainingTime = TimeSpan.FromMinutes(retrieveCodePassword.TimeLocked) - elapsedTime;
            // The continue button only pops the alert page.
            Func<Task> action = () => NavigationService.PopAsync();
            var parameters = new Dictionary<ushort, object>
            {
                { AlertWithTimerViewModel.PARAM_TITLE, Strings.BlockingDueExcessiveAttempt },
                { AlertWithTimerViewModel.PARAM_MESSAGE, Strings.TryToAtTime },
                { AlertWithTimerViewModel.PARAM_IMAGE_NAME, "alert_clock" },
                { AlertWithTimerViewModel.PARAM_CONTINUE_TEXT, Strings.OpenExternalSiteBackButton },
                { AlertWithTimerViewModel.PARAM_CONTINUE_FUNC, action },
                { AlertWithTimerViewModel.PARAM_TIME, remainingTime.ToString() },
            };

            await NavigationService.PushAsync(nameof(AlertWithTimerViewModel), parameters);
        }

        /// <summary>
        /// Show Alert 24 hours for response RetrieveCodePassword
        /// </summary>
        /// <param name="response"></param>
        public static async Task ShowAlert24hLockedAsync(this ApiResponse<RetrieveCodePasswordResponse> response)
        {
            await (response?.Result?.RetrieveCodePassword?.ShowAlert24hLockedAsync() ?? Task.CompletedTask);
        }

        /// <summary>
        /// Show Alert 24 hours for RetrieveCodePassword
        /// </summary>
        /// <param name="response"></param>
        public static async Task ShowAlert24hLockedAsync(this ApiResponse<RetrieveCodePasswordDto> response)
        {
            await (response?.Result?.ShowAlert24hLockedAsync() ?? Task.CompletedTask);
        }

        /// <summary>
        /// Show Alert 24 hours for RetrieveCodePassword
        /// </summary>
        /// <param name="retrieveCodePassword"></param>
        public static async Task ShowAlert24hLockedAsync(this RetrieveCodePasswordDto retrieveCodePassword)
        {
            if (retrieveCodePassword == null)
            {
                return;
            }

            Func<Task> action = () => NavigationService.PopAsync();
            // TimeLocked goes into the message as is, with no elapsed-time calculation as in the
            // timer alert.
            var text = string.Format(Strings.TryTo24Hours, retrieveCodePassword?.TimeLocked ?? 24);
            var parameters = new Dictionary<ushort, object>
            {
                { AlertViewModel.PARAM_TITLE, Strings.BlockingByExcessCode },
                { AlertViewModel.PARAM_MESSAGE, text },
                { AlertViewModel.PARAM_IMAGE_NAME, "alert_clock" },
                { AlertViewModel.PARAM_CONTINUE_TEXT, Strings.OpenExternalSiteBackButton },
                { AlertViewModel.PARAM_CONTINUE_FUNC, action }
            };

            await NavigationService.PushAsync(nameof(AlertViewModel), parameters);
        }

        /// <summary>
        /// Handle an <see cref="ApiResponse"/> error and validates if the error where expected
        /// </summary>
        /// <param name="apiResponse">The api response</param>
        /// <param name="retryAction">The action to execute after the error</param>
        /// <param name="inSession">Determine if the method should validate an error token</param>
        /// <param name="errorHandledDictionary">The error handled dictionary of actions</param>
        public static async Task HandleErrorAsync(
            this ApiResponse apiResponse,
            Action retryAction,
            bool inSession,
            Dictionary<ApiResponseType, Func<ApiResponse, Action, Task>> errorHandledDictionary)
        {
            // The progress HUD is hidden before any branch runs, so every handler, including those
            // from the dictionary, starts with the HUD already gone.
            await ServiceLocator.Get<IHudService>().HideProgressAsync();
            // A null response is treated as a generic Error with the default alert text, so a
            // dictionary entry for ApiResponseType.Error also handles it.
            var response =
                apiResponse ?? new ApiResponse(ApiResponseType.Error, ServiceLocator.Get<IStringsService>().AlertErrorDefault);
            // Token errors take priority over the caller's dictionary only when inSession is true.
            // Outside a session they fall through to the dictionary or the general handler like
            // any other error.
            if (inSession
                && (response.Code == HandleErrorSessionFactory.CODE_EXPIRED_TOKEN
                    || response.Code == HandleErrorSessionFactory.CODE_WRONG_TOKEN))
            {
                await response.HandleErrorToken();
                return;
            }

            // The lookup is by response Type, not by Code. An entry whose value is null counts as
            // no entry.
            if (errorHandledDictionary != null
                && errorHandledDictionary.TryGetValue(response.Type, out var action)
                && action != null)
            {
                await action(response, retryAction);
                return;
            }

            // This check runs only after the caller's dictionary. A dictionary entry for the
            // response Type, usually Error, therefore takes over fraud-disabled responses as well.
            // This branch keeps the code in the new response, while the general path below drops
            // it.
            if (response.Code == HandleErrorSessionFactory.CODE_ACCOUNT_DISABLED_FRAUD_PREVENTION)
            {
                var apiResponse2 = new ApiResponse<UserDto>(response.Code,
                    ApiResponseType.Error,
                    response.ErrorMessage);
                var factory2 = HandleErrorSessionFactory.Create(HandleErrorSessionFactory.CODE_ACCOUNT_DISABLED_FRAUD_PREVENTION);
                await factory2.Handle(apiResponse2, retryAction, null);
                return;
            }

            var factory = HandleErrorSessionFactory.Create(HandleErrorSessionFactory.CODE_GENERAL_ERROR);
            var apiResponse3 = new ApiResponse<UserDto>(ApiResponseType.Error, response.ErrorMessage);
            await factory.Handle(apiResponse3, retryAction, null);
        }

        /// <summary>
        /// Handle error token
        /// </summary>
        /// <param name="response"></param>
        public static async Task HandleErrorToken(this ApiResponse response)
        {
            if (response == null)
            {
                return;
            }
            // The codes are checked again so this can be called directly, and any other code does
            // nothing. No retry action is passed, so token handling never re-runs the failed call.
            if (response.Code == HandleErrorSessionFactory.CODE_EXPIRED_TOKEN
                || response.Code == HandleErrorSessionFactory.CODE_WRONG_TOKEN)
            {
                var factory = HandleErrorSessionFactory.Create(response.Code);
                var apiResponse = new ApiResponse<UserDto>(ApiResponseType.Error, response.ErrorMessage);
                await factory?.Handle(apiResponse, null, null);
            }
        }

        /// <summary>
        /// Loads user data if necessary
        /// </summary>
        /// <param name="response"></param>
        /// <param name="username"></param>
        /// <param name="facebookIdentifier"></param>
        /// <param name="appleIdentifier"></param>
        /// <param name="password"></param>
        public static void LoadUserDataIfNecessary(this ApiResponse<UserDto> response, string username,
            string facebookIdentifier, string appleIdentifier, string password)
        {
            if (response?.Result == null)
            {
                return;
            }

            // Each field is filled only when the server left it null, so empty strings from the
            // server are kept. Identifier falls back to the session user, and email falls back to
            // username.
            response.Result.Identifier = response.Result.Identifier ?? ServiceLocator.Get<ISessionService>().User?.Identifier;
            response.Result.AppleIdentifier = response.Result.AppleIdentifier ?? appleIdentifier;
            response.Result.FacebookIdentifier = response.Result.FacebookIdentifier ?? facebookIdentifier;
            response.Result.Email = response.Result.Email ?? username;
            response.Result.Password = response.Result.Password ?? password;
        }

        #endregion 

        public static string GetPhoneNumber(this string text)
        {
            try
            {
                // Returns the first phone-like substring. It returns an empty string when there is
                // no match, when text is null, or when the 100 ms timeout is hit. Example: "call
                // 555-123-4567 now" gives "555-123-4567".
                return Regex.Match(
                    text,
                    REGEX_PHONE_NUMBER,
                    RegexOptions.IgnoreCase,
                    TimeSpan.FromMilliseconds(100)).Value;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
