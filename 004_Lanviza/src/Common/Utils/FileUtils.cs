/*
 * Deletes files: DeleteIfExists skips a missing path, and DeleteFiles works through the whole
 * list, gathering each exception instead of stopping at the first.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Lanviza.Common.Utils
{
    public static class FileUtils
    {
        public static void DeleteIfExists(string path)
        {
            if (File.Exists(path))
                File.Delete(path);
        }

        /// <summary>
        /// Deletes every file it can, then throws one AggregateException holding each failure.
        /// </summary>
        public static void DeleteFiles(IEnumerable<string> paths)
        {
            var errors = new List<Exception>();
            foreach (var path in paths)
            {
                try
                {
                    DeleteIfExists(path);
                }
                catch (Exception e)
                {
                    // The exception is collected rather than rethrown, so later paths are still
                    // tried.
                    errors.Add(e);
                }
            }

            // An empty list, or one where every delete succeeds, throws nothing.
            if (errors.Count > 0)
                throw new AggregateException(errors);
        }
    }
}
