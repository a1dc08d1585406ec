/*
 * Wraps a DICOM dataset and exposes study, patient, series and responsible-person fields as
 * properties. Most are computed on each access from the held dataset and return empty strings, 0,
 * 1 or null when tags are absent, so they follow later edits to that dataset. The split name parts
 * are the exception: the constructor parses PatientName and ResponsiblePersonName once and stores
 * the pieces. The physician lookups and GetFirstStepTag fall back to the first item of the
 * Scheduled Procedure Step Sequence, which Case also reads.
 */
using System;
using System.Text;
using Dicom;
using Lanviza.Core;

namespace DicomLibrary
{
    public class Study
    {
        /// <summary>
        /// Held by reference and never replaced; every computed property reads it.
        /// </summary>
        private readonly DicomDataset _dataset;
        public Study(DicomDataset dataset, Encoding encoding)
        {
            // Must be assigned first, because the parsing below calls the PatientName and
            // ResponsiblePersonName getters, which read _dataset.
            _dataset = dataset ?? throw new ArgumentNullException(nameof(dataset));
            // The parsed parts are copied into get-only properties, so later changes to the
            // dataset's name tag do not update them. A missing name is parsed from an empty
            // string.
            var name = PersonName.Parse(PatientName, encoding).Value;
            (PatientLastName, PatientFirstName, PatientMiddleName, PatientNamePrefix, PatientNameSuffix) = (name.Last, name.First, name.Middle, name.Prefix, name.Suffix);
            // Only the last and first names are kept for the responsible person; other parts of
            // the parse result are dropped.
            name = PersonName.Parse(ResponsiblePersonName, encoding).Value;
            (ResponsiblePersonLastName, ResponsiblePersonFirstName) = (name.Last, name.First);
        }
        public string PatientId => _dataset.GetSingleValueOrDefault<string>(DicomTag.PatientID, string.Empty); //C
        public string PatientName => _dataset.GetSingleValueOrDefault<string>(DicomTag.PatientName, string.Empty); //C
        public string PatientFirstName
        {
            get;
        }
        public string PatientLastName
        {
            get;
        }
        public string PatientMiddleName
        {
            get;
        }
        public string PatientNamePrefix
        {
            get;
        }
        public string PatientNameSuffix
        {
            get;
        }
        public string PatientSex => _dataset.GetSingleValueOrDefault<string>(DicomTag.PatientSex, string.Empty); //C
        public string PatientSexNeutered => _dataset.GetSingleValueOrDefault<string>(DicomTag.PatientSexNeutered, string.Empty); //O
        public DateTime DateOfBirth => _dataset.GetDateTime(DicomTag.PatientBirthDate, DicomTag.PatientBirthTime); //O
        /// <summary>
        /// Joins the raw date and time text with a space. For example, date 20200115 with no time
        /// gives "20200115 ", and both missing give a single space.
        /// </summary>
        public string DateOfBirthString => _dataset.GetSingleValueOrDefault<string>(DicomTag.PatientBirthDate, "") + " " + _dataset.GetSingleValueOrDefault<string>(DicomTag.PatientBirthTime, ""); //O
        public string AccessionNumber => _dataset.GetSingleValueOrDefault<string>(DicomTag.AccessionNumber, string.Empty); //C
        public string StudyInstanceUid => _dataset.GetSingleValueOrDefault<string>(DicomTag.StudyInstanceUID, string.Empty); //C
        public DateTime StudyDateTime => _dataset.GetDateTime(DicomTag.StudyDate, DicomTag.StudyTime); //C
        public string StudyDescription => _dataset.GetSingleValueOrDefault<string>(DicomTag.StudyDescription, string.Empty); //C
        public string ReasonForVisit => _dataset.GetSingleValueOrDefault<string>(DicomTag.ReasonForVisit, string.Empty); //O
        public string ModalitiesInStudy => _dataset.GetSingleValueOrDefault<string>(DicomTag.ModalitiesInStudy, string.Empty); //O
        public string Breed => _dataset.GetSingleValueOrDefault<string>(DicomTag.PatientBreedDescription, string.Empty); //O
        public string Species => _dataset.GetSingleValueOrDefault<string>(DicomTag.PatientSpeciesDescription, string.Empty);  //O
        public string ResponsiblePersonName => _dataset.GetSingleValueOrDefault<string>(DicomTag.ResponsiblePerson, string.Empty); //O 
        public string ResponsiblePersonFirstName
        {
            get;
        }
        public string ResponsiblePersonLastName
        {
            get;
        }
        public string ResponsiblePersonRole => _dataset.GetSingleValueOrDefault<string>(DicomTag.ResponsiblePersonRole, string.Empty); //O
        public int ShotCount => _dataset.GetSingleValueOrDefault<int>(DicomTag.NumberOfStudyRelatedInstances, 0); //O
        /// <summary>
        /// Unlike the other string properties, this one defaults to null, so callers must check for
        /// null rather than empty.
        /// </summary>
        public string SeriesInstanceUid => _dataset.GetSingleValueOrDefault<string>(DicomTag.SeriesInstanceUID, null);//C
        public string SeriesDescription => _dataset.GetSingleValueOrDefault<string>(DicomTag.SeriesDescription, string.Empty); //C
        public DateTime SeriesDateTime => _dataset.GetDateTime(DicomTag.SeriesDate, DicomTag.SeriesTime); //C
        /// <summary>
        /// Defaults to 1, not 0, when the tag is absent.
        /// </summary>
        public int SeriesNumber => _dataset.GetSingleValueOrDefault<int>(DicomTag.SeriesNumber, 1); //C
        public string ReferringPhysician
        {
            get
            {
                string referringPhysicianName;
                // A top-level ReferringPhysicianName wins when TryGetSingleValue finds it.
                // Otherwise the first step item is tried, and the result is empty when neither has
                // the tag.
                return _dataset.TryGetSingleValue<string>(DicomTag.ReferringPhysicianName, out referringPhysicianName) ? referringPhysicianName : GetFirstStepTag(DicomTag.ReferringPhysicianName);
            }
        }
        /// <summary>
        /// Virtual so Case can put its scheduled performing physician ahead of this lookup.
        /// </summary>
        public virtual string PerformingPhysician
        {
            get
            {
                string performingPhysicianName;
                return _dataset.TryGetSingleValue<string>(DicomTag.PerformingPhysicianName, out performingPhysicianName)
                    ? performingPhysicianName
                    : GetFirstStepTag(DicomTag.PerformingPhysicianName);
            }
        }

