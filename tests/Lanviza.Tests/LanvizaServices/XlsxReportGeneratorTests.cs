/*
 * Tests write report pages into an XLSX workbook held in memory. Each page becomes a sheet named
 * by its title, with a paragraph taking one row and each table row the rows after it. A grid
 * element makes Write throw. The workbook is read back with the Open XML SDK to check sheet names,
 * column width and cell texts.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Lanviza.Services;
using Lanviza.Services.Reports;
using Xunit;
using Cell = DocumentFormat.OpenXml.Spreadsheet.Cell;
using Page = Lanviza.Services.Reports.Page;
using Paragraph = Lanviza.Services.Reports.Paragraph;
using Row = Lanviza.Services.Reports.Row;
using Table = Lanviza.Services.Reports.Table;

namespace Lanviza.Tests.LanvizaServices
{
    public class XlsxReportGeneratorTests
    {
        [Fact]
        public async Task EachPageBecomesASheetOfParagraphAndTableRows()
        {
            // The workbook is written into memory, so no file needs cleaning up.
            var stream = new MemoryStream();

            await new XlsxReportGenerator().Write(stream,
                new Page(PageFormat.A4Portrait, "Totals",
                    new Paragraph("Shots"), new Table(2, new HeaderRow("User", "Count"), new Row("ann", "12"))),
                new Page(PageFormat.A4Portrait, "Rejected", new Paragraph("none")));

            // ToArray copies all bytes regardless of position and works even on a closed stream;
            // the copy is opened read-only.
            using (var document = SpreadsheetDocument.Open(new MemoryStream(stream.ToArray()), false))
            {
                var workbook = document.WorkbookPart;
                var sheets = workbook.Workbook.Sheets.Elements<Sheet>().ToArray();
                // Sheet names come from the page titles, in page order.
                Assert.Equal(new[] { "Totals", "Rejected" }, sheets.Select(s => s.Name.Value));

                var first = ((WorksheetPart)workbook.GetPartById(sheets[0].Id)).Worksheet;
                // A single Column element of width 28 is written although the table has two
                // columns.
                Assert.Equal(28, first.GetFirstChild<DocumentFormat.OpenXml.Spreadsheet.Columns>().Elements<Column>().Single().Width.Value);
                var cells = first.GetFirstChild<SheetData>().Elements<DocumentFormat.OpenXml.Spreadsheet.Row>()
                    .SelectMany(r => r.Elements<Cell>())
                    .ToDictionary(c => c.CellReference.Value, c => c.InnerText);
                // The paragraph fills A1; the header row is row 2 and the data row is row 3, each
                // in columns A and B.
                Assert.Equal(new[] { "A1", "A2", "B2", "A3", "B3" }, cells.Keys);
                Assert.Equal(new[] { "Shots", "User", "Count", "ann", "12" }, cells.Values);
            }
        }

        [Fact]
        public async Task AnElementItCannotWriteThrows()
        {
            var page = new Page(new Grid(new Paragraph("a")));

            // Grid is not handled by this generator; it fails with NotImplementedException.
            await Assert.ThrowsAsync<NotImplementedException>(() => new XlsxReportGenerator().Write(new MemoryStream(), page));
        }
    }
}
