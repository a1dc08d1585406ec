/*
 * Marker interface for report elements; it declares no members.
 */
namespace Lanviza.Services.Reports
{
    public interface IReportElement
    {
    }
}
