/*
 * Converts patient sex between the enum and F, M, O or an empty string.
 */
using System.Linq;

namespace Lanviza.Core
{
    public class PatientSex : CodeString<Sex>
    {
        public PatientSex(Sex value) : base(value)
        {
        }

        public override string ToDicomString()
        {
            return Value switch
            {
                Sex.Female => "F",
                Sex.Male => "M",
                Sex.Other => "O",
                _ => string.Empty,
            };
        }

        /// <summary>
        /// Only the first character counts and case matters: "Male" reads as Male, while "m", "",
        /// null and "X" all give Unspecified.
        /// </summary>
        public static PatientSex Parse(string dicomRepresentation) => dicomRepresentation?.FirstOrDefault() switch
        {
            'M' => new PatientSex(Sex.Male),
            'F' => new PatientSex(Sex.Female),
            'O' => new PatientSex(Sex.Other),
            _ => new PatientSex(Sex.Unspecified),
        };

        public static implicit operator PatientSex(Sex sex) => new PatientSex(sex);
    }
}
