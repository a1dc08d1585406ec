/*
 * Tests check how the PDF report generator turns pages of paragraphs, tables and grids into a
 * MigraDoc document and a rendered PDF. `Generate` returns the document model, whose section
 * elements the tests inspect. `Render` lays the pages out and reports a page count. `Write` saves
 * the PDF to a path. `ComputeLengths` is the arithmetic that splits an available length among
 * fixed, factor and auto-weighted entries. The static constructor installs a font resolver before
 * any test lays out text.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Lanviza.Services.Reports;
using MigraDoc.DocumentObjectModel;
using PdfSharp.Fonts;
using PdfSharp.Pdf.IO;
using PdfSharp.Snippets.Font;
using Xunit;
using Paragraph = Lanviza.Services.Reports.Paragraph;
using MigraParagraph = MigraDoc.DocumentObjectModel.Paragraph;
using MigraTable = MigraDoc.DocumentObjectModel.Tables.Table;
using Table = Lanviza.Services.Reports.Table;
using Image = Lanviza.Services.Reports.Image;
using PageFormat = Lanviza.Services.Reports.PageFormat;

namespace Lanviza.Tests.LanvizaServices
{
    /// <summary>
    /// Each test builds its own pages, so no test depends on another's state.
    /// </summary>
    public class PdfSharpReportGeneratorTests
    {
        // A 4x2 red PNG.
        private static readonly byte[] Png = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAQAAAACCAIAAADwyuo0AAAAEElEQVR4nGM4YWQERwzIHAB+qglhzEG8IAAAAABJRU5ErkJggg==");

        /// <summary>
        /// A static constructor runs once, before the class is first used; the null check keeps any
        /// resolver already placed in the process-wide setting.
        /// </summary>
        static PdfSharpReportGeneratorTests()
        {
            // PDFsharp finds no fonts by itself on Linux; a caller sets a resolver once.
            if (GlobalFontSettings.FontResolver == null)
                GlobalFontSettings.FontResolver = new FailsafeFontResolver();
        }

        /// <summary>
        /// Shared by the PDF-writing and model tests: a landscape page with a right-aligned title
        /// and a two-column table. The widths 0.25 and 0.75 are fractions of the usable width. It
        /// has a header row, a plain row, and a row whose second cell is given as a (text,
        /// alignment) pair.
        /// </summary>
        private static Page TablePage() => new Page(PageFormat.A4Landscape,
            new Paragraph("Daily report", HorizontalAlignment.Right),
            new Table(new[] { 0.25, 0.75 }, new HeaderRow("User", "Shots"),
                new Row("ann", "12"),
                new Row(new Cell("total", verticalAlignment: VerticalAlignment.Bottom), ("12", HorizontalAlignment.Justified))));

        /// <summary>
        /// The temp file exists as soon as it is named and is deleted in the finally block even
        /// when an assertion fails.
        /// </summary>
        [Fact]
        public async Task WritesParagraphTableAndGridPagesToPdf()
        {
            var path = Path.GetTempFileName();
            try
            {
                // Two auto rows weighted 1 and 3 in one relative column; each tuple is (row,
                // column, element), so the caption sits above the image.
                var grid = new Grid(new Rows((1, LengthType.Auto), (3, LengthType.Auto)), new Columns((1, LengthType.Relative)),
                    (0, 0, new Paragraph("Chest", HorizontalAlignment.Center)),
                    (1, 0, new Image(Png, 4, 2)));

                // The second page gives no format, and the assertions below show the default is
                // portrait.
                await new PdfSharpReportGenerator().Write(path, TablePage(), new Page(grid));

                // Import mode is enough to read the page count and sizes without changing the
                // file.
                using (var pdf = PdfReader.Open(path, PdfDocumentOpenMode.Import))
                {
                    Assert.Equal(2, pdf.PageCount);
                    // A landscape page is wider than tall, so the orientation check needs no exact
                    // sizes.
                    Assert.True(pdf.Pages[0].Width.Point > pdf.Pages[0].Height.Point);
                    Assert.True(pdf.Pages[1].Width.Point < pdf.Pages[1].Height.Point);
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ElementsKeepTheirTextAlignmentAndWidths()
        {
            var section = PdfSharpReportGenerator.Generate(new[] { TablePage() }).Sections[0];

            var paragraph = (MigraParagraph)section.Elements[0];
            Assert.Equal(ParagraphAlignment.Right, paragraph.Format.Alignment);

            // A4 landscape less 2.5 cm margins is 24.7 cm wide.
            var table = (MigraTable)section.Elements[1];
            // The fractions become absolute widths: 24.7 × 0.25 = 6.175 cm and 24.7 × 0.75 =
            // 18.525 cm, compared to three decimals.
            Assert.Equal(24.7 * 0.25, table.Columns[0].Width.Centimeter, 3);
            Assert.Equal(24.7 * 0.75, table.Columns[1].Width.Centimeter, 3);
            // The header row is marked as a heading, so MigraDoc repeats it when the table runs
            // onto another page, and it is set in bold.
            Assert.True(table.Rows[0].HeadingFormat);
            Assert.True(table.Rows[0].Format.Font.Bold);
            // HeaderRow was given no alignment, so centred is the generator's own choice for
            // header cells.
            Assert.Equal(ParagraphAlignment.Center, ((MigraParagraph)table.Rows[0].Cells[0].Elements[0]).Format.Alignment);
            // Only the header row is a heading; data rows keep the default.
            Assert.False(table.Rows[1].HeadingFormat);
            Assert.Equal(MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom, table.Rows[2].Cells[0].VerticalAlignment);
            // The report type's Justified maps to MigraDoc's Justify.
            Assert.Equal(ParagraphAlignment.Justify, ((MigraParagraph)table.Rows[2].Cells[1].Elements[0]).Format.Alignment);
        }

        [Fact]
        public void ARelativeGridCellFillsThePage()
        {
            // A grid built from a lone paragraph becomes a one-cell table sized to the whole
            // content area.
            var section = PdfSharpReportGenerator.Generate(new[] { new Page(new Grid(new Paragraph("Only"))) }).Sections[0];

            // A4 portrait less its margins: 21 - 2 * 2.5 by 29.7 - 2.5 - 2 cm.
            var table = (MigraTable)section.Elements[0];
            Assert.Equal(16, table.Columns[0].Width.Centimeter, 3);
            Assert.Equal(25.2, table.Rows[0].Height.Centimeter, 3);
        }

        [Fact]
        public void AGridFillingALandscapePageStaysOnIt()
        {
            var grid = new Grid(new Rows((1, LengthType.Auto), (1, LengthType.Auto)), new Columns((1, LengthType.Auto)),
                (0, 0, new Paragraph("top")), (1, 0, new Paragraph("bottom")));

            // Two auto rows sharing all of a landscape page must not spill a second page during
            // layout.
            Assert.Equal(1, PdfSharpReportGenerator.Render(new Page(PageFormat.A4Landscape, grid)).PageCount);
        }

        [Fact]
        public void AGridParagraphWithoutContentRenders()
        {
            var grid = new Grid(new Rows((1, LengthType.Auto), (1, LengthType.Auto)), new Columns((1, LengthType.Auto)),
                (0, 0, new Paragraph(null)), (1, 0, new Paragraph("bottom")));

            // A paragraph with null text still lays out, and the page count stays one.
            Assert.Equal(1, PdfSharpReportGenerator.Render(new Page(grid)).PageCount);
        }

        [Fact]
        public void LengthsSizeFixedAndFactorFirstAndShareTheRestByAuto()
        {
            // The entries take 3 for the fixed one and 3 for the factor one, leaving 20 − 6 = 14.
            // The auto weights 1 and 3 split that as 3.5 and 10.5.
            var lengths = PdfSharpReportGenerator.ComputeLengths(20,
                new[] { (1, 4d), (1, 6d), (0, 100d) },
                new[] { (3d, LengthType.Fixed), (0.5, LengthType.Factor), (1d, LengthType.Auto), (3d, LengthType.Auto) });

            Assert.Equal(new[] { 3d, 3d, 3.5, 10.5 }, lengths);

            // When the fixed entry (3) exceeds the available length (2), the auto entry gets 0
            // rather than a negative length.
            var overfull = PdfSharpReportGenerator.ComputeLengths(2, new (int, double)[0],
                new[] { (3d, LengthType.Fixed), (1d, LengthType.Auto) });

            Assert.Equal(new[] { 3d, 0d }, overfull);
        }

        [Fact]
        public void UnsupportedLayoutsThrow()
        {
            // A grid must be alone on its page; here a paragraph follows it.
            var gridAndParagraph = new Page(new Grid(new Paragraph("a")), new Paragraph("b"));
            // A table placed inside a table cell.
            var nested = new Page(new Table(1, new Row(new Cell(new Table(1, new Row("x"))))));

            Assert.Throws<NotSupportedException>(() => PdfSharpReportGenerator.Generate(new[] { gridAndParagraph }));
            Assert.Throws<NotSupportedException>(() => PdfSharpReportGenerator.Generate(new[] { nested }));
        }

        [Fact]
        public void AnEmptyTableAddsNothing()
        {
            // A table declared with zero columns produces no element at all, even though it has a
            // row.
            var section = PdfSharpReportGenerator.Generate(new[] { new Page(new Table(0, new Row("x"))) }).Sections[0];

            Assert.Empty(section.Elements);
        }
    }
}
