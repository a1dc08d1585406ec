/*
 * Keeps a From/To date pair in step with a set of preset flags: current and last month, current
 * and last quarter, current year, and an optional whole period. Writing a flag as true fills From
 * and To from that preset. Any change to From or To runs UpdateRange, which clears every flag,
 * compares the dates with each preset in a fixed order and raises the first flag that matches.
 * Because each of these writes re-enters the other path, a selection makes a short round trip
 * before it settles, and the methods below rely on that.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Lanviza.Common.Utils;
using Lanviza.Common.Extensions;

namespace Lanviza.Controls
{
    /// <summary>
    /// Templated control whose visuals come from the style keyed to this type; the class itself
    /// holds only the selection logic.
    /// </summary>
    public class DateRanges : Control
    {
        /// <summary>
        /// Two-way by default, so a bound From is written back to its source both when it is edited
        /// and when a preset fills it. Every change, including to null, is routed through
        /// UpdateRange.
        /// </summary>
        public static readonly DependencyProperty FromProperty = DependencyProperty.Register(
            "From",
            typeof(DateTime?),
            typeof(DateRanges),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnFromChanged));

        public DateTime? From
        {
            get { return (DateTime?) GetValue(FromProperty); }
            set { SetValue(FromProperty, value); }
        }

        private static void OnFromChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ((DateRanges) o).UpdateFrom((DateTime?) e.NewValue);
        }

        public static readonly DependencyProperty ToProperty = DependencyProperty.Register(
            "To",
            typeof(DateTime?),
            typeof(DateRanges),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnToChanged));

        public DateTime? To
        {
            get { return (DateTime?) GetValue(ToProperty); }
            set { SetValue(ToProperty, value); }
        }

        private static void OnToChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ((DateRanges) o).UpdateTo((DateTime?) e.NewValue);
        }

        public static readonly DependencyProperty IsYearSelectedProperty =
            DependencyProperty.Register(
                "IsYearSelected",
                typeof(bool),
                typeof(DateRanges),
                new PropertyMetadata(false, OnIsYearSelectedChanged));

        public bool IsYearSelected
        {
            get { return (bool) GetValue(IsYearSelectedProperty); }
            set { SetValue(IsYearSelectedProperty, value); }
        }

        /// <summary>
        /// Acts only on a change to true; clearing a flag leaves From and To as they are.
        /// Dependency property callbacks fire only when the value really changes, so writing true
        /// to a flag that is already true does not reapply its preset.
        /// </summary>
        private static void OnIsYearSelectedChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is bool isSelected && isSelected)
                ((DateRanges) o).SelectYear();
        }

        public static readonly DependencyProperty IsCurrentQuarterSelectedProperty =
            DependencyProperty.Register(
                "IsCurrentQuarterSelected",
                typeof(bool),
                typeof(DateRanges),
                new PropertyMetadata(false, OnIsCurrentQuarterSelectedChanged));

        public bool IsCurrentQuarterSelected
        {
            get { return (bool) GetValue(IsCurrentQuarterSelectedProperty); }
            set { SetValue(IsCurrentQuarterSelectedProperty, value); }
        }

        private static void OnIsCurrentQuarterSelectedChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is bool isSelected && isSelected)
                ((DateRanges) o).SelectCurrentQuarter();
        }

        public static readonly DependencyProperty IsLastQuarterSelectedProperty =
            DependencyProperty.Register(
                "IsLastQuarterSelected",
                typeof(bool),
                typeof(DateRanges),
                new PropertyMetadata(false, OnIsLastQuarterSelectedChanged));

        public bool IsLastQuarterSelected
        {
            get { return (bool) GetValue(IsLastQuarterSelectedProperty); }
            set { SetValue(IsLastQuarterSelectedProperty, value); }
        }

        private static void OnIsLastQuarterSelectedChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is bool isSelected && isSelected)
                ((DateRanges) o).SelectLastQuarter();
        }

        public static readonly DependencyProperty IsCurrentMonthSelectedProperty =
            DependencyProperty.Register(
                "IsCurrentMonthSelected",
                typeof(bool),
                typeof(DateRanges),
                new PropertyMetadata(false, OnIsCurrentMonthSelectedChanged));

        public bool IsCurrentMonthSelected
        {
            get { return (bool) GetValue(IsCurrentMonthSelectedProperty); }
            set { SetValue(IsCurrentMonthSelectedProperty, value); }
        }

        private static void OnIsCurrentMonthSelectedChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is bool isSelected && isSelected)
                ((DateRanges) o).SelectCurrentMonth();
        }

        public static readonly DependencyProperty IsLastMonthSelectedProperty =
            DependencyProperty.Register(
                "IsLastMonthSelected",
                typeof(bool),
                typeof(DateRanges),
                new PropertyMetadata(false, OnIsLastMonthSelectedChanged));

        public bool IsLastMonthSelected
        {
            get { return (bool) GetValue(IsLastMonthSelectedProperty); }
            set { SetValue(IsLastMonthSelectedProperty, value); }
        }

        private static void OnIsLastMonthSelectedChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is bool isSelected && isSelected)
                ((DateRanges) o).SelectLastMonth();
        }

        public static readonly DependencyProperty IsAllSelectedProperty =
            DependencyProperty.Register(
                "IsAllSelected",
                typeof(bool),
                typeof(DateRanges),
                new PropertyMetadata(false, OnIsAllSelectedChanged));

        public bool IsAllSelected
        {
            get { return (bool) GetValue(IsAllSelectedProperty); }
            set { SetValue(IsAllSelectedProperty, value); }
        }

        private static void OnIsAllSelectedChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is bool isSelected && isSelected)
                ((DateRanges) o).SelectAll();
        }

        /// <summary>
        /// Mirrors whether AllPeriod is set, so bindings can tell whether the whole-period preset
        /// is available; only UpdateAllPeriod writes it.
        /// </summary>
        public static readonly DependencyProperty HasAllOptionProperty =
            DependencyProperty.Register(
                "HasAllOption",
                typeof(bool),
                typeof(DateRanges),
                new PropertyMetadata(false));

        public bool HasAllOption
        {
            get { return (bool) GetValue(HasAllOptionProperty); }
            set { SetValue(HasAllOptionProperty, value); }
        }

        /// <summary>
        /// Optional bounds for the whole-period preset, stored as a nullable tuple. Changing it
        /// only updates HasAllOption and does not recheck the current From and To, so IsAllSelected
        /// is not raised until one of them changes.
        /// </summary>
        public static readonly DependencyProperty AllPeriodProperty =
            DependencyProperty.Register(
                "AllPeriod",
                typeof((DateTime, DateTime)?),
                typeof(DateRanges),
                new PropertyMetadata(null, OnAllPeriodChanged));

        public (DateTime From, DateTime To)? AllPeriod
        {
            get { return ((DateTime, DateTime)?) GetValue(AllPeriodProperty); }
            set { SetValue(AllPeriodProperty, value); }
        }

        private static void OnAllPeriodChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ((DateRanges) o).UpdateAllPeriod(((DateTime, DateTime)?) e.NewValue);
        }

        private void UpdateAllPeriod((DateTime From, DateTime To)? period)
        {
            HasAllOption = period.HasValue;
        }

        /// <summary>
        /// Makes the control look up its default template by this type rather than using the one
        /// for Control.
        /// </summary>
        static DateRanges()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(DateRanges),
                new FrameworkPropertyMetadata(typeof(DateRanges)));
        }

        /// <summary>
        /// Each Select method assigns From and then To, and each write runs UpdateRange. For a year
        /// selection, writing From first pairs the new start with the old end, which usually
        /// matches nothing and so clears every flag, IsYearSelected included. Writing To then
        /// matches the year and sets IsYearSelected back to true. That calls SelectYear again, but
        /// it changes nothing because both values are already in place.
        /// </summary>
        private void SelectCurrentQuarter()
        {
            (DateTime From, DateTime To) quarter = DateTimeUtils.CurrentQuarter();
            (From, To) = (quarter.From, quarter.To);
        }

        private void SelectLastQuarter()
        {
            (DateTime From, DateTime To) quarter = DateTimeUtils.LastQuarter();
            (From, To) = (quarter.From, quarter.To);
        }

        private void SelectCurrentMonth()
        {
            (DateTime From, DateTime To) month = DateTimeUtils.CurrentMonth();
            (From, To) = (month.From, month.To);
        }

        private void SelectLastMonth()
        {
            (DateTime From, DateTime To) month = DateTimeUtils.LastMonth();
            (From, To) = (month.From, month.To);
        }

        private void SelectYear()
        {
            (DateTime From, DateTime To) year = DateTimeUtils.CurrentYear();
            (From, To) = (year.From, year.To);
        }

        /// <summary>
        /// Does nothing when AllPeriod is null, leaving From and To unchanged. The stored values
        /// may carry times of day, but UpdateRange compares dates only, so the selection still
        /// matches.
        /// </summary>
        private void SelectAll()
        {
            if (AllPeriod != null)
            {
                (From, To) = (AllPeriod.Value.From, AllPeriod.Value.To);
            }
        }

        /// <summary>
        /// Writing false to a flag never triggers a Select method, so this cannot change From or
        /// To.
        /// </summary>
        private void DeselectAllPeriods()
        {
            IsCurrentMonthSelected = false;
            IsLastMonthSelected = false;
            IsCurrentQuarterSelected = false;
            IsLastQuarterSelected = false;
            IsYearSelected = false;
            IsAllSelected = false;
        }

        /// <summary>
        /// Maps the pair of dates back to at most one flag. Both ends are cut to their date part
        /// before comparison, so a From on a given day at any hour counts as that day.
        /// </summary>
        private void UpdateRange(DateTime? from, DateTime? to)
        {
            // A range with either end missing matches no preset.
            if (!from.HasValue || !to.HasValue)
            {
                DeselectAllPeriods();
                return;
            }

            (DateTime From, DateTime To) range = (from.Value.Date, to.Value.Date);

            // Every flag is cleared first, so a flag raised for the old range does not stay true
            // beside the new one; a flag that matches again is raised anew, and its preset then
            // writes the same dates again.
            DeselectAllPeriods();

            // Checks run in this order and stop at the first match. Presets are checked before
            // AllPeriod, so when AllPeriod covers the same dates as, for example, the current
            // year, IsYearSelected is the one raised.
            if (range == DateTimeUtils.CurrentQuarter())
            {
                IsCurrentQuarterSelected = true;
                return;
            }

            if (range == DateTimeUtils.CurrentMonth())
            {
                IsCurrentMonthSelected = true;
                return;
            }

            if (range == DateTimeUtils.LastQuarter())
            {
                IsLastQuarterSelected = true;
                return;
            }

            if (range == DateTimeUtils.LastMonth())
            {
                IsLastMonthSelected = true;
                return;
            }

            if (range == DateTimeUtils.CurrentYear())
            {
                IsYearSelected = true;
                return;
            }

            if (AllPeriod.HasValue)
            {
                // AllPeriod is compared after both its ends are reduced to dates through the
                // lambda.
                if (range == AllPeriod.Value.Map(p => (p.From.Date, p.To.Date)))
                {
                    IsAllSelected = true;
                    return;
                }
            }

            // No preset matches, as with a hand-picked range, so every flag stays cleared.
        }

        /// <summary>
        /// UpdateFrom and UpdateTo take the new value from the change event and the other end from
        /// the current property, so each sees the pair as it stands right after the write.
        /// </summary>
        private void UpdateFrom(DateTime? from)
        {
            UpdateRange(from, To);
        }

        private void UpdateTo(DateTime? to)
        {
            UpdateRange(From, to);
        }
    }
}
