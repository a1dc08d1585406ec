/*
 * Identifies a configuration backup by its timestamp alone, with DateTime.MinValue meaning there
 * is no backup.
 */
using System;

namespace Lanviza.Services
{
    public readonly struct ConfigurationBackup
    {
        public ConfigurationBackup(DateTime timestamp)
        {
            Timestamp = timestamp;
        }

        public DateTime Timestamp { get; }

        /// <summary>
        /// default(ConfigurationBackup) also has a MinValue timestamp, so it reports IsEmpty just
        /// as Empty does.
        /// </summary>
        public bool IsEmpty => Timestamp == DateTime.MinValue;

        public static ConfigurationBackup Empty => new ConfigurationBackup(DateTime.MinValue);

        public override string ToString()
        {
            return Timestamp.ToString();
        }
    }
}
