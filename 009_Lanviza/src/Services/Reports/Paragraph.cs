/*
 * Text element whose horizontal alignment, Left by default, is set through ReportElement's
 * protected setter.
 */
namespace Lanviza.Services.Reports
{
    public class Paragraph : ReportElement
    {
        public Paragraph(string content, HorizontalAlignment alignment = HorizontalAlignment.Left)
        {
            Content = content;
            HorizontalAlignment = alignment;
        }

        public string Content { get; }
    }
}
