/*
 * Holds how often the configuration file is backed up, how long backups are kept and where they
 * are stored, as an immutable struct fixed at construction. IsInitialized is computed once from
 * the other four values, so a default instance reports false.
 */
using System.IO;
using Newtonsoft.Json;
using Lanviza.Common.Utils;

namespace Lanviza.Config
{
  public readonly struct ConfigurationBackupSettings
  {
    public ConfigurationBackupSettings(TimeInterval<int> backupInterval, TimeInterval<int> keepInterval, string storage, string configurationPath)
    {
      BackupInterval = backupInterval;
      KeepInterval = keepInterval;
      Storage = storage;
      ConfigurationPath = configurationPath;
      // All four values must be present. A null path, or a zero Duration in either interval as in
      // default(TimeInterval<int>), makes the settings count as uninitialized.
      IsInitialized = storage != null && configurationPath != null && backupInterval.Duration != 0 && keepInterval.Duration != 0;
    }

    /// <summary>
    /// Backs up daily and keeps backups for a month; a new instance is built on every access.
    /// </summary>
    public static ConfigurationBackupSettings Default => new ConfigurationBackupSettings(new TimeInterval<int>(1, TimeUnit.Day), new TimeInterval<int>(1, TimeUnit.Month),
      Path.Combine(VEnvironment.AppDataPath, "configurations"), VEnvironment.DefaultConfigFileName);

    [JsonProperty]
    public TimeInterval<int> BackupInterval { get; }

    [JsonProperty]
    public TimeInterval<int> KeepInterval { get; }

    [JsonProperty]
    public string Storage { get; }

    [JsonProperty]
    public string ConfigurationPath { get; }

    public bool IsInitialized { get; }
  }
}
