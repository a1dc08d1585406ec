/*
 * Fields an ImportColumnMapping can target; the explicit numbers keep each member's integer fixed
 * even if members are reordered.
 */
namespace Lanviza.Config
{
  /// <summary><para>Study and patient fields that can be matched to DICOM tags.</para></summary>
  public enum StudyField
  {
    /// <summary>
    /// Unknown is -1, outside the 0 to 24 range of real fields, and is the initial value of
    /// ImportColumnMapping.Field.
    /// </summary>
    Unknown = -1,
    StudyInstanceUID = 0,
    AccessionNumber = 1,
    StudyDescription = 2,
    StudyModality = 3,
    PatientIdentifier = 4,
    PatientName = 5,
    PatientBirthDate = 6,
    PatientSex = 7,
    PatientResponsiblePerson = 8,
    PatientWeight = 9,
    PatientComments = 10,
    AdditionalPatientHistory = 11,
    PatientSpecies = 12,
    PatientBreed = 13,
    PatientNeutered = 14,
    AdmittingDiagnosesDescription = 15,
    RequestedProcedureID = 16,
    RequestedProcedureDescription = 17,
    ScheduledProcedureStepID = 18,
    ScheduledProcedureStepDescription = 19,
    PerformingPhysician = 20,
    ReferringPhysician = 21,
    ReadingPhysician = 22,
    InstitutionName = 23,
    SeriesInstanceUID = 24
  }
}
