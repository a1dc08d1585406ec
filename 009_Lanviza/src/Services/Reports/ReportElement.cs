/*
 * Base for report elements; subclasses that never set HorizontalAlignment keep the enum's zero
 * value.
 */
namespace Lanviza.Services.Reports
{
    public abstract class ReportElement : IReportElement
    {
        public HorizontalAlignment HorizontalAlignment { get; protected set; }
    }
}
