/*
 * Horizontal alignment for reports; Left is explicitly zero, so it is the default.
 */
namespace Lanviza.Services.Reports
{
    public enum HorizontalAlignment
    {
        Left = 0,
        Center,
        Right,
        Justified
    }
}
