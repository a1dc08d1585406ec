/*
 * Tests read CSV files and XLSX workbooks into tables of named, indexed, typed columns. They check
 * how column types are inferred and how values are read as text or as a given type. The XLSX tests
 * build workbooks in place with the Open XML SDK: a sheet needs a worksheet part plus a Sheets
 * entry linking to it. One temp file per test instance is written, read and then deleted.
 */
using System;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Lanviza.Services;
using Xunit;

namespace Lanviza.Tests.LanvizaServices
{
    /// <summary>
    /// xUnit creates a new instance for each test and disposes it afterwards, so each test gets a
    /// fresh temp path.
    /// </summary>
    public class TableReaderTests : IDisposable
    {
        /// <summary>
        /// GetTempFileName creates an empty file; the tests overwrite it.
        /// </summary>
        private readonly string _path = Path.GetTempFileName();

        public void Dispose() => File.Delete(_path);

        /// <summary>
        /// A shared-string cell stores an index into the workbook's shared string table, not the
        /// text itself.
        /// </summary>
        private static Cell Shared(string reference, int index) =>
            new Cell(new CellValue(index)) { CellReference = reference, DataType = CellValues.SharedString };

        /// <summary>
        /// A null type leaves DataType unset, which spreadsheet readers treat as a number or plain
        /// value.
        /// </summary>
        private static Cell Typed(string reference, string value, CellValues? type) =>
            new Cell(new CellValue(value)) { CellReference = reference, DataType = type.HasValue ? new EnumValue<CellValues>(type.Value) : null };

        /// <summary>
        /// The workbook part owns the new worksheet part, and the Sheet entry reaches it through
        /// its relationship id. SheetId counts from 1, so the two sheets below get 1 and 2.
        /// </summary>
        private static void AddSheet(WorkbookPart workbook, Sheets sheets, string name, params Row[] rows)
        {
            var part = workbook.AddNewPart<WorksheetPart>();
            part.Worksheet = new Worksheet(new SheetData(rows));
            sheets.Append(new Sheet { Name = name, SheetId = (uint)sheets.Count() + 1, Id = workbook.GetIdOfPart(part) });
        }

        [Fact]
        public void ReadsCsvColumnsAndValues()
        {
            File.WriteAllText(_path, "Code,Amount,Note\nC1,2.5,first\nC2,4,second\n");

            var table = new TableReader().GetCsvTable(_path);

            Assert.Equal(new[] { "Code", "Amount", "Note" }, table.Columns.Select(c => c.Name.Name));
            var amount = table.Columns.ElementAt(1);
            // Index is zero-based: Amount, the second header, is 1.
            Assert.Equal(1, amount.Index);
            // 2.5 and 4 both parse as numbers, so the CSV column is typed float.
            Assert.Equal(typeof(float), amount.DataType);
            Assert.Equal(new[] { 2.5f, 4f }, table.GetValues<float>(amount));
            // The non-generic GetValues returns the cells as strings.
            Assert.Equal(new[] { "C1", "C2" }, table.GetValues(table.Columns.First()));
        }

        [Fact]
        public void ReadsEachXlsxSheetWithDataAsATable()
        {
            using (var document = SpreadsheetDocument.Create(_path, SpreadsheetDocumentType.Workbook))
            {
                var workbook = document.AddWorkbookPart();
                workbook.Workbook = new Workbook();
                var strings = workbook.AddNewPart<SharedStringTablePart>();
                // Shared string indexes: 0 is Code, 1 Amount, 2 C1, 3 C2.
                strings.SharedStringTable = new SharedStringTable(
                    new[] { "Code", "Amount", "C1", "C2" }.Select(s => new SharedStringItem(new Text(s))));
                var sheets = workbook.Workbook.AppendChild(new Sheets());

                // D1 holds an inline-string header with no values under it, and the assertions
                // show it yields no column. C2 has no type and is still read as the text "first".
                AddSheet(workbook, sheets, "Codes",
                    new Row(Shared("A1", 0), Shared("B1", 1), Typed("C1", "Note", CellValues.String),
                        new Cell(new InlineString(new Text("Inline"))) { CellReference = "D1", DataType = CellValues.InlineString }),
                    new Row(Shared("A2", 2), Typed("B2", "2.5", CellValues.Number), Typed("C2", "first", null)),
                    new Row(Shared("A3", 3), Typed("B3", "4", CellValues.Number), Typed("C3", "second", CellValues.String)));
                // A sheet with a header and no data rows produces no table, which is why Single
                // succeeds.
                AddSheet(workbook, sheets, "Header only", new Row(Shared("A1", 0)));
            }

            var table = new TableReader().GetXlsxTables(_path).Single();

            Assert.Equal(new[] { "Code", "Amount", "Note" }, table.Columns.Select(c => c.Name.Name));
            // XLSX numbers become decimal, unlike the float inferred from the CSV.
            Assert.Equal(new[] { typeof(string), typeof(decimal), typeof(string) }, table.Columns.Select(c => c.DataType));
            Assert.Equal(new[] { "C1", "C2" }, table.GetValues(table.Columns.ElementAt(0)));
            Assert.Equal(new[] { 2.5m, 4m }, table.GetValues<decimal>(table.Columns.ElementAt(1)));
            Assert.Equal(new[] { "first", "second" }, table.GetValues(table.Columns.ElementAt(2)));
        }

        [Fact]
        public void ReadsAnXlsxColumnOfNumbersAndTextAsTextAndSkipsCellsWithoutHeader()
        {
            using (var document = SpreadsheetDocument.Create(_path, SpreadsheetDocumentType.Workbook))
            {
                var workbook = document.AddWorkbookPart();
                workbook.Workbook = new Workbook();
                var sheets = workbook.Workbook.AppendChild(new Sheets());

                // B2 has no header above it and is skipped. Column A mixes numbers and text.
                AddSheet(workbook, sheets, "Codes",
                    new Row(Typed("A1", "Code", CellValues.String)),
                    new Row(Typed("A2", "2.50", CellValues.Number), Typed("B2", "note", CellValues.String)),
                    new Row(Typed("A3", "C3", CellValues.String)),
                    new Row(Typed("A4", "4", CellValues.Number)));
            }

            var table = new TableReader().GetXlsxTables(_path).Single();

            Assert.Equal(typeof(string), table.Columns.Single().DataType);
            // The mixed column keeps each cell as written: "2.50" stays text, not 2.5.
            Assert.Equal(new[] { "2.50", "C3", "4" }, table.GetValues(table.Columns.Single()));
        }
    }
}
