/*
 * Queries a remote worklist provider with a DICOM Modality Worklist C-FIND and turns each returned
 * dataset into a Case. The query is built from patient, station, modality and scheduled date-range
 * filters, then given extra return keys. A response handler is attached before sending and appends
 * to a local list, which is returned once the send completes.
 */
using Dicom;
using Dicom.Network;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Lanviza.Common.Patient;

namespace DicomLibrary
{
    public static class ModalityWorklistScu
    {
        public static async Task<List<Case>> QueryModalityWorklistAsync(LocalDicomNode localNode,
                                                                        RemoteDicomNode remoteNode,
                                                                        string patientId,
                                                                        string patientName,
                                                                        string stationAet,
                                                                        string stationName,
                                                                        string modality,
                                                                        DateTime scheduledDateTimeFrom,
                                                                        DateTime scheduledDateTimeTo,
                                                                        BodyPartExaminedSource bodyPartExaminedSource)
        {
            var request = DicomCFindRequest.CreateWorklistQuery(patientId,
                                                                          patientName,
                                                                          stationAet,
                                                                          stationName,
                                                                          modality,
                                                                          new DicomDateRange(scheduledDateTimeFrom, scheduledDateTimeTo));

            // These empty attributes must be added before the request is sent, or the provider
            // won't be asked to return them.
            AddAdditionalTags(request);
            
            var client = new DicomClient();
            client.AddRequest(request);

            var cases = new List<Case>();

            // Matches arrive in Pending responses, and the final Success response may carry no
            // dataset. Failure, warning and cancel responses are skipped, so the list may come
            // back partial or empty.
            request.OnResponseReceived = (rq, rp) =>
            {
                if (rp.Status.State == DicomState.Success || rp.Status.State == DicomState.Pending)
                {
                    if (rp.HasDataset)
                    {
                        cases.Add(new Case(rp.Dataset, bodyPartExaminedSource));
                    }
                }
            };

            // The local AE title is passed as the calling AE and the remote one as the called AE.
            // TLS is off, and 5000 is a millisecond timeout.
            await client.SendAsync(remoteNode.Host, remoteNode.Port, false, localNode.AeTitle, remoteNode.AeTitle, 5000);

            return cases;
        }

        /// <summary>
        /// In a C-FIND, an attribute with an empty value matches anything and asks the provider to
        /// return its value.
        /// </summary>
        private static void AddAdditionalTags(DicomCFindRequest request)
        {
            request.Dataset.Add(DicomTag.PatientBreedDescription, string.Empty);
            request.Dataset.Add(DicomTag.PatientSpeciesDescription, string.Empty);
            request.Dataset.Add(DicomTag.ResponsiblePerson, string.Empty);
            request.Dataset.Add(DicomTag.ResponsiblePersonRole, string.Empty);
        }
    }
}
