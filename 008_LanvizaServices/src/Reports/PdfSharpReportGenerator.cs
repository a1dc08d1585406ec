/*
 * Turns a sequence of report pages into a PDF. Generate builds a MigraDoc document with one
 * section per page and fills it with paragraphs, tables, images or a single grid. Render lays that
 * document out into a PdfDocument, and the Write overloads save it to a path or a stream on a
 * background task. Table columns take their widths as fractions of the content width from
 * GetWidth. A grid first measures each element alone with MeasureElement, then ComputeLengths
 * shares the content width and height among fixed, factor and auto columns and rows before the
 * table is built.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MigraDoc.DocumentObjectModel;
using MigraDoc.DocumentObjectModel.Tables;
using MigraDoc.Rendering;
using PdfSharp.Pdf;

namespace Lanviza.Services.Reports
{
	public class PdfSharpReportGenerator : IReportGenerator
	{
		public Task Write(string filePath, params Page[] pages)
			=> this.Write(filePath, pages.AsEnumerable());

		public Task Write(Stream stream, params Page[] pages)
			=> this.Write(stream, pages.AsEnumerable());

		/// <summary>
		/// The whole render and save runs inside Task.Run, so the stream is written on a pool
		/// thread and must stay open until the returned task completes.
		/// </summary>
		public Task Write(Stream stream, IEnumerable<Page> pages)
			=> Task.Run(() => Render(pages).Save(stream));

		public Task Write(string filePath, IEnumerable<Page> pages)
			=> Task.Run(() => Render(pages).Save(filePath));

		public static PdfDocument Render(params Page[] pages)
			=> Render(pages.AsEnumerable());

		/// <summary>
		/// The renderer is created in Unicode mode and given the generated document. After
		/// RenderDocument has run, its finished PdfDocument is returned.
		/// </summary>
		public static PdfDocument Render(IEnumerable<Page> pages) =>
			new PdfDocumentRenderer(unicode: true)
				{
					Document = Generate(pages)
				}
				.Apply(r => r.RenderDocument())
				.PdfDocument;

		public static Section AddPage(Document document, Page page)
		{
			var section = document.AddSection();

			// The section gets a clone of the document default, so changing its format or
			// orientation leaves other sections untouched. Formats other than the two below keep
			// the cloned defaults.
			section.PageSetup = document.DefaultPageSetup.Clone();

			switch (page.Format)
			{
				case PageFormat.A4Portrait:
					section.PageSetup.PageFormat = MigraDoc.DocumentObjectModel.PageFormat.A4;
					section.PageSetup.Orientation = Orientation.Portrait;
					break;
				case PageFormat.A4Landscape:
					section.PageSetup.PageFormat = MigraDoc.DocumentObjectModel.PageFormat.A4;
					section.PageSetup.Orientation = Orientation.Landscape;
					// MigraDoc 6.2 takes PageWidth as the actual width: turn the cloned portrait size.
					(section.PageSetup.PageWidth, section.PageSetup.PageHeight) = (section.PageSetup.PageHeight, section.PageSetup.PageWidth);
					break;
			}

			return section;
		}

		/// <summary>
		/// Values outside the three named cases are cast by their numeric value rather than
		/// rejected.
		/// </summary>
		private static MigraDoc.DocumentObjectModel.Tables.VerticalAlignment ToVerticalAlignment(VerticalAlignment alignment) =>
			alignment switch
				{
					VerticalAlignment.Top => MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Top,
					VerticalAlignment.Center => MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center,
					VerticalAlignment.Bottom => MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom,
					_ => (MigraDoc.DocumentObjectModel.Tables.VerticalAlignment)alignment
				};
		/// <summary>
		/// As with vertical alignment, unmatched values pass through as a numeric cast.
		/// </summary>
		private static ParagraphAlignment ToParagraphAlignment(HorizontalAlignment alignment) =>
			alignment switch
				{
					HorizontalAlignment.Left => ParagraphAlignment.Left,
					HorizontalAlignment.Center => ParagraphAlignment.Center,
					HorizontalAlignment.Right => ParagraphAlignment.Right,
					HorizontalAlignment.Justified => ParagraphAlignment.Justify,
					_ => (ParagraphAlignment)alignment
				};

		public static MigraDoc.DocumentObjectModel.Tables.Table AddTable(Section section, Table table)
		{
			// An empty table adds nothing to the section, and callers get null instead of a table.
			if (table.IsEmpty)
				return null;

			var migraTable = section.AddTable();

			migraTable.Borders.Color = Colors.Black;
			migraTable.Borders.Width = 0.5;

			var width = GetWidth(section.PageSetup);

			// Each relative width is a fraction of the content width, so 0.25 of 400 gives a
			// 100-unit column in the content width's own unit type.
			foreach (var r in table.RelativeColumnWidths)
				migraTable.AddColumn(new Unit(width * r, width.Type));

			foreach (var row in table.Rows)
			{
				var migraRow = migraTable.AddRow();

				if (row is HeaderRow headerRow)
				{
					// HeadingFormat makes MigraDoc repeat this row at the top of every page the
					// table spans.
					migraRow.HeadingFormat = true;
					migraRow.Format.Font.Bold = true;
				}

				migraRow.BottomPadding = row.BottomPadding;
				migraRow.TopPadding = row.TopPadding;

				// Cells are matched to the table's columns by their position in the row.
				foreach (var (i, cell) in row.Cells.Select((c, i) => (i, c)))
				{
					var migraCell = migraRow.Cells[i];

					migraCell.VerticalAlignment = ToVerticalAlignment(cell.VerticalAlignment);

					foreach (var element in cell.Elements)
						switch (element)
						{
							case Paragraph p:
								// Inside this switch, continue moves on to the cell's next
								// element, so a null paragraph adds nothing.
								if (p.Content == null)
									continue;
								var par = migraCell.AddParagraph(p.Content);

								par.Format.Alignment = ToParagraphAlignment(p.HorizontalAlignment);
								break;
							case Image image:
								// The image is passed inline as base64 data. Its width is set to
								// the column width with the aspect ratio locked, so the height
								// follows.
								var img =
									migraCell.AddImage("base64:" +
									                   Convert.ToBase64String(image.GetEncodedImage()));

								img.LockAspectRatio = true;
								img.Width = migraCell.Column.Width;

								break;
							case Table _:
								throw new NotSupportedException(
									"PdfSharp doesn't support nested tables.");
							default:
								throw new NotImplementedException(element.ToString());
						}
				}
			}

			return migraTable;
		}

		/// <summary>
		/// Lays the element out alone in a throwaway document whose page size is the given content
		/// width and height. The size of the content area of the first object on page one is then
		/// read back in centimetres. Paragraphs with null content measure as zero.
		/// </summary>
		public static (double,double) MeasureElement(PageSetup layout, IReportElement element)
		{
			var width = GetWidth(layout);
			var height = GetHeight(layout);
			
			var doc = new Document();
			var section = doc.AddSection();

			section.PageSetup = new PageSetup
				{
					PageWidth = width,
					PageHeight = height
				};
			
			switch (element)
			{
				case Paragraph paragraph:
					if (paragraph.Content == null)
						return (0, 0);
					section.AddParagraph(paragraph.Content);
					break;
				case Image image:
					section.AddImage("base64:" +
					                 Convert.ToBase64String(image.GetEncodedImage()));
					break;
				default:
					throw new NotSupportedException("Only Paragraph and Image are supported.");
			}

			var renderer = new DocumentRenderer(doc);

			renderer.PrepareDocument();

			var area = renderer
				.GetRenderInfoFromPage(1)[0]
				.LayoutInfo
				.ContentArea;
			
			return (area.Width.Centimeter, area.Height.Centimeter);
		}

		/// <summary>
		/// Fixed entries take their value, and factor entries take their value times the longest
		/// element in that slot. Auto entries share what is left in proportion to their values. For
		/// example, with 20 available and [2 Fixed, 1 Factor, 1 Auto, 3 Auto] and a longest element
		/// of 4 in slot 1, the used length is 6 and the remaining 14 splits into 3.5 and 10.5.
		/// </summary>
		public static double[] ComputeLengths(
			double availableLength,
			IEnumerable<(int element, double length)> elementLengths,
			IEnumerable<(double, LengthType)> lengths
			)
		{
			var result = new double[lengths.Count()];
			
			var actualLength = 0d;

			foreach (var (i, l) in lengths.Select((l, i) => (i, l)))
				switch (l.Item2)
				{
					case LengthType.Factor:
						// A factor slot that holds no element keeps a length of 0.
						var el = elementLengths.Where(e => e.element == i);
						if (el.Any())
						{
							var max = el.Max(e => e.length);
							var len = l.Item1 * max;
							actualLength += len;
							result[i] = len;
						}
						break;
					case LengthType.Fixed:
						actualLength += l.Item1;
						result[i] = l.Item1;
						break;
				}

			// When fixed and factor slots already reach or pass the available length, every auto
			// slot gets 0.
			var remainingLength = availableLength > actualLength ? availableLength - actualLength : 0;

			var rest = lengths
				.Select((l, i) => (Interval: l, Index: i))
				.Where(l => l.Interval.Item2 == LengthType.Auto)
				.Select(l => (l.Interval.Item1, l.Index))
				.ToArray();

			var sum = rest.Sum(l => l.Item1);

			// With no auto weight this avoids a division by zero, and any auto entries still get
			// 0.
			if (sum == 0)
				sum = 1;

			foreach (var (r, i) in rest)
				result[i] = remainingLength * r / sum;

			return result;
		}

		public static void AddGrid(Section section, Grid grid)
		{
			var layout = section.PageSetup;
			
			var width = GetWidth(layout).Centimeter;
			var height = GetHeight(layout).Centimeter;
			
			// Elements are keyed by reference, so placing the same element object in two cells
			// makes ToDictionary throw.
			var sizes = grid.Elements
				.Select(e => (Element: e.Item3, Size: MeasureElement(layout, e.Item3)))
				.ToDictionary(e => e.Element, e => e.Size);

			// Grid entries are (row, column, element), so widths group by column and heights group
			// by row.
			var widths = ComputeLengths(width,
				grid.Elements.Select(e => (e.Item2, sizes[e.Item3].Item1)),
				grid.Columns);

			var heights = ComputeLengths(height,
				grid.Elements.Select(e => (e.Item1, sizes[e.Item3].Item2)),
				grid.Rows);
			
			var table = section.AddTable();

			foreach (var w in widths)
				table.AddColumn(new Unit(w, UnitType.Centimeter));

			foreach (var (i, l) in heights.Select((h, i) => (i, h)))
			{
				var row = table.AddRow();

				// Exact heights hold each row to its computed share, even if the content is
				// taller.
				row.HeightRule = RowHeightRule.Exactly;
				row.Height = new Unit(l, UnitType.Centimeter);

				foreach (var (el, cell) in grid.Elements
					.Where(e => e.Item1 == i)
					.Select(e => (e.Item3, row.Cells[e.Item2])))
					switch (el)
					{
						case Paragraph paragraph:
							if (paragraph.Content == null)
								break;
							cell.AddParagraph(paragraph.Content).Format.Alignment = ToParagraphAlignment(paragraph.HorizontalAlignment);
							break;
						case Image image:
							var img =
								cell.AddImage("base64:" +
								              Convert.ToBase64String(image.GetEncodedImage()));

							// Only images in rows flagged Fixed or Auto are scaled to fit. Images
							// in factor-only rows keep their natural size.
							if ((grid.Rows[i].Item2 & (LengthType.Fixed | LengthType.Auto)) != 0)
							{
								var width0 = cell.Column.Width.Centimeter;
								var height0 = l;
								var (width1, height1) = sizes[el];

								// The smaller ratio fits the image inside the cell without
								// distortion. For example, a 4 × 3 cm cell and an 8 × 3 cm image
								// give min(0.5, 1) = 0.5.
								var factor = Math.Min(width0 / width1, height0 / height1);

								img.LockAspectRatio = false;
								img.Width = new Unit(width1, UnitType.Centimeter);
								img.Height = new Unit(height1, UnitType.Centimeter);
								img.ScaleWidth = img.ScaleHeight = factor;
							}

							break;
						default:
							throw new NotSupportedException(el.ToString());
					}
			}
		}

		/// <summary>
		/// Elements are added in page order, and each one goes straight into that page's section.
		/// </summary>
		public static Document Generate(IEnumerable<Page> pages)
		{
			var document = new Document();

			foreach (var page in pages)
			{
				var section = AddPage(document, page);

				foreach (var element in page.Elements)
					switch (element)
					{
						case Paragraph par:
							if (par.Content == null)
								break;
							var p = section.AddParagraph(par.Content);

							p.Format.Alignment = ToParagraphAlignment(par.HorizontalAlignment);
							break;
						case Table table:
							AddTable(section, table);
							break;
						case Grid grid:
							// The check covers all of the page's elements, so a grid must stand
							// completely alone on its page.
							if (page.Elements.Count() != 1)
								throw new NotSupportedException("Grid should be the only page element.");
							AddGrid(section, grid);
							break;
						case Image image:
							var img = section.AddImage("base64:" +
							                           Convert.ToBase64String(image.GetEncodedImage()));

							img.LockAspectRatio = true;
							// A page-level image spans the full content width, and its height
							// follows from the locked aspect ratio.
							img.Width = GetWidth(section.PageSetup);
							break;
						default:
							throw new NotImplementedException(element.ToString());
					}
			}

			return document;
		}

		/// <summary>
		/// The content width is the page width minus both side margins. For example, 595 with
		/// margins of 70 and 70 gives 455.
		/// </summary>
		public static Unit GetWidth(PageSetup layout)
			=> 
					// note: making these floats avoids rounding
					(Unit)((float)layout.PageWidth - (float)layout.LeftMargin - (float)layout.RightMargin);

		public static Unit GetHeight(PageSetup layout)
			=> 
					// a hundredth of a point is kept back: MigraDoc rounds each row height to a float, and rows adding up to the full height can pass the page
					(Unit)((float)layout.PageHeight - (float)layout.TopMargin - (float)layout.BottomMargin - 0.01f);
	}
}
