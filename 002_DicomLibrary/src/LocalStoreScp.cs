using System;
using System.Text;
using System.Threading.Tasks;
using Dicom;
using Dicom.Log;
using Dicom.Network;

namespace DicomLibrary
{
    /// <summary>
    /// Represents a local DICOM service for receiving and storing incoming datasets.
    /// </summary>
    public class LocalStoreScp: DicomService, IDicomServiceProvider, IDicomCStoreProvider
    {
        private static readonly DicomTransferSyntax[] _acceptedTransferSyntaxes = new DicomTransferSyntax[] {
            DicomTransferSyntax.ExplicitVRLittleEndian,
            DicomTransferSyntax.ExplicitVRBigEndian,
            DicomTransferSyntax.ImplicitVRLittleEndian
};
        private static readonly DicomTransferSyntax[] _acceptedImageTransferSyntaxes = new DicomTransferSyntax[] {
            // Lossless
            DicomTransferSyntax.JPEGLSLossless,
            DicomTransferSyntax.JPEG2000Lossless,
            DicomTransferSyntax.JPEGProcess14SV1,
            DicomTransferSyntax.JPEGProcess14,
            DicomTransferSyntax.RLELossless,
            // Lossy
            DicomTransferSyntax.JPEGLSNearLossless,
            DicomTransferSyntax.JPEG2000Lossy,
            DicomTransferSyntax.JPEGProcess1,
            DicomTransferSyntax.JPEGProcess2_4,
            // Uncompressed
            DicomTransferSyntax.ExplicitVRLittleEndian,
            DicomTransferSyntax.ExplicitVRBigEndian,
            DicomTransferSyntax.ImplicitVRLittleEndian
};

        private static IDicomServer _server; // Mainly for ability to stop the server.
        private static string _localAet; // Needed for rejecting associations requests not directed at this server.

        // Delegate that handles DICOM events based on the service class.
        private static Func<DicomDataset, DicomStatus> _onDatasetReceived = (DicomDataset d) => DicomStatus.Success;
        public LocalStoreScp(INetworkStream stream, Encoding fallbackEncoding, Logger log) : base(stream, fallbackEncoding, log)
        {
        }
        public DicomCStoreResponse OnCStoreRequest(DicomCStoreRequest request)
        {
            var status = DicomStatus.Success;

            if (request.HasDataset)
                status = _onDatasetReceived(request.Dataset);

            // If callee returns DicomStatus.Cancel, stop the server to release all threads.
            if (status == DicomStatus.Cancel)
                StopServer();

            return new DicomCStoreResponse(request, status);
        }

        public void OnCStoreRequestException(string fileName, Exception e)
        {
        }

        public void OnReceiveAbort(DicomAbortSource source, DicomAbortReason reason)
        {
        }

        public void OnConnectionClosed(Exception exception)
        {
        }

        /// <summary>
        /// Accepts and propagates events only if the called application entity title (AET) matches the local application entity title.
        /// Programatically <a href="http://dicom.nema.org/dicom/2013/output/chtml/part07/sect_9.3.2.2.html#table_9-25">abort</a> the negotiation otherwise.
        /// </summary>
        /// <param name="association">The pending open connection request.</param>
        /// <returns></returns>
        public async Task OnReceiveAssociationRequestAsync(DicomAssociation association)
        {
            if (association.CalledAE != _localAet)
            {
                await SendAssociationRejectAsync(DicomRejectResult.Permanent, DicomRejectSource.ServiceUser, DicomRejectReason.CalledAENotRecognized);
                return;
            }
            foreach (DicomPresentationContext pc in association.PresentationContexts)
            {
                if (pc.AbstractSyntax == DicomUID.Verification)
                {
                    pc.AcceptTransferSyntaxes(_acceptedTransferSyntaxes);
                }
                else if (pc.AbstractSyntax.StorageCategory != DicomStorageCategory.None)
                {
                    pc.AcceptTransferSyntaxes(_acceptedImageTransferSyntaxes);
                }
            }

            await SendAssociationAcceptAsync(association);
        }

        /// <summary>
        /// Acknowledges incoming connection release request.
        /// </summary>
        /// <returns></returns>
        public async Task OnReceiveAssociationReleaseRequestAsync()
        {
            await SendAssociationReleaseResponseAsync();
        }

        /// <summary>
        /// Starts a local listening server in the runtime process context.
        /// </summary>
        /// <param name="port"></param>
        /// <param name="localAet"></param>
        /// <param name="onDatasetReceived"></param>
        public static void StartServer(int port, string localAet, Func<DicomDataset, DicomStatus> onDatasetReceived)
        {
            if (_server != null)
                throw new InvalidOperationException("Local server was already started");
            _localAet = localAet;
            _onDatasetReceived = onDatasetReceived ?? throw new ArgumentNullException("OnDatasetReceived");
            _server = DicomServer.Create<LocalStoreScp>(port);
        }

        /// <summary>
        /// Stops the local DICOM server for receiving datasets from a PACS.
        /// </summary>
        public static void StopServer()
        {
            if (_server != null)
            {
                _server.Stop();
                _server.Dispose();
                _server = null;
            }
        }
    }
}
