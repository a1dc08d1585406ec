/*
 * Row lengths for a Grid, kept as a type separate from Columns so the two arguments cannot be
 * swapped.
 */
namespace Lanviza.Services.Reports
{
    public class Rows : Lengths
    {
        public Rows(params (double size, LengthType type)[] lengths) : base(lengths) { }
    }
}
