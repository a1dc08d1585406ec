using System.Windows.Controls;

namespace Lanviza.Common.Extensions
{
    /// <summary>
    /// A button that shows a bitmap as its content.
    /// </summary>
    public class BitmapButton : Button
    {
    }
}
