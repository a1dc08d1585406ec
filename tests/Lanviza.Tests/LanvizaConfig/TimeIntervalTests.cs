/*
 * Checks how TimeInterval values shift a DateTime by calendar units, how an undefined unit is
 * handled, and what makes two intervals equal.
 */
using System;
using Lanviza.Config;
using Xunit;

namespace Lanviza.Tests.LanvizaConfig
{
    public class TimeIntervalTests
    {
        /// <summary>
        /// Start is January 31 of a leap year, so month arithmetic from it has to land inside a
        /// shorter February.
        /// </summary>
        private static readonly DateTime Start = new DateTime(2024, 1, 31, 12, 0, 0);

        [Fact]
        public void IntervalsMoveDatesByCalendarUnits()
        {
            Assert.Equal(Start.AddMinutes(5), Start + 5.Minutes());
            // Addition is expected to work with the interval on either side of the date.
            Assert.Equal(Start.AddHours(3), new TimeInterval<int>(3, TimeUnit.Hour) + Start);
            Assert.Equal(Start.AddDays(14), Start + new TimeInterval<int>(2, TimeUnit.Week));
            // A count of 1.5 months from January 31 is expected to give February 29 at the same
            // time of day, 12:00.
            Assert.Equal(new DateTime(2024, 2, 29, 12, 0, 0), Start + new TimeInterval<double>(1.5, TimeUnit.Month));
            Assert.Equal(Start.AddYears(-2), Start - new TimeInterval<int>(2, TimeUnit.Year));
            Assert.Equal(Start.AddDays(-1.5), Start - new TimeInterval<double>(1.5, TimeUnit.Day));
        }

        [Fact]
        public void UnknownUnitThrows()
        {
            // 42 is cast to a TimeUnit that no test expects to be handled, so both + and - must
            // throw NotImplementedException.
            var interval = new TimeInterval<int>(1, (TimeUnit)42);

            Assert.Throws<NotImplementedException>(() => Start + interval);
            Assert.Throws<NotImplementedException>(() => Start - interval);
        }

        [Fact]
        public void EqualityNeedsTheSameCountUnitAndType()
        {
            Assert.True(new TimeInterval<int>(1, TimeUnit.Hour) == new TimeInterval<int>(1, TimeUnit.Hour));
            // 60 minutes and 1 hour cover the same span yet compare unequal, so equality compares
            // count and unit, not duration.
            Assert.True(new TimeInterval<int>(60, TimeUnit.Minute) != new TimeInterval<int>(1, TimeUnit.Hour));
            // The same count and unit with a different count type, int against long, is still
            // unequal.
            Assert.False(new TimeInterval<int>(1, TimeUnit.Hour).Equals(new TimeInterval<long>(1, TimeUnit.Hour)));
        }
    }
}
