/*
 * Report generator marked for XLSX, adding no members of its own.
 */
namespace Lanviza.Services.Reports
{
    public interface IXlsxGenerator : IReportGenerator
    {
    }
}