        /// <summary>
        /// Builds the tag from raw group and element numbers and returns empty when it is absent.
        /// For example, group 0x0010 with element 0x0020 reads the same element as PatientId.
        /// </summary>
        public string GetTag(ushort group, ushort element)
        {
            return _dataset.GetSingleValueOrDefault<string>(new DicomTag(group, element), string.Empty);
        }

        public DicomSequence GetSequence(ushort group, ushort element)
        {
            // Unlike GetFirstStepTag, this calls GetSequence directly rather than TryGetSequence,
            // so no empty fallback is applied here.
            return _dataset.GetSequence((new DicomTag(group, element)));
        }

        public string InstitutionName => _dataset.GetSingleValueOrDefault<string>(DicomTag.InstitutionName, string.Empty); //O
        public string GetFirstStepTag(ushort group, ushort element)
        {
            return GetFirstStepTag(new DicomTag(group, element));
        }

        /// <summary>
        /// Looks only in the first step item and never reads later items. It returns empty when the
        /// sequence is missing, has no items, or its first item lacks the tag.
        /// </summary>
        public string GetFirstStepTag(DicomTag tag)
        {
            if (_dataset.TryGetSequence(DicomTag.ScheduledProcedureStepSequence, out DicomSequence dicomSequence))
            {
                if (dicomSequence.Items.Count > 0)
                {
                    var sequenceDataset = dicomSequence.Items[0];
                    return sequenceDataset.GetSingleValueOrDefault<string>(tag, string.Empty);
                }
            }

            return string.Empty;
        }
        public override string ToString()
        {
            // Uses the base StudyDescription and StudyDateTime, unlike the Case override. DateTime
            // values are formatted with the current culture.
            return
                $"PatientId: {PatientId}, PatientName: {PatientName}, ResponsiblePersonName: {ResponsiblePersonName}, PatientSex: {PatientSex}, DateOfBirth: {DateOfBirth}, AccessionNumber: {AccessionNumber}, StudyInstanceUID: {StudyInstanceUid}, StudyDateTime: {StudyDateTime}, StudyDescription: {StudyDescription}, ModalitiesInStudy: {ModalitiesInStudy} , Species :{Species} , Breed {Breed} ";
        }
    }
}
