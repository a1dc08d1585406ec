/*
 * Construction wires the image's size changes to the fit logic and refits whenever the Source
 * dependency property gets a new non-null image.
 */
using System.Windows;

namespace Lanviza.UI.Controls
{
    public partial class ImageViewerControl
    {
        public ImageViewerControl()
        {
            InitializeComponent();
            Common.Extensions.MouseTouchDevice.Subscribe(Image);
            Image.SizeChanged += OnImageSizeChanged;
        }

        /// <summary>
        /// Refits only for a non-null value; clearing Source leaves the zoom unchanged.
        /// </summary>
        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d != null && e.NewValue != null)
                ((ImageViewerControl)d).UpdateZoom();
        }
    }
}
