/*
 * Draws a lookup table as a one-pixel-high horizontal grayscale strip stretched over the control.
 * The strip is rebuilt when the LUT property is replaced, when an observable LUT raises
 * CollectionChanged, when the render size changes, and when rendering finds the cached bitmap
 * missing or of the wrong width. The bitmap and its pixel array are kept between builds and are
 * reused while the width stays the same.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Lanviza.Controls
{
    public class LUTView : FrameworkElement
    {
        /// <summary>
        /// AffectsRender redraws the control on any new LUT, and the callback rebuilds the strip
        /// and moves the collection subscription from the old list to the new one.
        /// </summary>
        public static readonly DependencyProperty LUTProperty = DependencyProperty.Register(
            nameof(LUT), typeof(IReadOnlyList<ushort>), typeof(LUTView),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, OnLUTChanged)
        );

        public IReadOnlyList<ushort> LUT
        {
            get => (IReadOnlyList<ushort>)GetValue(LUTProperty);
            set => SetValue(LUTProperty, value);
        }

        private static void OnLUTChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ((LUTView)o).SetLut(e.OldValue as IReadOnlyList<ushort>, e.NewValue as IReadOnlyList<ushort>);
        }

        private void SetLut(IReadOnlyList<ushort> oldLut, IReadOnlyList<ushort> newLut)
        {
            // The control listens for in-place edits only when the list implements
            // INotifyCollectionChanged; other lists are read again only on resize or when the
            // property is replaced.
            if (oldLut is INotifyCollectionChanged oldCollection)
            {
                oldCollection.CollectionChanged -= OnLutChanged;
            }
            if (newLut is INotifyCollectionChanged newCollection)
            {
                newCollection.CollectionChanged += OnLutChanged;
            }
            GenerateGradientImage(newLut);
        }

        private void OnLutChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            GenerateGradientImage(sender as IReadOnlyList<ushort>);
        }

        private void GenerateGradientImage(IReadOnlyList<ushort> lut)
        {
            if (lut == null)
            {
                _gradientImage = null;
                return;
            }
            // Width is capped at ushort.MaxValue columns; below two columns nothing is rebuilt.
            var width = Math.Min(ushort.MaxValue, (int)RenderSize.Width);
            if (width < 2)
            {
                return;
            }

            // Columns sample the LUT at evenly spaced indices across 0..ushort.MaxValue, so the
            // list must be long enough for those indices; for width 4, step is 16383.75 and the
            // indices are 0, 16383, 32767 and 49151.
            double step = (double)ushort.MaxValue / width;
            // The array is reallocated only when the width changes and is otherwise overwritten in
            // place.
            if (_pixels.Length != width)
            {
                _pixels = Enumerable.Range(0, width).Select(i => lut[(int)(step * i)]).ToArray();
            }
            else
            {
                for (var i = 0; i < width; i++)
                {
                    _pixels[i] = lut[(int)(step * i)];
                }
            }

            // Gray16 uses two bytes per pixel, so a single row has a stride of width * 2; the
            // bitmap is reused when its width still matches.
            if (_gradientImage != null && _gradientImage.PixelWidth == width)
            {
                _gradientImage.WritePixels(new Int32Rect(0, 0, width, 1), _pixels, width * 2, 0);
            }
            else
            {
                var image = new WriteableBitmap(width, 1, 96, 96, PixelFormats.Gray16, null);
                image.WritePixels(new Int32Rect(0, 0, width, 1), _pixels, width * 2, 0);
                _gradientImage = image;
            }
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            GenerateGradientImage(LUT);
        }

        private WriteableBitmap _gradientImage;
        private ushort[] _pixels = Array.Empty<ushort>();
        protected override void OnRender(DrawingContext drawingContext)
        {
            // The bitmap is rebuilt here if the width no longer matches the control, so the strip
            // keeps one column per pixel.
            if (_gradientImage == null || _gradientImage.PixelWidth != RenderSize.Width)
            {
                GenerateGradientImage(LUT);
            }

            if (_gradientImage != null)
            {
                drawingContext.DrawImage(_gradientImage, new Rect(RenderSize));
            }
        }
    }
}
