/*
 * Turns each worksheet of an .xlsx workbook into a DataFrame, reading a sheet's first row as
 * headers and its other rows as data. The file-path overload opens the package read-only and
 * passes its WorkbookPart to the lazy overload. That overload calls GetTable for every SheetData
 * block and drops tables with no rows. GetTable takes header names from GetColumns and fills one
 * typed column per header, widening it to text when a text cell arrives; GetSharedString resolves
 * shared-string cells in both header and data rows.
 */
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Microsoft.Data.Analysis;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Lanviza.Services
{
    public static class XlsxTableExtractor
    {
        public static IEnumerable<DataFrame> GetTables(string filePath)
        {
            using (SpreadsheetDocument spreadsheetDocument = SpreadsheetDocument.Open(filePath, false))
            {
                var tables = GetTables(spreadsheetDocument.WorkbookPart);
                // ToArray must run before the using block ends: the other overload is a lazy
                // iterator, so an unmaterialised result would read the document after it is
                // disposed.
                return tables.ToArray();
            }
        }

        public static IEnumerable<DataFrame> GetTables(WorkbookPart workbook)
        {
            // Each SheetData element of each worksheet part yields at most one table; sheets with
            // under two rows come back from GetTable as empty frames and the row-count check drops
            // them.
            foreach (WorksheetPart worksheetPart in workbook.WorksheetParts)
            {
                foreach (SheetData sheetData in worksheetPart.Worksheet.Elements<SheetData>())
                {
                    var table = GetTable(sheetData, workbook);
                    if (table.Rows.Count != 0)
                        yield return table;
                }
            }

        }

        private static string GetSharedString(Cell cell, WorkbookPart workbook)
        {
            int sharedStringIndex;
            // The cell value holds an index into the workbook's shared string table; a missing or
            // non-integer value gives null.
            if ((cell.CellValue != null) && cell.CellValue.TryGetInt(out sharedStringIndex))
            {
                var sharedString = workbook.SharedStringTablePart.SharedStringTable.Elements<SharedStringItem>().ElementAt(sharedStringIndex);
                // A plain item keeps its string in one Text child; when that is absent, InnerText
                // gathers the text of its children, such as rich-text runs.
                if (sharedString.Text != null)
                    return sharedString.Text.Text;
                else if (sharedString.InnerText != null)
                    return sharedString.InnerText;
                else if (sharedString.InnerXml != null)
                    return sharedString.InnerXml;
            }
            return null;
        }

        private static IEnumerable<XlsxTableColumn> GetColumns(Row row, WorkbookPart workbook)
        {
            foreach (var cell in row.Elements<Cell>())
            {
                string value = null;
                // Only shared-string, string-typed and untyped cells give a header name; cells
                // typed as number, date or anything else are skipped, as are blank or
                // whitespace-only names.
                if (cell.DataType != null)
                {
                    if (cell.DataType.Value == CellValues.SharedString)
                        value = GetSharedString(cell, workbook);
                    else if (cell.DataType.Value == CellValues.String)
                        value = cell.CellValue?.Text ?? cell.CellValue?.InnerText;
                }
                else
                {
                    value = cell.CellValue?.Text ?? cell.CellValue?.InnerText;
                }

                if (value != null && !string.IsNullOrWhiteSpace(value))
                    yield return new XlsxTableColumn(value, cell.CellReference);
            }
        }

        /// <summary>
        /// Parses a simple excel sheet as a DataFrame.
        /// </summary>
        private static DataFrame GetTable(SheetData sheetData, WorkbookPart workbook)
        {
            var rows = sheetData.Elements<Row>();
            if (rows.Count() < 2)
                return new DataFrame();

            // The first row is the header row,
            // the other rows are data rows.
            int dataRowCount = rows.Count() - 1;
            var columns = GetColumns(rows.First(), workbook).ToArray();
            // Columns are sized to the data row count up front, so a cell missing from a row
            // leaves null at that row's position.
            var dataColumns = new Dictionary<string, DataFrameColumn>();
            // rowIndex counts Row elements after the header, not the sheet's own row numbers, and
            // advances even when every cell of a row was skipped.
            int rowIndex = 0;
            foreach (var row in rows.Skip(1))
            {
                foreach (var cell in row.Elements<Cell>())
                {
                    var tableColumn = XlsxTableColumn.GetColumn(cell.CellReference);
                    // A cell under no header belongs to no column.
                    if (!columns.Any(c => c.Column == tableColumn))
                        continue;
                    // A column's type is set by the first data cell that reaches it: number gives
                    // decimal, date gives DateTime, text gives string. For example, header Price
                    // over a number 5 and then the shared string n/a: the first creates a decimal
                    // column holding 5, the second turns it into a string column holding "5" and
                    // "n/a".
                    if (cell.DataType != null)
                    {
                        switch (cell.DataType.Value)
                        {
                            case CellValues.Number:
                                if (!dataColumns.TryGetValue(tableColumn, out DataFrameColumn dataColumn))
                                {
                                    dataColumn = new DecimalDataFrameColumn(columns.First(c => c.Column == tableColumn).Name, dataRowCount);
                                    dataColumns.Add(tableColumn, dataColumn);
                                }
                                // A number that fails to parse leaves its slot null; a number
                                // landing in a column already turned to text is stored as its raw
                                // text.
                                if (cell.CellValue != null && cell.CellValue.TryGetDecimal(out decimal v))
                                    dataColumn[rowIndex] = dataColumn is StringDataFrameColumn ? (object)cell.CellValue.Text : v;
                                else
                                   continue;
                                break;
                            // A text cell in a decimal or date column replaces it with a string
                            // column; ToStringColumn formats the existing values in the invariant
                            // culture, so decimal 5.5 becomes "5.5" on any machine, and empty
                            // slots stay null.
                            case CellValues.SharedString:
                                if (!dataColumns.TryGetValue(tableColumn, out DataFrameColumn sharedStringColumn))
                                {
                                    sharedStringColumn = new StringDataFrameColumn(columns.First(c => c.Column == tableColumn).Name, dataRowCount);
                                    dataColumns.Add(tableColumn, sharedStringColumn);
                                }
                                else if (!(sharedStringColumn is StringDataFrameColumn))
                                    dataColumns[tableColumn] = sharedStringColumn = ToStringColumn(sharedStringColumn);
                                sharedStringColumn[rowIndex] = GetSharedString(cell, workbook);
                                break;
                            case CellValues.String:
                                if (!dataColumns.TryGetValue(tableColumn, out DataFrameColumn stringColumn))
                                {
                                    stringColumn = new StringDataFrameColumn(columns.First(c => c.Column == tableColumn).Name, dataRowCount);
                                    dataColumns.Add(tableColumn, stringColumn);
                                }
                                else if (!(stringColumn is StringDataFrameColumn))
                                    dataColumns[tableColumn] = stringColumn = ToStringColumn(stringColumn);
                                stringColumn[rowIndex] = cell.CellValue?.Text ?? cell.CellValue?.InnerText;
                                break;
                            case CellValues.Date:
                                if (!dataColumns.TryGetValue(tableColumn, out DataFrameColumn dateColumn))
                                {
                                    dateColumn = new DateTimeDataFrameColumn(columns.First(c => c.Column == tableColumn).Name, dataRowCount);
                                    dataColumns.Add(tableColumn, dateColumn);
                                }
                                // Same rule as for numbers: an unparsable date is skipped, and in
                                // a text column the raw text is kept.
                                if (cell.CellValue != null && cell.CellValue.TryGetDateTime(out var dt))
                                    dateColumn[rowIndex] = dateColumn is StringDataFrameColumn ? (object)cell.CellValue.Text : dt;
                                else
                                    continue;

                                break;
                        }
                    }
                    else
                    {
                        // Cells with no DataType are stored as text, whatever their content.
                        if (!dataColumns.TryGetValue(tableColumn, out DataFrameColumn stringColumn))
                        {
                            stringColumn = new StringDataFrameColumn(columns.First(c => c.Column == tableColumn).Name, dataRowCount);
                            dataColumns.Add(tableColumn, stringColumn);
                        }
                        else if (!(stringColumn is StringDataFrameColumn))
                            dataColumns[tableColumn] = stringColumn = ToStringColumn(stringColumn);
                        stringColumn[rowIndex] = cell.CellValue?.Text ?? cell.CellValue?.InnerText;
                    }
                }
                rowIndex++;
            }

            // Columns follow header order, and a header whose column never received a data cell is
            // left out.
            return new DataFrame(columns.Where(c => dataColumns.ContainsKey(c.Column)).Select(c => dataColumns[c.Column]));
        }

        /// <summary>
        /// A column of numbers or dates that meets a text cell turns into a text column.
        /// </summary>
        private static DataFrameColumn ToStringColumn(DataFrameColumn column) =>
            new StringDataFrameColumn(column.Name, column.Cast<object>().Select(v => (v as IFormattable)?.ToString(null, CultureInfo.InvariantCulture)));
    }
}
