/*
 * Writes report pages to an XLSX workbook, one worksheet per page. Every Write overload ends in
 * the stream overload. That overload creates the workbook, adds a worksheet part per page, links
 * it to a Sheet entry and fills its rows through AddPage. Within a page, paragraphs and table rows
 * go top to bottom on consecutive rows, and table cells go left to right from column A.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace Lanviza.Services
{
    public class XlsxReportGenerator : Reports.IXlsxGenerator
    {
        /// <summary>
        /// Column letters by zero-based cell position: cell 0 is A and cell 2 is C.
        /// </summary>
        private const string ALPHABET = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";

        public Task Write(Stream stream, params Reports.Page[] pages)
        {
            return Write(stream, pages.AsEnumerable());
        }

        public Task Write(string filePath, params Reports.Page[] pages)
        {
            return Write(filePath, pages.AsEnumerable());
        }

        public async Task Write(string filePath, IEnumerable<Reports.Page> pages)
        {
            // The file stream is disposed only after the workbook has been fully written into it.
            using (var stream = File.Create(filePath))
                await Write(stream, pages);
        }

        public async Task Write(Stream stream, IEnumerable<Reports.Page> pages)
        {
            // Disposing the document saves the package to the stream, so the content is complete
            // only after this block closes.
            using (SpreadsheetDocument document = SpreadsheetDocument.Create(stream, SpreadsheetDocumentType.Workbook))
            {
                var workbookPart = document.AddWorkbookPart();
                workbookPart.Workbook = new Workbook();

                var sheets = workbookPart.Workbook.AppendChild(new Sheets());

                // SheetId starts at 1 and rises by one per page, so the third page gets SheetId 3.
                uint i = 1;

                foreach (var page in pages)
                {
                    WorksheetPart worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
                    // Only column A is widened, to 28; the other columns keep the default width.
                    worksheetPart.Worksheet = new Worksheet(
                        new Columns(new Column
                        {
                            CustomWidth = true,
                            Min = 1, Max = 1,
                            Width = 28
                        }),
                        new SheetData());

                    // This relationship id ties the Sheet entry to its worksheet part; without it,
                    // the workbook cannot locate the sheet's data.
                    var relationId = workbookPart.GetIdOfPart(worksheetPart);

                    var sheet = new Sheet()
                    {
                        Name = page.Name,
                        SheetId = i,
                        Id = relationId
                    };

                    sheets.Append(sheet);

                    AddPage(worksheetPart.Worksheet.GetFirstChild<SheetData>(), page);

                    i++;
                    // Yields between pages, so the rest of the build continues asynchronously
                    // instead of running to the end synchronously.
                    await Task.Yield();
                }
            }
        }

        private static Cell GetTextCell(string header, uint index, string text)
        {
            // Inline strings keep the text in the cell itself, so no shared string table part is
            // needed. The reference joins the column letter and the row, so "B" and 3 give "B3".
            return new Cell(new InlineString(new Text(text))) { DataType = CellValues.InlineString, CellReference = header + index };
        }

        private static Cell GetNumberCell(string header, uint index, int number)
        {
            return new Cell(new CellValue(number)) { CellReference = header + index };
        }

        private static Cell GetNumberCell(string header, uint index, double number)
        {
            return new Cell(new CellValue(number)) { CellReference = header + index };
        }

        private static Row GetRow(uint index, IEnumerable<OpenXmlElement> elements)
        {
            return new Row(elements) { RowIndex = index };
        }

        private static Row GetRow(uint index, params OpenXmlElement[] elements)
        {
            return new Row(elements) { RowIndex = index };
        }

        private void AddPage(SheetData sheet, Reports.Page page)
        {
            // One row counter spans all elements, so rows stay consecutive: a paragraph followed
            // by a two-row table fills rows 1, 2 and 3.
            uint i = 1;
            
            foreach (var element in page.Elements)
            {
                switch (element)
                {
                    case Reports.Paragraph p:
                        var row = GetRow(i, GetTextCell("A", i, p.Content));
                        sheet.AppendChild(row);

                        i++;

                        break;
                    case Reports.Table t:
                        foreach (var r in t.Rows)
                        {
                            // Each cell must hold exactly one paragraph, because Single throws on
                            // none or several. Its text goes into the column lettered by the
                            // cell's position.
                            var tableRow = GetRow(i, r.Cells.Select((c, j) => GetTextCell(ALPHABET[j].ToString(), i, c.Elements.OfType<Reports.Paragraph>().Single().Content)));
                            sheet.AppendChild(tableRow);
                            i++;
                        }
                        break;
                    default:
                        // Any element that is neither a paragraph nor a table stops the write with
                        // an exception.
                        throw new NotImplementedException(element.ToString());
                }
            }
        }
    }
}
