/*
 * Keeps a directory of timestamped configuration snapshots. GetBackups lists them newest first.
 * Backup writes a new snapshot only when the config bytes differ from the newest one, and may
 * remove that newest one to thin out snapshots taken within the interval. Restore copies a
 * snapshot back, and DeleteOldBackups prunes by age.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lanviza.Common.Utils;
using Lanviza.Config;
using Lanviza.Core;

namespace Lanviza.Services.ConfigurationBackups {
    public static class ConfigurationBackupsFunctionality {
        public static IEnumerable<ConfigurationBackup> GetBackups(this string storage) {
            if (Directory.Exists(storage)) {
                // Names that fail to parse become Empty and are filtered out; ToArray fixes the
                // listing so that callers' repeated Count and First calls do not rescan the
                // directory.
                return Directory.GetFiles(storage, "*." + ConfigurationBackupPaths.BACKUP_EXTENSION)
                    .Select(f => f.SafeMap(p => new ConfigurationBackup(p.ToTimestamp()), ConfigurationBackup.Empty))
                    .Where(b => !b.IsEmpty)
                    .OrderByDescending(b => b.Timestamp)
                    .ToArray().AsEnumerable();
            }
            return Enumerable.Empty<ConfigurationBackup>();
        }

        public static ConfigurationBackup SaveFreshBackup(String storage, Byte[] content) {
            // File names hold only whole seconds, so two saves in the same second write the same
            // file and the later one overwrites it.
            var backup = new ConfigurationBackup(DateTimeUtils.DiscardMilliseconds(DateTime.Now));
            File.WriteAllBytes(backup.GetPath(storage), content);
            return backup;
        }

        public static ConfigurationBackup Backup<T>(
            string configPath,
            string storage,
            TimeInterval<T> backupInterval)
            where T : struct {
            var configBackup = File.ReadAllBytes(configPath);
            var backups = storage.GetBackups();
            if (backups.Count() == 0) {
                if (!Directory.Exists(storage)) {
                    Directory.CreateDirectory(storage);
                }
                return SaveFreshBackup(storage, configBackup);
            }
            var latestBackup = backups.First();
            var latestBackupContent = File.ReadAllBytes(latestBackup.GetPath(storage));
            var configChanged = !latestBackupContent.SequenceEqual(configBackup);
            if (configChanged) {
                var currentBackup = SaveFreshBackup(storage, configBackup);
                // Equal names mean the save overwrote the latest file, so nothing is deleted. With
                // a one-hour interval, a previous backup at 10:00, the latest at 10:20 and now
                // 10:40, 10:40 is before 11:00, so the 10:20 file is removed.
                if (currentBackup.GetFileName() != latestBackup.GetFileName() && backups.Count() > 1) {
                    var previousBackup = backups.Skip(1).First();
                    if (DateTime.Now < previousBackup.Timestamp + backupInterval) {
                        File.Delete(latestBackup.GetPath(storage));
                    }
                }
                return currentBackup;
            }
            // An unchanged config writes no file and returns Empty.
            return ConfigurationBackup.Empty;
        }

        public static void Restore(this ConfigurationBackup backup, string backupStorage, string configPath) {
            var backupPath = backup.GetPath(backupStorage);
            if (!File.Exists(backupPath)) {
                throw new InvalidOperationException("Backup configuration file does not exist.");
            }
            File.Copy(backupPath, configPath, true);
        }

        public static void DeleteOldBackups<T>(string storage, TimeInterval<T> keep) where T : struct {
            var keepDate = DateTime.Now - keep;
            var backups = storage.GetBackups();
            // If no backup is newer than keepDate, nothing is deleted, so storage is never emptied
            // of all backups.
            if (backups.Where(b => b.Timestamp >= keepDate).Count() == 0) {
                return;
            }
            FileUtils.DeleteFiles(
                backups.Where(b => b.Timestamp < keepDate).Select(b => b.GetPath(storage)));
        }
    }
}
