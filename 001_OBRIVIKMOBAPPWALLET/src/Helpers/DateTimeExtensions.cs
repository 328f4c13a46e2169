using System;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Services;

namespace OBRIVIK.MOB.APP.WALLET.Helpers
{
    /// <summary>
    /// The date time extensions. 
    /// </summary>
    public static class DateTimeExtensions
    {
        #region Constants

        /// <summary>
        /// The DATE_TIME_FORMAT_24 hrs.
        /// </summary>
        private const string DATE_TIME_FORMAT_24_HRS = "{0:00}:{1:00}:{2:00}";

        /// <summary>
        /// The DATE_TIME_FORMAT_12 hrs.
        /// </summary>
        private const string DATE_TIME_FORMAT_12_HRS = "dd/MMM/yyyy hh\\:mm tt";

        /// <summary>
        /// The DATE_TIME_FORMAT_HOME.
        /// </summary>
        private const string DATE_TIME_FORMAT_HOME = "dd/MMM/yy | HH\\:mm |";

        /// <summary>
        /// The DATE_FORMAT.
        /// </summary>
        private const string DATE_FORMAT = "dd/MM/yy";

        /// <summary>
        /// The DATE_FORMAT_TRANSACTION_LIST
        /// </summary>
        private const string DATE_FORMAT_TRANSACTION_LIST = "dd/MM/yyyy | HH:mm";

        /// <summary>
        /// The TIME SPAN_MM_SS.
        /// </summary>
        private const string TIME_SPAN_MM_SS = "mm\\:ss";

        #endregion

