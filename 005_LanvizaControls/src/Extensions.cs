/*
 * Finds the smallest and largest of a sequence of doubles in one pass. An empty sequence yields
 * (PositiveInfinity, NegativeInfinity), and NaN values fail both comparisons, so they are ignored.
 */
using System.Collections.Generic;

namespace Lanviza.Controls
{
    public static class Extensions
    {
        public static (double Min, double Max) MinMax(this IEnumerable<double> values)
        {
            double min = double.PositiveInfinity;
            double max = double.NegativeInfinity;

            foreach (double value in values)
            {
                if (value < min)
                    min = value;
                if (value > max)
                    max = value;
            }

            return (min, max);
        }
    }
}
