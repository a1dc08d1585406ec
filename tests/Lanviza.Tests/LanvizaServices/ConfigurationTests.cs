/*
 * Checks the JSON config repositories and ConfigurationBackupsService against real files. A static
 * constructor points VEnvironment at one temporary app-data folder shared by all tests in the
 * class, and each test gets its own folder with a backups directory and a config.json. The service
 * gets a one-day backup interval and a one-month age limit. Tests create backups of chosen ages,
 * each stored at the path its timestamp gives, to check when a backup is taken, replaced, pruned
 * or restored.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Lanviza.Common.Utils;
using Lanviza.Config;
using Lanviza.Services;
using Lanviza.Services.ConfigurationBackups;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Lanviza.Tests.LanvizaServices
{
    /// <summary>
    /// The repositories write under VEnvironment.AppDataPath, CommonApplicationData/Company/Product;
    /// an absolute product name puts it in a temporary folder instead.
    /// </summary>
    public class ConfigurationTests : IDisposable
    {
        /// <summary>
        /// One folder for the whole class, because the override is set only once, in the static
        /// constructor.
        /// </summary>
        private static readonly string AppData = Path.Combine(Path.GetTempPath(), "LanvizaAppData-" + Guid.NewGuid());

        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private readonly string _storage;
        private readonly string _config;

        static ConfigurationTests()
        {
            // Set before any test runs, so every repository created in this class reads and writes
            // under this folder.
            VEnvironment.ProductNameOverride = AppData;
            Directory.CreateDirectory(AppData);
        }

        public ConfigurationTests()
        {
            _storage = Path.Combine(_folder, "backups");
            _config = Path.Combine(_folder, "config.json");
            // Only the backups folder is created here. The tests that need config.json write it
            // themselves.
            Directory.CreateDirectory(_storage);
        }

        public void Dispose() => Directory.Delete(_folder, true);

        [Fact]
        public async Task SavedConfigReadsBackFromTheAppDataFolder()
        {
            Assert.Equal(AppData, VEnvironment.AppDataPath);
            var repository = new ImportStudiesConfigRepository(NullLogger<ImportStudiesConfigRepository>.Instance);
            // The app-data folder is shared by the tests, so the file is deleted first to make the
            // repository start from its default with no mappings.
            File.Delete(Path.Combine(AppData, "ImportStudiesConfig.json"));
            Assert.Empty(repository.Get().KnownMappings);

            // The column name is saved with two spaces, and its normalized name read back has one.
            await repository.Save(new ImportStudiesConfig(new[] { new ImportFileMapping(new[] { new ImportColumnMapping("Patient  Name", StudyField.PatientName, TableColumnType.String, null, true) }) }));

            // A second repository reads the file, so the check covers what was written to disk
            // rather than the first instance.
            var column = new ImportStudiesConfigRepository(NullLogger<ImportStudiesConfigRepository>.Instance).Get().KnownMappings.Single().ColumnMappings.Single();
            Assert.Equal(("Patient Name", StudyField.PatientName), (column.ColumnName.NormalizedName, column.Field));
        }

        [Fact]
        public void MalformedConfigFallsBackToTheDefault()
        {
            // Unparsable JSON gives the default config with no mappings instead of an exception.
            File.WriteAllText(Path.Combine(AppData, "ImportStudiesConfig.json"), "{ not json");

            Assert.Empty(new ImportStudiesConfigRepository(NullLogger<ImportStudiesConfigRepository>.Instance).Get().KnownMappings);
        }

        private async Task<ConfigurationBackupsService> Service()
        {
            var settings = new ConfigBackupConfigRepository(NullLogger<ConfigBackupConfigRepository>.Instance);
            // The service is built on a repository that already holds a 1-day interval, a 1-month
            // age and this test's storage and config paths.
            await settings.Save(new ConfigurationBackupSettings(new TimeInterval<int>(1, TimeUnit.Day), new TimeInterval<int>(1, TimeUnit.Month), _storage, _config));
            return new ConfigurationBackupsService(settings, NullLogger<ConfigurationBackupsService>.Instance);
        }

        private ConfigurationBackup Existing(TimeSpan age, string content)
        {
            // Milliseconds are dropped so that the returned Timestamp can be compared with the
            // ones GetBackups lists.
            var backup = new ConfigurationBackup(DateTimeUtils.DiscardMilliseconds(DateTime.Now - age));
            File.WriteAllText(backup.GetPath(_storage), content);
            return backup;
        }

        [Fact]
        public async Task BackupIsTakenOnlyWhenTheConfigurationChanged()
        {
            var service = await Service();
            int changes = 0;
            service.BackupsChanged += () => changes++;
            var old = Existing(TimeSpan.FromDays(2), "a");
            File.WriteAllText(_config, "a");

            // The config matches the latest backup, so no backup is taken and an empty one is
            // returned.
            Assert.True((await service.Backup()).IsEmpty);

            File.WriteAllText(_config, "b");
            // The changed config gives a new backup, listed before the older one, and
            // BackupsChanged fires once in all.
            var fresh = await service.Backup();

            Assert.False(fresh.IsEmpty);
            Assert.Equal(new[] { fresh.Timestamp, old.Timestamp }, service.GetBackups().Select(b => b.Timestamp));
            Assert.Equal("b", File.ReadAllText(fresh.GetPath(_storage)));
            Assert.Equal(1, changes);
        }

        [Fact]
        public async Task ChangeWithinTheBackupIntervalReplacesTheLatestBackup()
        {
            var service = await Service();
            // Backups of 3 h and 1 h age. Only the latest one, 1 h old, is replaced by the new
            // backup, and the 3 h one stays.
            var previous = Existing(TimeSpan.FromHours(3), "x");
            Existing(TimeSpan.FromHours(1), "y");
            File.WriteAllText(_config, "z");

            var fresh = await service.Backup();

            Assert.Equal(new[] { fresh.Timestamp, previous.Timestamp }, service.GetBackups().Select(b => b.Timestamp));
        }

        [Fact]
        public async Task FirstBackupCreatesTheStorage()
        {
            var service = await Service();
            // Deleting the storage shows that Backup creates the folder itself.
            Directory.Delete(_storage);
            File.WriteAllText(_config, "a");

            Assert.False((await service.Backup()).IsEmpty);
            Assert.Single(service.GetBackups());
        }

        [Fact]
        public async Task RestoreCopiesTheBackupOverTheConfiguration()
        {
            var service = await Service();
            var old = Existing(TimeSpan.FromDays(3), "old");
            File.WriteAllText(_config, "new");

            await service.Restore(old);

            Assert.Equal("old", File.ReadAllText(_config));
            // Restoring a backup that has no file in storage throws InvalidOperationException.
            await Assert.ThrowsAsync<InvalidOperationException>(() => service.Restore(new ConfigurationBackup(new DateTime(2001, 1, 1))));
        }

        [Fact]
        public async Task PruningDeletesOldBackupsOnlyWhileANewerOneIsKept()
        {
            var service = await Service();
            // Both are over the one-month age but are kept while they are the only backups. Once a
            // one-day-old backup exists, both old ones are deleted.
            Existing(TimeSpan.FromDays(40), "1");
            Existing(TimeSpan.FromDays(50), "2");

            await service.DeleteOldBackups();
            Assert.Equal(2, service.GetBackups().Count());

            var recent = Existing(TimeSpan.FromDays(1), "3");
            await service.DeleteOldBackups();
            Assert.Equal(new[] { recent.Timestamp }, service.GetBackups().Select(b => b.Timestamp));
        }

        [Fact]
        public void FilesThatAreNoBackupsAreNotListed()
        {
            // A file in storage that Existing did not create is left out of the list, and a
            // missing folder lists nothing.
            File.WriteAllText(Path.Combine(_storage, "notes.backup"), "");
            var backup = Existing(TimeSpan.FromDays(1), "1");

            Assert.Equal(new[] { backup }, _storage.GetBackups());
            Assert.Empty(Path.Combine(_folder, "missing").GetBackups());
        }
    }
}
