/*
 * Vertical alignment for report content: top, center or bottom.
 */
namespace Lanviza.Services.Reports
{
    public enum VerticalAlignment
    {
        Top,
        Center,
        Bottom
    }
}
