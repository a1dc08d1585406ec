/*
 * Exception type that adds no state of its own, so every constructor just forwards to Exception.
 */
using System;

namespace Lanviza.Core
{
    [Serializable]
    public class DicomCompatibilityException : Exception
    {
        public DicomCompatibilityException(string message) : base(message)
        {
        }

        public DicomCompatibilityException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Used by the runtime when deserializing; the base restores message and inner exception.
        /// </summary>
        protected DicomCompatibilityException(
            System.Runtime.Serialization.SerializationInfo serializationInfo,
            System.Runtime.Serialization.StreamingContext streamingContext) : base(serializationInfo, streamingContext)
        {
        }
    }
}
