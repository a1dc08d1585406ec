/*
 * Reads a CSV file as one table, or an XLSX file as several.
 */
using System.Collections.Generic;

namespace Lanviza.Services
{
    public interface ITableReader
    {
        ITable GetCsvTable(string filePath);

        IEnumerable<ITable> GetXlsxTables(string filePath);
    }
}
