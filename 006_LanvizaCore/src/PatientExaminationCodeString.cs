/*
 * Writes the examination characteristic as PRIMARY or SECONDARY. Any other enum value throws, and
 * because the base constructor renders the value, that happens at construction.
 */
using System;

namespace Lanviza.Core
{
    public class PatientExaminationCodeString : CodeString<PatientExaminationCharacteristic>
    {
        public PatientExaminationCodeString(PatientExaminationCharacteristic value) : base(value)
        {
        }

        public override string ToDicomString() => Value switch
        {
            PatientExaminationCharacteristic.Primary => "PRIMARY",
            PatientExaminationCharacteristic.Secondary => "SECONDARY",
            _ => throw new NotImplementedException($"Unknown patient examination characteristic {Value}")
        };
    }
}
