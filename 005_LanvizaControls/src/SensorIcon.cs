/*
 * Declares a look-less control with four plain properties and no logic of its own: IsWireless,
 * IsReady and IsDental, each false by default, and Label, which defaults to "1". The static
 * constructor overrides DefaultStyleKey, so WPF looks up the default theme style keyed by
 * SensorIcon's own type rather than by Control. None of the properties has a change callback, so
 * any visual response to them comes from that style and its template.
 */
using System.Windows;
using System.Windows.Controls;

namespace Lanviza.Controls
{
    public class SensorIcon : Control
    {
        public static readonly DependencyProperty IsWirelessProperty = DependencyProperty.Register(
            nameof(IsWireless), typeof(bool), 
            typeof(SensorIcon), new PropertyMetadata(false)
        );

        public bool IsWireless
        {
            get => (bool) GetValue(IsWirelessProperty);
            set => SetValue(IsWirelessProperty, value);
        }

        public static readonly DependencyProperty IsReadyProperty = DependencyProperty.Register(
            nameof(IsReady), typeof(bool),
            typeof(SensorIcon), new PropertyMetadata(false)
        );

        public bool IsReady
        {
            get => (bool) GetValue(IsReadyProperty);
            set => SetValue(IsReadyProperty, value);
        }

        public static readonly DependencyProperty IsDentalProperty = DependencyProperty.Register(
            nameof(IsDental), typeof(bool),
            typeof(SensorIcon), new PropertyMetadata(false)
        );

        public bool IsDental
        {
            get => (bool)GetValue(IsDentalProperty);
            set => SetValue(IsDentalProperty, value);
        }

        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(
            nameof(Label), typeof(string),
            typeof(SensorIcon), new PropertyMetadata("1")
        );

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        static SensorIcon()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SensorIcon), new FrameworkPropertyMetadata(typeof(SensorIcon)));
        }
    }
}
