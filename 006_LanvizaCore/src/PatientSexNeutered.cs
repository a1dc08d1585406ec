/*
 * Converts neuter status between the enum and ALTERED, UNALTERED or an empty string for Unknown,
 * with an implicit conversion from the enum.
 */
using System;

namespace Lanviza.Core
{
    public class PatientSexNeutered : CodeString<SexNeutered>
    {
        public PatientSexNeutered(SexNeutered value) : base(value)
        {
        }

        /// <summary>
        /// Unknown renders as empty text, so the base constructor skips validation for it.
        /// </summary>
        public override string ToDicomString() => Value switch
        {
            SexNeutered.Unknown => string.Empty,
            SexNeutered.Altered => "ALTERED",
            SexNeutered.Unaltered => "UNALTERED",
            _ => throw new NotImplementedException(Value.ToString())
        };

        public static PatientSexNeutered Parse(string dicomRepresentation)
        {
            // Matching is exact and case-sensitive; every other input, including null and
            // "altered", becomes Unknown rather than failing.
            switch (dicomRepresentation)
            {
                case "ALTERED":
                    return new PatientSexNeutered(SexNeutered.Altered);
                case "UNALTERED":
                    return new PatientSexNeutered(SexNeutered.Unaltered);
                default:
                    return new PatientSexNeutered(SexNeutered.Unknown);
            }
        }

        public static implicit operator PatientSexNeutered(SexNeutered value) => new PatientSexNeutered(value);
    }
}
