/*
 * Renders a WPF element to a 96-DPI Pbgra32 bitmap and returns it through ToFrozen. The async
 * overload creates and renders the element on the given dispatcher's thread, which is the thread
 * WPF requires for element access.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using Lanviza.Common.Helpers;

namespace Lanviza.Common.Utils
{
    public static class VisualRenderer
    {
        public static FrozenBitmapSource RenderControl(FrameworkElement element, int width = 0, int height = 0)
        {
            // If either size is not positive, both come from the element's Width and Height, so
            // (200, 0) uses the element's own size.
            if (width <= 0 || height <= 0)
            {
                width = (int)element.Width;
                height = (int)element.Height;
            }

            RenderTargetBitmap bitmap = new RenderTargetBitmap(width, height, 96, 96, System.Windows.Media.PixelFormats.Pbgra32);
            // Arrange and UpdateLayout run before Render so that the element is laid out at the
            // bitmap size.
            element.Arrange(new Rect(0, 0, width, height));
            element.UpdateLayout();
            bitmap.Render(element);

            return bitmap.ToFrozen();
        }

        public static async Task<FrozenBitmapSource> RenderControl(System.Windows.Threading.Dispatcher dispatcher, System.Func<FrameworkElement> elementSource, int w = 0, int h = 0)
        {
            return await dispatcher.InvokeAsync(() => RenderControl(elementSource(), w, h));
        }
    }
}
