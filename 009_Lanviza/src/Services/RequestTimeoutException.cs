/*
 * Exception that carries the timeout span given at construction; it sets no message of its own, so
 * the base default applies.
 */
using System;

namespace Lanviza.Services
{
    public class RequestTimeoutException : Exception
    {
        public RequestTimeoutException(TimeSpan timeout)
        {
            Timeout = timeout;
        }

        public TimeSpan Timeout { get; }
    }
}
