using System;
using System.Threading.Tasks;
using Dicom;
using Dicom.Network;
using Dicom.Network.Client;

namespace DicomLibrary
{
    public static class MoveScu
    {
        /// <summary>
        /// New implementation of the previous Move SCU that invokes a local sink on start.
        /// </summary>
        /// <param name="localNode"></param>
        /// <param name="remoteNode"></param>
        /// <param name="destinationAet">Requests the PACS to interpret the sender as AET and dispatch DICOM datasets to this handler.</param>
        /// <param name="studyInstanceUid"></param>
        /// <param name="progress">Callback for reporting events to the UI.
        /// C-MOVE operation is considered canceled when <see cref="DicomStatus.Cancel"/> is returned.</param>
        /// <returns></returns>
        public static async Task RetrieveStudy(LocalDicomNode localNode, RemoteDicomNode remoteNode, string destinationAet,
            string studyInstanceUid, Func<DicomImageHost, DicomStatus> progress)
        {
            if (progress == null)
                throw new ArgumentNullException(nameof(progress));

            var request = new DicomCMoveRequest(destinationAet, studyInstanceUid);

            var client = new Dicom.Network.Client.DicomClient(remoteNode.Host, remoteNode.Port, false, localNode.AeTitle, remoteNode.AeTitle);
            await client.AddRequestAsync(request);
            try
            {
                LocalStoreScp.StartServer(localNode.Port, localNode.AeTitle, dataset => progress(new DicomImageHost(dataset)));
                await client.SendAsync();
            }
            finally
            {
                // Stop the temporary server.
                LocalStoreScp.StopServer();
            }
        }
    }
}
