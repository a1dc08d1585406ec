/*
 * Wraps the static ConfigurationBackupsFunctionality helpers so that taking, restoring and pruning
 * copies share one async lock. Each call reads the current settings through _settings.Get() and
 * passes their paths and intervals to the helper. A successful change raises BackupsChanged. The
 * lock is released in finally, so a throwing helper cannot leave it held. Listing copies reads
 * storage without taking the lock.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Lanviza.Config;
using Lanviza.Services.ConfigurationBackups;

namespace Lanviza.Services
{
    public class ConfigurationBackupsService : IConfigurationBackups
    {
        private readonly ILogger _log;
        private readonly SemaphoreSlim _backupMutex;
        private readonly IConfig<ConfigurationBackupSettings> _settings;

        public ConfigurationBackupsService(IConfig<ConfigurationBackupSettings> config, ILogger<ConfigurationBackupsService> log)
        {
            _log = log;
            // An initial and maximum count of one makes this a non-reentrant async lock, so only
            // one holder runs at a time.
            _backupMutex = new SemaphoreSlim(1, 1);
            _settings = config;
        }

        public event Action BackupsChanged;

        #region public

        public async Task DeleteOldBackups()
        {
            await _backupMutex.WaitAsync().ConfigureAwait(false);
            try
            {
                var backupSettings = _settings.Get();
                // Only an AggregateException is caught. It is logged and BackupsChanged is
                // skipped, while any other exception propagates to the caller after the lock is
                // released.
                ConfigurationBackupsFunctionality.DeleteOldBackups(backupSettings.Storage, backupSettings.KeepInterval);
                BackupsChanged?.Invoke();
            }
            catch (AggregateException e)
            {
                _log.LogError(e, $"Failed to delete some backups.");
            }
            finally
            {
                _backupMutex.Release();
            }
        }

        public async Task<ConfigurationBackup> Backup()
        {
            await _backupMutex.WaitAsync().ConfigureAwait(false);
            try
            {
                var backupSettings = _settings.Get();

                var backup = ConfigurationBackupsFunctionality.Backup(backupSettings.ConfigurationPath, backupSettings.Storage, backupSettings.BackupInterval);
                // Listeners are notified only when the returned backup is not empty, but an empty
                // one is still returned to the caller.
                if (!backup.IsEmpty)
                {
                    BackupsChanged?.Invoke();
                }

                return backup;
            }
            finally
            {
                _backupMutex.Release();
            }
        }

        /// <summary>
        /// This runs without the mutex, so it can overlap a backup, restore or delete that is in
        /// progress.
        /// </summary>
        public IEnumerable<ConfigurationBackup> GetBackups()
        {
            var backupSettings = _settings.Get();

            return ConfigurationBackupsFunctionality.GetBackups(backupSettings.Storage);
        }

        public async Task Restore(ConfigurationBackup backup)
        {
            await _backupMutex.WaitAsync().ConfigureAwait(false);
            try
            {
                var backupSettings = _settings.Get();

                ConfigurationBackupsFunctionality.Restore(backup, backupSettings.Storage, backupSettings.ConfigurationPath);
                // This fires after every restore that does not throw.
                BackupsChanged?.Invoke();
            }
            finally
            {
                _backupMutex.Release();
            }
        }
        #endregion
    }
}
