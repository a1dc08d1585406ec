/*
 * Creates, lists, restores and prunes configuration backups, with BackupsChanged signalling a
 * change to the set.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Lanviza.Services
{
    public interface IConfigurationBackups
    {
        event Action BackupsChanged;

        Task DeleteOldBackups();

        Task<ConfigurationBackup> Backup();

        IEnumerable<ConfigurationBackup> GetBackups();

        Task Restore(ConfigurationBackup backup);
    }
}
