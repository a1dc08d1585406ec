/*
 * Exception raised when a licensing check fails, optionally carrying the exception that caused it.
 */
using System;
using System.Reflection;

namespace Lanviza
{
    [Obfuscation(Feature = "rename", Exclude = false)]
    public class LicensingException : Exception
    {
        public LicensingException(string message) : base(message)
        {
        }

        /// <summary>
        /// A call with only a message binds to the constructor above, because C# prefers overloads
        /// without defaulted parameters.
        /// </summary>
        public LicensingException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }
}
