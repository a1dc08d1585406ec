/*
 * Declares a templated loading indicator whose only state is the IsStarted flag; the static
 * constructor makes it use the template registered for this type.
 */
using System.Windows;
using System.Windows.Controls;

namespace Lanviza.Controls
{
    public class DotsLoadingIndicator : Control
    {
        /// <summary>
        /// Defaults to true; nothing in this class reads it.
        /// </summary>
        public static readonly DependencyProperty IsStartedProperty = DependencyProperty.Register(
            "IsStarted",
            typeof(bool),
            typeof(DotsLoadingIndicator),
            new PropertyMetadata(true));

        static DotsLoadingIndicator()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(DotsLoadingIndicator),
                new FrameworkPropertyMetadata(typeof(DotsLoadingIndicator)));
        }

        public bool IsStarted
        {
            get { return (bool) GetValue(IsStartedProperty); }
            set { SetValue(IsStartedProperty, value); }
        }
    }
}
