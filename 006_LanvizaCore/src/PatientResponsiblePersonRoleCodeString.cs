/*
 * Writes a responsible person's role as its upper-case DICOM code string, with no parser for
 * reading it back.
 */
namespace Lanviza.Core
{
    public class PatientResponsiblePersonRoleCodeString : CodeString<PatientResponsiblePersonRole>
    {
        public PatientResponsiblePersonRoleCodeString(PatientResponsiblePersonRole value) : base(value)
        {
        }

        /// <summary>
        /// An unlisted value throws DicomCompatibilityException. The base constructor catches only
        /// DicomValidationException, so construction fails with this exception.
        /// </summary>
        public override string ToDicomString() => Value switch
        {
            PatientResponsiblePersonRole.Owner => "OWNER",
            PatientResponsiblePersonRole.Parent => "PARENT",
            PatientResponsiblePersonRole.Child => "CHILD",
            PatientResponsiblePersonRole.Spouse => "SPOUSE",
            PatientResponsiblePersonRole.Sibling => "SIBLING",
            PatientResponsiblePersonRole.Relative => "RELATIVE",
            PatientResponsiblePersonRole.Guardian => "GUARDIAN",
            PatientResponsiblePersonRole.Custodian => "CUSTODIAN",
            PatientResponsiblePersonRole.Agent => "AGENT",
            PatientResponsiblePersonRole.Investigator => "INVESTIGATOR",
            PatientResponsiblePersonRole.Veterinarian => "VETERINARIAN",
            _ => throw new DicomCompatibilityException($"Unknown patient responsible person role {Value}")
        };
    }
}
