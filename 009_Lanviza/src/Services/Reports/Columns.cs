/*
 * Column lengths for a Grid, kept as a type separate from Rows so the two arguments cannot be
 * swapped.
 */
namespace Lanviza.Services.Reports
{
    public class Columns : Lengths
    {
        public Columns(params (double size, LengthType type)[] lengths) : base(lengths) { }
    }
}
