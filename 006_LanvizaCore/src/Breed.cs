/*
 * A long-string breed value, with "N/A" as the shared default.
 */
namespace Lanviza.Core
{
    public class Breed : LongString
    {
        public static readonly Breed Default = new Breed("N/A");

        public Breed(string breed) : base(breed)
        {
        }
    }
}
