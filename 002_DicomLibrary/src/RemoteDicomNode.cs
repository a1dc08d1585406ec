/*
 * Settings holder for a remote DICOM peer (display name, host, port and AE title), which PrintScu
 * uses to open client associations.
 */
namespace DicomLibrary
{
    public class RemoteDicomNode
    {
        /// <summary>
        /// Leaves out host and port.
        /// </summary>
        public override string ToString()
        {
            return "Remote Dicom Node: " + Name + ", " + AeTitle;
        }

        public RemoteDicomNode() { }
        public RemoteDicomNode(string name, string host, int port, string aeTitle)
        {
            Name = name;
            Host = host;
            Port = port;
            AeTitle = aeTitle;
        }



        public string Name { get; set; }

        public string Host { get; set; }

        public int Port { get; set; }

        public string AeTitle { get; set; }
    }

}
