/*
 * Mutable value type that holds six doubles; assignment copies it, so setting properties on a copy
 * leaves the original unchanged.
 */
using System.Windows;
using System.Windows.Controls;
using Lanviza.Common;

namespace Lanviza.Controls
{
    public struct SplineLutSettings
    {
        public double XfPercent { get; set; }

        public double YfPercent { get; set; }

        public double XsPercent { get; set; }

        public double YsPercent { get; set; }

        public double LeftShoulder { get; set; }

        public double RightShoulder { get; set; }
    }
}
