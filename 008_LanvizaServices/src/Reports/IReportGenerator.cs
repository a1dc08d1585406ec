/*
 * Writes report pages to a file path or a stream, taking the pages as an array or a sequence.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Lanviza.Services.Reports
{
    public interface IReportGenerator
    {
        Task Write(string filePath, params Page[] pages);

        Task Write(Stream stream, params Page[] pages);

        Task Write(string filePath, IEnumerable<Page> pages);

        Task Write(Stream stream, IEnumerable<Page> pages);
    }
}
