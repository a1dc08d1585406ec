/*
 * Loads files into ITable wrappers. A CSV file gives one DataFrame-backed table, and an XLSX file
 * gives one table per DataFrame from XlsxTableExtractor.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Data.Analysis;

namespace Lanviza.Services
{
    public class TableReader : ITableReader
    {
        public ITable GetCsvTable(string filePath)
        {
            return new DataTable(DataFrame.LoadCsv(filePath));
        }

        public IEnumerable<ITable> GetXlsxTables(string filePath)
        {
            // Wrapping is deferred until the result is enumerated, and each enumeration creates
            // new DataTable instances.
            return XlsxTableExtractor.GetTables(filePath).Select(t => new DataTable(t));
        }
    }
}
