/*
 * Retrieves a whole study with C-GET and writes each received instance to disk, as a study folder
 * under the storage path holding one file per SOP instance. GetStudy and GetStudyAsync build the
 * same request and pass every incoming C-STORE through SaveImage. Both report each saved path to
 * the progress sink, and they differ only in whether the send blocks or is awaited.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Dicom;
using Dicom.Network;

namespace DicomLibrary
{
    public class GetScu
    {
        private string SaveImage(string storagePath, DicomDataset dataset)
        {
            string studyInstanceUid = dataset.GetSingleValue<string>(DicomTag.StudyInstanceUID);
            string sopInstanceUid = dataset.GetSingleValue<string>(DicomTag.SOPInstanceUID);

            // Both UIDs come from the received dataset, so each combined path is resolved to a
            // full path and checked to stay under its parent. E.g. storage D:\store with UID 1.2.3
            // gives D:\store\1.2.3, while a UID of .. resolves to D:\ and is rejected.
            string basePath = Path.GetFullPath(storagePath);
            string path = Path.GetFullPath(Path.Combine(basePath, studyInstanceUid));
            if (!IsInsideFolder(basePath, path))
                throw new DicomDataException("Study Instance UID does not denote a folder inside the storage path.");

            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

            string studyPath = path;
            path = Path.GetFullPath(Path.Combine(studyPath, sopInstanceUid) + ".dcm");
            if (!IsInsideFolder(studyPath, path))
                throw new DicomDataException("SOP Instance UID does not denote a file inside the study folder.");

            DicomFile file = new DicomFile(dataset);
            file.Save(path);

            return path;
        }

        private static bool IsInsideFolder(string folder, string fullPath)
        {
            // The prefix always ends in exactly one separator, so a sibling such as \store2 does
            // not match \store. The length check rejects the folder itself, and the comparison
            // ignores case.
            string prefix = folder.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return fullPath.Length > prefix.Length && fullPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase);
        }

        public void GetStudy(LocalDicomNode localNode, RemoteDicomNode remoteNode, string storagePath, string studyInstanceUid,
            IProgress<string> progress)
        {
            var request = new DicomCGetRequest(studyInstanceUid);
            var scu = new DicomClient();

            scu.AddRequest(request);
            // Each C-STORE sent back by the remote is saved before the Success response is built;
            // SaveImage throws for UIDs that would leave the storage folder.
            scu.OnCStoreRequest = rq =>
            {
                string path = SaveImage(storagePath, rq.Dataset);
                progress?.Report(path);
                return new DicomCStoreResponse(rq, DicomStatus.Success);
            };

            // C-GET delivers instances over the same association, so the client adds an SCP-role
            // context for every image storage class, offering implicit and explicit little endian,
            // so that the remote can store them back here.
            foreach (var uid in DicomUID.Enumerate())
            {
                if (uid.IsImageStorage)
                    scu.AdditionalPresentationContexts.Add(DicomPresentationContext.GetScpRolePresentationContext(uid,
                        DicomTransferSyntax.ImplicitVRLittleEndian, DicomTransferSyntax.ExplicitVRLittleEndian));
            }

            scu.Send(remoteNode.Host, remoteNode.Port, false, localNode.AeTitle, remoteNode.AeTitle);
        }

        public async Task GetStudyAsync(LocalDicomNode localNode, RemoteDicomNode remoteNode, string storagePath, string studyInstanceUid,
            IProgress<string> progress)
        {
            var request = new DicomCGetRequest(studyInstanceUid);
            var scu = new DicomClient();

            scu.AddRequest(request);
            scu.OnCStoreRequest = rq =>
            {
                string path = SaveImage(storagePath, rq.Dataset);
                progress?.Report(path);
                return new DicomCStoreResponse(rq, DicomStatus.Success);
            };

            foreach (var uid in DicomUID.Enumerate())
            {
                if (uid.IsImageStorage)
                    scu.AdditionalPresentationContexts.Add(DicomPresentationContext.GetScpRolePresentationContext(uid,
                        DicomTransferSyntax.ImplicitVRLittleEndian, DicomTransferSyntax.ExplicitVRLittleEndian));
            }

            await scu.SendAsync(remoteNode.Host, remoteNode.Port, false, localNode.AeTitle, remoteNode.AeTitle);
        }
    }
}
