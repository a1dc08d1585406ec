/*
 * Splits a person's name into last, first, middle, prefix and suffix parts, either from one
 * whitespace-separated string or from separate pieces, and prints it prefix-first.
 */
using System.Linq;

namespace Lanviza.Core
{
    public class Name
    {
        /// <summary>
        /// A null separator array splits on whitespace, so "Doe John Q" gives Last "Doe", First
        /// "John" and Middle "Q".
        /// </summary>
        public Name(string fullName) : this(fullName?.Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries))
        {
        }

        public Name(params string[] names)
        {
            if (names == null)
                return;

            // For six pieces A to F, pieces D and E are joined into Prefix "D E" and F becomes
            // Suffix. This writes into the caller's array.
            if (names.Length > 5)
            {
                names[3] = string.Join(" ", names.Skip(3).Take(names.Length - 4).ToArray());
                names[4] = names.Last();
            }

            if (names.Length > 0)
                Last = names[0];
            if (names.Length > 1)
                First = names[1];
            if (names.Length > 2)
                Middle = names[2];
            if (names.Length > 3)
                Prefix = names[3];
            if (names.Length > 4)
                Suffix = names[4];
        }

        /// <summary>
        /// Unlike the array form, this constructor trims spaces and then NUL characters from each
        /// part.
        /// </summary>
        public Name(string last, string first, string middle = null, string prefix = null, string suffix = null)
        {
            Last = Trim(last);
            First = Trim(first);
            Middle = Trim(middle);
            Prefix = Trim(prefix);
            Suffix = Trim(suffix);
        }

        private string Trim(string value) => value?.Trim().Trim('\0');

        public string First { get; }

        public string Last { get; }

        public string Middle { get; }

        public string Prefix { get; }

        public string Suffix { get; }

        public override string ToString()
        {
            // Blank parts are skipped, so Last "Doe" and First "John" print as "Doe John".
            return string.Join(" ", new[] { Prefix, Last, Middle, First, Suffix }.Where(s => !string.IsNullOrWhiteSpace(s)));
        }
    }
}
