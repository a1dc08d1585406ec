/*
 * Provides extension methods on a dataset that store and read a JSON string as UTF-8 bytes in one
 * private OB element, whose private creator is the formatted product name. Writing replaces any
 * earlier value. Reading returns an empty string when the element has no bytes, or when it is
 * missing and throwIfNotExists is false.
 */
using System;
using System.Text;
using Dicom;
using Lanviza.Common.Utils;
using Lanviza.Core;

namespace DicomLibrary
{
    public static class PrivateJson
    {
        private const ushort PrivateGroup = 0x3001;
        private const ushort PrivateElement = 0x08;
        private static string PrivateCreator => DicomHelper.FormatShortString(VEnvironment.ProductName);

        public static void AddOrUpdatePrivateJson(this DicomDataset dataset, string json)
        {
            if (dataset == null)
                throw new ArgumentNullException("DICOM dataset is null.");

            if (json == null)
                throw new ArgumentNullException("JSON string is null.");

            var bytes = Encoding.UTF8.GetBytes(json);
            var tag = new DicomTag(PrivateGroup, PrivateElement, PrivateCreator);
            // GetPrivateTag maps the creator-qualified tag to its element in the dataset, so later
            // reads with the same creator find the value again.
            var valueBuffer = new DicomOtherByte(dataset.GetPrivateTag(tag), bytes);
            dataset.AddOrUpdate(valueBuffer);
        }

        public static string GetPrivateJson(this DicomDataset dataset, bool throwIfNotExists)
        {
            if (dataset == null)
                throw new ArgumentNullException("DICOM dataset is null.");

            var tag = new DicomTag(PrivateGroup, PrivateElement, PrivateCreator);
            if (!dataset.Contains(tag))
            {
                if (throwIfNotExists)
                    throw new DicomDataException("Private JSON tag wasn't found in the DICOM dataset");
                return string.Empty;
            }
            var bytes = dataset.GetValues<byte>(tag) as byte[];
            return bytes == null ? string.Empty : Encoding.UTF8.GetString(bytes);
        }
    }
}
