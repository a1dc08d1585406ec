/*
 * Carries an integer identifier whose DICOM text uses invariant culture, so 1234 is written "1234"
 * with no grouping or culture-specific digits.
 */
using System.Globalization;

namespace Lanviza.Core
{
    public class DatabaseID : ShortString<int>
    {
        public DatabaseID(int value) : base(value)
        {
        }

        public override string ToDicomString()
        {
            return Value.ToString(CultureInfo.InvariantCulture);
        }

        public static implicit operator DatabaseID(int id) => new DatabaseID(id);
    }
}
