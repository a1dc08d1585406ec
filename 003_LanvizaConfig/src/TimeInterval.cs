/*
 * Represents a length of time as a count plus a calendar unit, and adds it to or subtracts it from
 * a DateTime. The + and - operators convert Duration to double and call the DateTime method that
 * matches Unit, so months and years follow calendar lengths rather than fixed day counts. Equality
 * compares both count and unit. The Minutes extension builds minute intervals from any value type.
 */
using System;
using Newtonsoft.Json;

namespace Lanviza.Config
{
  /// <summary>
  /// Minute is 0, so a default TimeInterval means zero minutes.
  /// </summary>
  public enum TimeUnit
  {
    Minute,
    Hour,
    Day,
    Week,
    Month,
    Year
  }

  public struct TimeInterval<T> : IEquatable<TimeInterval<T>> where T: struct
  {
    public TimeInterval(T duration, TimeUnit unit)
    {
      Duration = duration;
      Unit = unit;
    }

    [JsonProperty]
    public T Duration { get; }

    [JsonProperty]
    public TimeUnit Unit { get; }

    public static DateTime operator +(DateTime dateTime, TimeInterval<T> interval)
    {
      var n = Convert.ToDouble(interval.Duration);
      switch (interval.Unit)
      {
        case TimeUnit.Minute:
          return dateTime.AddMinutes(n);
        case TimeUnit.Hour:
          return dateTime.AddHours(n);
        case TimeUnit.Day:
          return dateTime.AddDays(n);
        case TimeUnit.Week:
          // Weeks become days: 2 weeks adds 14 days.
          return dateTime.AddDays(n * 7);
        case TimeUnit.Month:
          // Months and years take whole numbers, so the cast truncates: 1.5 months adds 1 month.
          return dateTime.AddMonths((int) n);
        case TimeUnit.Year:
          return dateTime.AddYears((int) n);
        default:
          // Reached only by values outside the declared units, such as a cast integer.
          throw new NotImplementedException($"Unknown time interval unit {interval.Unit}.");
      }
    }

    /// <summary>
    /// Lets the interval stand on either side of +; there is no interval-minus-date operator.
    /// </summary>
    public static DateTime operator +(TimeInterval<T> interval, DateTime dateTime) => dateTime + interval;

    /// <summary>
    /// Mirrors + with the count negated, including the week factor and the truncation for months
    /// and years.
    /// </summary>
    public static DateTime operator -(DateTime dateTime, TimeInterval<T> interval)
    {
      var n = Convert.ToDouble(interval.Duration);
      switch (interval.Unit)
      {
        case TimeUnit.Minute:
          return dateTime.AddMinutes(-n);
        case TimeUnit.Hour:
          return dateTime.AddHours(-n);
        case TimeUnit.Day:
          return dateTime.AddDays(-n);
        case TimeUnit.Week:
          return dateTime.AddDays(-n * 7);
        case TimeUnit.Month:
          return dateTime.AddMonths(-(int) n);
        case TimeUnit.Year:
          return dateTime.AddYears(-(int) n);
        default:
          throw new NotImplementedException($"Unknown time interval unit {interval.Unit}.");
      }
    }

    public override string ToString() => $"{Duration} {Unit}";

    public override bool Equals(object obj)
    {
      if (obj == null)
        return false;

      // The exact type must match, so an interval with a different T never equals this one, even
      // with the same numbers.
      if (obj.GetType() != typeof(TimeInterval<T>))
        return false;

      return Equals((TimeInterval<T>) obj);
    }

    /// <summary>
    /// Units are not converted: 60 minutes and 1 hour are unequal.
    /// </summary>
    public bool Equals(TimeInterval<T> other) => other.Duration.Equals(Duration) && other.Unit == Unit;

    public override int GetHashCode() => Duration.GetHashCode() ^ Unit.GetHashCode();

    public static bool operator ==(TimeInterval<T> left, TimeInterval<T> right) => left.Equals(right);

    public static bool operator !=(TimeInterval<T> left, TimeInterval<T> right) => !(left == right);
  }

  public static class TimeIntervalExtensions
  {
    /// <summary>
    /// Example: 5.Minutes() gives a TimeInterval&lt;int&gt; of 5 minutes.
    /// </summary>
    public static TimeInterval<T> Minutes<T>(this T minutes) where T: struct => new TimeInterval<T>(minutes, TimeUnit.Minute);
  }
}
