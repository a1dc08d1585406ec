/*
 * Maps a backup to a file name made from its timestamp in the fixed format plus the backup
 * extension, and parses such a name back into a timestamp, so the file names are the only record
 * of when each backup was taken.
 */
using System;

namespace Lanviza.Services.ConfigurationBackups {
    public static class ConfigurationBackupPaths {
        public const string BACKUP_EXTENSION = "backup";
        public const string BACKUP_FORMAT = "MM-dd-yy HH-mm-ss";

        public static string GetFileName(this ConfigurationBackup backup) {
            return String.Concat(backup.Timestamp.ToString(BACKUP_FORMAT), "." + BACKUP_EXTENSION);
        }

        /// <summary>
        /// ParseExact throws when the name does not match the format; GetBackups wraps each call in
        /// SafeMap with an empty fallback.
        /// </summary>
        public static DateTime ToTimestamp(this string filePath) {
            return DateTime.ParseExact(
                System.IO.Path.GetFileNameWithoutExtension(filePath),
                BACKUP_FORMAT,
                System.Globalization.CultureInfo.InvariantCulture);
        }

        public static String GetPath(this ConfigurationBackup backup, string storage) {
            return System.IO.Path.Combine(storage, backup.GetFileName());
        }
    }
}
