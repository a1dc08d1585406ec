/*
 * Ordered, fixed list of (size, type) lengths that can be enumerated and indexed; Rows and Columns
 * reuse it.
 */
using System.Collections.Generic;

namespace Lanviza.Services.Reports
{
    public class Lengths : IEnumerable<(double size, LengthType type)>
    {
        private readonly (double size, LengthType type)[] _lengths;

        public Lengths(params (double size, LengthType type)[] lengths)
        {
            // The array is kept as passed, not copied: a caller that holds it sees later changes,
            // and a null array makes Count and enumeration throw.
            _lengths = lengths;
        }

        public IEnumerator<(double size, LengthType type)> GetEnumerator() => ((IEnumerable<(double, LengthType)>)_lengths).GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public int Count => _lengths.Length;

        public (double size, LengthType type) this[int index] => _lengths[index];
    }
}
