/*
 * Report page formats: A4 in portrait or in landscape.
 */
namespace Lanviza.Services.Reports
{
    public enum PageFormat
    {
        A4Portrait,
        A4Landscape
    }
}
