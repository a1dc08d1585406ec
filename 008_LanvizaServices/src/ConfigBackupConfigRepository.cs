/*
 * Stores configuration backup settings as ConfigurationBackup.json in the application data folder,
 * falling back to ConfigurationBackupSettings.Default when the file is missing or unreadable.
 */
using Microsoft.Extensions.Logging;

using Lanviza.Config;

namespace Lanviza.Services
{
    public class ConfigBackupConfigRepository : AppDataConfigRepository<ConfigurationBackupSettings>
    {
        public ConfigBackupConfigRepository(ILogger<ConfigBackupConfigRepository> log) : base(log) {}

        protected override string FileName => "ConfigurationBackup";
        protected override ConfigurationBackupSettings Default =>
            ConfigurationBackupSettings.Default;
    }
}