        #region Properties
        /// <summary>
        /// Gets the strings.
        /// </summary>
        private static IStringsService Strings
        {
            // Resolved on every access, so the service registered at call time is the one used.
            get { return ServiceLocator.Get<IStringsService>(); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Determines whether [is date of birth valid] [the specified date of birth].
        /// </summary>
        /// <param name="dateOfBirth">The date of birth.</param>
        /// <returns>
        ///   <c>true</c> if [is date of birth valid] [the specified date of birth]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsDateOfBirthValid(this DateTime? dateOfBirth)
        {
            // The lower bound moves with today's date. A birth date exactly 100 years before today
            // still passes, and a null value always fails.
            return dateOfBirth.HasValue && dateOfBirth >= DateTime.Today.AddYears(-100);
        }

        /// <summary>
        /// Determines whether [is date of birth of an adult] [the specified date of birth].
        /// </summary>
        /// <param name="dateOfBirth">The date of birth.</param>
        /// <returns>
        ///   <c>true</c> if [is date of birth of an adult] [the specified date of birth]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsDateOfBirthOfAnAdult(this DateTime? dateOfBirth)
        {
            // Adulthood here means the 18th birthday is today or earlier. Someone born on this day
            // 18 years ago counts as an adult, and a null value never does.
            return dateOfBirth.HasValue && dateOfBirth <= DateTime.Today.AddYears(-18);
        }

        /// <summary>
        /// Determines whether the specified b is same date.
        /// </summary>
        /// <param name="a">A.</param>
        /// <param name="b">The b.</param>
        /// <returns>
        ///   <c>true</c> if the specified b is same date; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsSameDate(this DateTime? a, DateTime? b)
        {
            // Two missing dates count as the same date, while one missing and one present do not.
            if (!a.HasValue && !b.HasValue)
            {
                return true;
            }

            return a.HasValue && b.HasValue && a.Value.IsSameDate(b.Value);
        }

        /// <summary>
        /// Determines whether the specified b is same date.
        /// </summary>
        /// <param name="a">A.</param>
        /// <param name="b">The b.</param>
        /// <returns>
        ///   <c>true</c> if the specified b is same date; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsSameDate(this DateTime a, DateTime b)
        {
            // Only the calendar day is compared, so the time of day and the Kind are ignored. For
            // example, 23:59 and 00:01 on the same day match.
            return a.Day == b.Day && a.Month == b.Month && a.Year == b.Year;
        }

        /// <summary>
        /// Gets the last update string.
        /// </summary>
        /// <param name="dateTime">The date time.</param>
        /// <param name="platform">The platform.</param>
        /// <returns></returns>
        public static string GetLastUpdateString(this DateTime? dateTime, string platform)
        {
            // Both null and DateTime.MinValue mean "never updated", and each yields an empty
            // string rather than a formatted date.
            if (!dateTime.HasValue || dateTime.HasValue && dateTime == DateTime.MinValue)
            {
                return string.Empty;
            }

            // The date and the platform fill the placeholders of the localized format in that
            // order.
            return string.Format(Strings.LastUpdateFormat, dateTime?.ToString(DATE_TIME_FORMAT_HOME), platform);
        }

        public static string GetLastUpdateStringForTransacionList(this DateTime dateTime)
        {
            return string.Format(Strings.TransactionListLastUpdateFormat, dateTime.ToString(DATE_FORMAT_TRANSACTION_LIST));
        }

        /// <summary>
        /// Gets the remaining time.
        /// </summary>
        /// <param name="endTime">The end time.</param>
        /// <param name="currentTime">The current time.</param>
        /// <returns></returns>
        public static string GetRemainingTime(this DateTime? endTime, DateTime? currentTime)
        {
            if (!endTime.HasValue || !currentTime.HasValue)
            {
                return string.Empty;
            }

            // The "hh" specifier shows only the hours component, so whole days are not included. A
            // span of 1 day and 2 hours shows as "02:00:00".
            return (endTime.Value - currentTime.Value).ToString("hh\\:mm\\:ss");
        }

        /// <summary>
        /// Gets the date time12 hrs.
        /// </summary>
        /// <param name="dateTime">The date time.</param>
        /// <returns></returns>
        public static string GetDateTime12Hrs(this DateTime dateTime)
        {
            return dateTime.ToString(DATE_TIME_FORMAT_12_HRS);
        }

        /// <summary>
        /// Gets the date time from home.
        /// </summary>
        /// <param name="dateTime">The date time.</param>
        /// <returns></returns>
        public static string GetDateTimeFromHome(this DateTime dateTime)
        {
            return dateTime.ToString(DATE_TIME_FORMAT_HOME);
        }

        /// <summary>
        /// Gets the date string.
        /// </summary>
        /// <param name="notification">The notification.</param>
        /// <returns></returns>
        public static string GetDateString(this NotificationDto notification)
        {
            if (notification == null)
            {
                return string.Empty;
            }

            // The comparison uses local time, so "today" and "yesterday" follow the device's
            // current date.
            if (notification.Date.IsSameDate(DateTime.Now))
            {
                return Strings.Today;
            }

            // This is checked only after "today", so any earlier date falls through to the
            // dd/MM/yy format.
            if (notification.Date.IsSameDate(DateTime.Now.AddDays(-1)))
            {
                return Strings.Yesterday;
            }
            return notification.Date.ToString(DATE_FORMAT);
        }

        /// <summary>
        /// Converts to mm ss.
        /// </summary>
        /// <param name="timeSpan">The time span.</param>
        /// <returns></returns>
        public static string ToMmSs(this TimeSpan timeSpan)
        {
            return timeSpan.ToString(TIME_SPAN_MM_SS);
        }

        /// <summary>
        /// Converts to hh mm ss.
        /// </summary>
        /// <param name="timeSpan">The time span.</param>
        /// <returns></returns>
        public static string ToHhMmSs(this TimeSpan timeSpan)
        {
            // TotalHours is truncated rather than wrapped at 24, so hours can exceed two digits.
            // For example, 1 day 2:03:04 gives "26:03:04".
            return string.Format(DATE_TIME_FORMAT_24_HRS, (int)timeSpan.TotalHours, timeSpan.Minutes, timeSpan.Seconds);
        }

        #endregion
    }
}
