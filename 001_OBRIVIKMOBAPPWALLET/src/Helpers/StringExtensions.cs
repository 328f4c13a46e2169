/*
 * Gathers string helpers for the wallet: case and whitespace cleanup, hex and digit checks, URI
 * and geo-location parsing, loading embedded JSON assets, card expiry and CVV checks, a fixed
 * table of country dialing codes, and amount formatting. Encryption and decryption resolve the
 * encryption and environment services and run the work on the thread pool. Each amount helper
 * first normalizes its input through FixDoubleString to an integer part, a dot and two decimals.
 * The symbol, currency and separator helpers return fixed peso values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Models.Dtos;
using OBRIVIK.MOB.APP.WALLET.Services;
using Newtonsoft.Json;

namespace OBRIVIK.MOB.APP.WALLET.Helpers
{
    public static class StringExtensions
    {
        /// <summary>
        /// ZERO is used both as the digit written into padded decimals and as the start index for
        /// Substring.
        /// </summary>
        private const int ZERO = 0;
        private const string DIRECTORY_ASSETS = "Assets";
        private const ushort CVV_LENGTH = 3;
        private const int LOCATION_LENGTH = 2;
        private const string LOCATION_SCHEME = "geo";
        private const char LOCATION_SEPARATOR = ',';
        private const int LATITUDE = 0;
        private const int LONGITUDE = 1;
        private const int MAX_DECIMALS = 2;
        private const char MXN_DECIMAL_SEPARATOR = '.';
        private const string MXN_SEPARATOR = ",";
        private const string MXN_SYMBOL = "$";
        private const string MXN_CURRENCY = "MXN";

        /// <summary>
        /// One shared static list, searched by dialing code in CountrySide.
        /// </summary>
        private static readonly List<CountryDto> COUNTRIES = new List<CountryDto>
            {
                new CountryDto
                    {
                        CountryImageName = "ic_flag_mx",
                        CountryName = "México",
                        CountrySide = "+52"
                    },
                new CountryDto
                    {
                        CountryImageName = "ic_flag_us",
                        CountryName = "Estados Unidos",
                        CountrySide = "+1"
                    },
                new CountryDto
                    {
                        CountryImageName = "ic_flag_fr",
                        CountryName = "Francia",
                        CountrySide = "+33"
                    }
            };

        public static string ToLowerSafely(this string str)
        {
            // Lowercases with the invariant culture, so the result does not depend on the device
            // locale, and null or empty gives an empty string.
            return string.IsNullOrEmpty(str)
                       ? string.Empty
                       : str.ToLowerInvariant();
        }

        public static bool IsHex(this string str)
        {
            // Null gives false, while an empty string gives true because All over no characters
            // succeeds.
            return str != null && str.AsEnumerable().All(ch => ch.IsHex());
        }

        public static async Task<string> EncryptAsync(this string data)
        {
            // The TaskCompletionSource carries the background result or exception back to the
            // caller, so a failure in Encrypt is rethrown at the await. The key and IV come from
            // the environment service.
            var tcs = new TaskCompletionSource<string>();
            var environment = ServiceLocator.Get<IEnvironmentService>();
            var encryptionService = ServiceLocator.Get<IEncryptionService>();

            _ = Task.Run(() =>
            {
                try
                {
                    tcs.SetResult(encryptionService.Encrypt(data, environment.Key, environment.Iv));
                }
                catch (Exception ex)
                {
                    tcs.SetException(ex);
                }
            });

            return await tcs.Task;
        }

        public static async Task<string> DecryptAsync(this string encryptedData)
        {
            var tcs = new TaskCompletionSource<string>();
            var environment = ServiceLocator.Get<IEnvironmentService>();
            var encryptionService = ServiceLocator.Get<IEncryptionService>();

            // Follows the same pattern as EncryptAsync, using Decrypt with the same key and IV.
            _ = Task.Run(() =>
            {
                try
                {
                    tcs.SetResult(encryptionService.Decrypt(encryptedData, environment.Key, environment.Iv));
                }
                catch (Exception ex)
                {
                    tcs.SetException(ex);
                }
            });

            return await tcs.Task;
        }

        public static string RemoveSpaces(this string str)
        {
            // Removes every run of whitespace, tabs and line breaks included, so "12 34\t5"
            // becomes "12345". Regex.Replace throws on a null input.
            return Regex.Replace(str, "\\s+", string.Empty);
        }

        /// <summary>
        ///     Determines whether the specified string has digits only the specified string is number.
        /// </summary>
        public static bool IsNumber(this string str)
        {
            // char.IsDigit accepts any Unicode decimal digit, not just ASCII 0–9, and null or
            // empty gives false.
            return !string.IsNullOrEmpty(str) && str.AsEnumerable().All(char.IsDigit);
        }

        public static Uri ToUri(this string str)
        {
            try
            {
                // Any exception from the Uri constructor, such as for null, relative or malformed
                // text, makes the result null.
                return new Uri(str);
            }
            catch
            {
                return null;
            }
        }

        public static T FileTo<T>(this string name)
        {
            // Loads the resource "<assembly name>.Assets.<name>.json" from the assembly that holds
            // Extensions. With no such resource the stream is null and the StreamReader
            // constructor throws.
            var assembly = typeof(Extensions).GetTypeInfo().Assembly;

            using (var reader = new StreamReader(assembly.GetManifestResourceStream($"{assembly.GetName().Name}.{DIRECTORY_ASSETS}.{name}.json")))
            {
                return JsonConvert.DeserializeObject<T>(reader.ReadToEnd());
            }
        }

        public static bool ExpirationYearValidation(this string year)
        {
            if (!year.IsNumber())
            {
                return false;
            }

            // With current year Y, accepts Y through Y+10 inclusive. A two-digit year fails
            // because it is below Y. A digit string too long for int fails TryParse, stays 0 and
            // is rejected.
            var currentYear = DateTime.Now.Year;
            var maxYear = DateTime.Now.AddYears(10).Year;
            int.TryParse(year, out var expirationYear);

            return expirationYear >= currentYear && expirationYear <= maxYear;
        }

        public static bool ExpirationMonthValidation(this string month, string year)
        {
            if (!month.IsNumber())
            {
                return false;
            }

            // The month must be 1–12. When the year is numeric, the lambdas reject a past year, or
            // a month earlier than now in the current year, so the current month itself still
            // passes. A non-numeric year leaves the list empty, and then only the range check
            // applies.
            int.TryParse(month, out var expirationMonth);
            var isValidMonth = expirationMonth > ZERO && expirationMonth <= 12;
            var expiredValidations = new List<Func<bool>>();

            if (year.IsNumber())
            {
                int.TryParse(year, out var expirationYear);
                expiredValidations = new List<Func<bool>>
                    {
                        () => expirationYear < DateTime.Now.Year,
                        () => expirationYear == DateTime.Now.Year && expirationMonth < DateTime.Now.Month
                    };
            }

            return isValidMonth && !expiredValidations.Any(x => x());
        }

        public static CountryDto GetCountryPhoneNumber(this string countryCode)
        {
            // Null or empty returns a blank CountryDto. "+52" matches México, while a code not in
            // the table, such as "+44", makes Find return null.
            if (string.IsNullOrEmpty(countryCode))
            {
                return new CountryDto();
            }

            return COUNTRIES.Find(x => x.CountrySide.Equals(countryCode, StringComparison.OrdinalIgnoreCase));
        }

        public static List<CountryDto> GetCountries(this List<CountryDto> countries)
        {
            // Ignores the receiver, which may be null, and returns the same shared list instance
            // every time, so a change by one caller is seen by all.
            return COUNTRIES;
        }

        public static string ConvertFullExpirationYear(this string year, int LengthYear)
        {
            // A year of the wrong length, or an empty one, gives an empty string. Otherwise the
            // year is prefixed with the leading digits of the current year: with LengthYear 2 and
            // a four-digit current year, the first two digits are kept.
            if (string.IsNullOrEmpty(year) || year.Length != LengthYear)
            {
                return string.Empty;
            }

            var currentYear = DateTime.Now.Year.ToString();

            return currentYear.Substring(ZERO, currentYear.Length - LengthYear) + year;
        }

        public static LocationDto GetLocation(this string link)
        {
            LocationDto location = null;
            // new Uri throws for text that is not an absolute URI. Only the geo scheme is read:
            // its path is split on commas, and exactly two parts become the latitude and longitude
            // strings, which are not checked further. Any other part count, such as one with an
            // added altitude, or any other scheme returns null.
            var uri = new Uri(link);

            if (uri.Scheme == LOCATION_SCHEME)
            {
                var coordinates = uri.LocalPath.Split(LOCATION_SEPARATOR, StringSplitOptions.None);

                if (coordinates != null && coordinates.Length == LOCATION_LENGTH)
                {
                    location = new LocationDto
                        {
                            Latitude = coordinates[LATITUDE],
                            Longitude = coordinates[LONGITUDE]
                        };
                }
            }

            return location;
        }

        public static string FixDoubleString(this string doubleString)
        {
            // Blank or unparsable text gives "0.00". "12" becomes "12.00", "12.5" becomes "12.50",
            // "12." becomes "12.00", and "12.345" is cut to "12.34" with no rounding.
            if (string.IsNullOrWhiteSpace(doubleString)
                || !double.TryParse(doubleString, NumberStyles.Number, CultureInfo.InvariantCulture, out _))
            {
                return string.Format("{0}{1}{2}{3}", ZERO, MXN_DECIMAL_SEPARATOR, ZERO, ZERO);
            }

            if (!doubleString.Contains(MXN_DECIMAL_SEPARATOR))
            {
                return doubleString + string.Format("{0}{1}{2}", MXN_DECIMAL_SEPARATOR, ZERO, ZERO);
            }

            // Index 1 exists here because the text was just checked to contain a dot.
            var decimals = doubleString.Split(MXN_DECIMAL_SEPARATOR, StringSplitOptions.None)[1];

            if (decimals.Length == 0)
            {
                decimals = string.Format("{0}{1}", ZERO, ZERO);
            }
            else if (decimals.Length == 1)
            {
                decimals = decimals[0] + string.Format("{0}", ZERO);
            }
            else
            {
                decimals = decimals.Substring(ZERO, MAX_DECIMALS);
            }

            return doubleString.Split(MXN_DECIMAL_SEPARATOR, StringSplitOptions.None)[0] + MXN_DECIMAL_SEPARATOR + decimals;
        }

        public static string GetAmountDecimal(this string amount)
        {
            // Returns the two-digit fraction, so "7.5" gives "50".
            return amount.FixDoubleString().Split(MXN_DECIMAL_SEPARATOR, StringSplitOptions.None)[1];
        }

        public static string GetAmountInteger(this string amount)
        {
            // Reverses the integer part, adds a comma after every third digit except the last, and
            // reverses back. For "1234567.8" the reversed digits "7654321" build "765,432,1",
            // which returns as "1,234,567". "123" gets no comma.
            var reversedDigits = amount.FixDoubleString()
                                       .Split(MXN_DECIMAL_SEPARATOR, StringSplitOptions.None)[0]
                                       .Reverse()
                                       .ToArray();
            var integer = string.Empty;

            for (var i = 0; i < reversedDigits.Length; i++)
            {
                integer = string.Format("{0}{1}", integer, reversedDigits[i]);
                var position = i + 1;

                if (position != reversedDigits.Length && position % 3 == 0)
                {
                    integer += MXN_SEPARATOR;
                }
            }

            integer = new string(integer.Reverse().ToArray());

            return integer;
        }

        public static string GetAmountSymbol(this string amount)
        {
            var symbol = string.Empty;

            // FixDoubleString returns a string for every input, so this gives "$" for any amount.
            if (amount.FixDoubleString() != null)
            {
                symbol = MXN_SYMBOL;
            }

            return symbol;
        }

        public static string GetAmountCurrency(this string amount)
        {
            return MXN_CURRENCY;
        }

        public static string GetAmountDecimalSeparator(this string amount)
        {
            return string.Format("{0}", MXN_DECIMAL_SEPARATOR);
        }

        public static bool IsValidCVV(this string cvv)
        {
            // Whitespace is stripped before counting, so "1 2 3" passes, and the characters are
            // counted without checking that they are digits.
            return !string.IsNullOrEmpty(cvv) && cvv.RemoveSpaces().Length == CVV_LENGTH;
        }
    }
}
