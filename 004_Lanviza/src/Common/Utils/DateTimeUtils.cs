/*
 * Builds date ranges relative to today: each helper finds the first day of its month, quarter or
 * year, and Months steps forward the given number of months and back one day to get the last day.
 */
using System;

namespace Lanviza.Common.Utils
{
    /// <summary>
    /// Calendar periods around today, each as its first and last day at midnight.
    /// </summary>
    public static class DateTimeUtils
    {
        public static (DateTime From, DateTime To) CurrentMonth() => Months(FirstOfMonth(DateTime.Today), 1);

        public static (DateTime From, DateTime To) LastMonth() => Months(FirstOfMonth(DateTime.Today).AddMonths(-1), 1);

        public static (DateTime From, DateTime To) CurrentQuarter() => Months(FirstOfQuarter(DateTime.Today), 3);

        public static (DateTime From, DateTime To) LastQuarter() => Months(FirstOfQuarter(DateTime.Today).AddMonths(-3), 3);

        public static (DateTime From, DateTime To) CurrentYear() => Months(new DateTime(DateTime.Today.Year, 1, 1), 12);

        /// <summary>
        /// Removes the sub-second ticks and keeps Kind, so 12:00:05.750 becomes 12:00:05.
        /// </summary>
        public static DateTime DiscardMilliseconds(DateTime dateTime) =>
            new DateTime(dateTime.Ticks - dateTime.Ticks % TimeSpan.TicksPerSecond, dateTime.Kind);

        private static DateTime FirstOfMonth(DateTime date) => new DateTime(date.Year, date.Month, 1);

        /// <summary>
        /// Month 8 gives (8 - 1) / 3 * 3 + 1 = 7, so the quarter starts in month 7.
        /// </summary>
        private static DateTime FirstOfQuarter(DateTime date) => new DateTime(date.Year, (date.Month - 1) / 3 * 3 + 1, 1);

        private static (DateTime From, DateTime To) Months(DateTime first, int count) => (first, first.AddMonths(count).AddDays(-1));
    }
}
