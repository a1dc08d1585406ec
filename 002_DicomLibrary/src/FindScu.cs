/*
 * Runs study-level C-FIND queries against a remote node and turns each matching response dataset
 * into a Study decoded with the given encoding. Both methods build the query, blank three tags in
 * its dataset, queue it on a client, attach a response handler and then send. The handler runs
 * during SendAsync, so results are read only after the send completes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Dicom;
using Dicom.Network;
using Dicom.Network.Client;

namespace DicomLibrary
{
    public static class FindScu
    {
        /// <summary>
        /// The from and to values form a single date range in the query; patient name, modalities
        /// and the other filters are passed through as given.
        /// </summary>
        public static async Task<List<Study>> FindStudiesAsync(LocalDicomNode localNode, RemoteDicomNode remoteNode, string patientId, string patientName,
            string accessionNumber, string modalitiesInStudy, DateTime studyDateTimeFrom, DateTime studyDateTimeTo, Encoding encoding)
        {
            var request = DicomCFindRequest.CreateStudyQuery(patientId, patientName, new DicomDateRange(studyDateTimeFrom, studyDateTimeTo),
                accessionNumber, null,
                modalitiesInStudy);
            // Mask fields that break the Sante PACS.
            request.Dataset.AddOrUpdate(DicomTag.PatientSpeciesDescription, string.Empty);
            request.Dataset.AddOrUpdate(DicomTag.PatientBreedDescription, string.Empty);
            request.Dataset.Add(DicomTag.SpecificCharacterSet, string.Empty);
            var client = new Dicom.Network.Client.DicomClient(remoteNode.Host, remoteNode.Port, false, localNode.AeTitle, remoteNode.AeTitle);
            await client.AddRequestAsync(request);

            var studies = new List<Study>();
            request.OnResponseReceived = delegate (DicomCFindRequest rq, DicomCFindResponse rp)
            {
                // Both Pending and Success responses are accepted, and only those that carry a
                // dataset add a Study; any other status is ignored, so the list can come back
                // empty.
                if (rp.Status.State == DicomState.Pending || rp.Status.State == DicomState.Success)
                {
                    if (rp.HasDataset)
                        studies.Add(new Study(rp.Dataset, encoding));
                }
            };
            await client.SendAsync();
            return studies;
        }

        /// <summary>
        /// Queries by study instance UID, accession number and patient ID together. The handler
        /// overwrites study on each matching response, so the last one wins, and null is returned
        /// when no response carries a dataset.
        /// </summary>
        public static async Task<Study> FindStudyByIdAsync(string dicomUID, string accessionNumber, string patientId, LocalDicomNode localNode,
            RemoteDicomNode remoteNode, Encoding encoding)
        {
            var request = DicomCFindRequest.CreateStudyQuery(patientId, null, null,
                accessionNumber, null, null,
                dicomUID);
            // Mask fields that break the Sante PACS.
            request.Dataset.AddOrUpdate(DicomTag.PatientSpeciesDescription, string.Empty);
            request.Dataset.AddOrUpdate(DicomTag.PatientBreedDescription, string.Empty);
            request.Dataset.Add(DicomTag.SpecificCharacterSet, string.Empty);
            var client = new Dicom.Network.Client.DicomClient(remoteNode.Host, remoteNode.Port, false, localNode.AeTitle, remoteNode.AeTitle);
            await client.AddRequestAsync(request);

            Study study = null;
            request.OnResponseReceived = delegate (DicomCFindRequest rq, DicomCFindResponse rp)
            {
                if (rp.Status.State == DicomState.Pending || rp.Status.State == DicomState.Success)
                {
                    if (rp.HasDataset)
                        study = new Study(rp.Dataset, encoding);
                }
            };
            await client.SendAsync();
            return study;
        }
    }
}
