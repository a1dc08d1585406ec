/*
 * Wraps a shot's image bytes in a DataContract type so they can be serialized as one member.
 */
using System.Runtime.Serialization;

namespace Lanviza.Hardware
{
    [DataContract]
    public class RemoteShotData
    {
        [DataMember]
        public byte[] ImageBytes { get; set; }

        public RemoteShotData(byte[] imageBytes)
        {
            this.ImageBytes = imageBytes;
        }

    }
}
