// Stand-in for fo-dicom's IByteBuffer: the bytes of one pixel data frame.
namespace Dicom.IO.Buffer
{
    public interface IByteBuffer
    {
        byte[] Data { get; }

        int Size { get; }
    }

    internal sealed class MemoryByteBuffer : IByteBuffer
    {
        public MemoryByteBuffer(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; }

        public int Size => Data.Length;
    }
}
