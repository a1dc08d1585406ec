/*
 * Assorted helpers: an e-mail syntax check, a recursive directory size, a retry loop for
 * asynchronous checks, and a step that copies DicomBrowser.exe from the executable directory into
 * a given directory.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Lanviza.Common.Utils
{
    public static class MiscUtils
    {
        public static bool IsEmailAddressValid(string email)
        {
            var validator = new EmailAddressAttribute();
            // Null or empty input is rejected up front; anything else is judged by
            // EmailAddressAttribute's format rule.
            return !string.IsNullOrEmpty(email) ? validator.IsValid(email) : false;
        }

        public static long GetDirectorySize(string path)
        {
            // Get array of all file names.
            var fileNames = Directory.GetFiles(path, "*.*");

            // Calculate total bytes of all files in a loop.
            long sum = fileNames.Select(name => new FileInfo(name)).Select(info => info.Length).Sum();

            // Loop through directories.
            var directoryNames = Directory.GetDirectories(path);
            // Recurses into each subdirectory, so the total covers every file in the whole tree.
            sum += directoryNames.Sum(GetDirectorySize);

            // Return total size
            return sum;
        }

        public static async Task<bool> Retry(Func<Task<bool>> func, int retries, TimeSpan delay)
        {
            int retry = 0;
            // func runs up to retries + 1 times, with the delay between failures. With retries 2
            // and every call failing, retry ends at 3 and the result is false; a success on the
            // third call leaves retry at 2 and returns true.
            while (!await func() && retry++ < retries)
                await Task.Delay(delay);
            return retry <= retries;
        }


        public static void PutDicomBrowser(this string directory)
        {
            var destination = Path.Combine(directory, "DicomBrowser.exe");
            // File.Copy without the overwrite flag throws when the destination exists, so any old
            // copy is removed first.
            if (File.Exists(destination))
            {
                FileUtils.DeleteIfExists(destination);
            }

            var source = Path.Combine(VEnvironment.ExecutablePath, "DicomBrowser.exe");
            File.Copy(source, destination);
        }
    }
}
