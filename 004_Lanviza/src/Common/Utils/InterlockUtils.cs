/*
 * Copies a file while holding a read lock on the source and a write lock on the destination, both
 * taken from the shared named locker, and releases them in reverse order. Identical paths return
 * at once, so the same name is never locked for both reading and writing.
 */
using System.IO;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Lanviza.Common.Interfaces;

namespace Lanviza.Common.Utils
{
    public static class InterlockUtils
    {
        public static void InterlockFileCopy(string source, string destination, INamedReaderWriterLocker fileLocker, bool overwrite = false)
        {
            if (source == destination) return;
            var sourceLock = fileLocker.GetLock(source);
            try
            {
                sourceLock.EnterReadLock();
                var destinationLock = fileLocker.GetLock(destination);
                try
                {
                    destinationLock.EnterWriteLock();
                    // With overwrite false, File.Copy throws when the destination exists, and the
                    // finally blocks still release both locks.
                    File.Copy(source, destination, overwrite);
                }
                finally
                {
                    destinationLock.ExitWriteLock();
                }
            }
            finally
            {
                sourceLock.ExitReadLock();
            }
        }
    }
}
