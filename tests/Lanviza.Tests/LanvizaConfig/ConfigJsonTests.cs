/*
 * Serializes config types with Newtonsoft.Json and reads them back, as the repositories do. It
 * checks that immutable types rebuild through their constructors, that DicomTag values compare by
 * group and element, that ToString and name normalization survive, and that default backup
 * settings count as not initialized.
 */
using System;
using System.Linq;
using Lanviza.Config;
using Newtonsoft.Json;
using Xunit;

namespace Lanviza.Tests.LanvizaConfig
{
    public class ConfigJsonTests
    {
        // The way the config repositories write and read them.
        private static T RoundTrip<T>(T value) => JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(value, Formatting.Indented));

        [Fact]
        public void ProcedureCodesReadBackWithTheirTagsAndViews()
        {
            // Only the first three values and the last two of these appear in
            // ProcedureCode.ToString; "CHEST" does not.
            var views = new BodyPartViewsConfig("Dog", "VD", "Thorax", "CHEST", "Left", "Right");
            var config = new ProcedureCodesConfig(DicomTag.ScheduledProcedureStepID, new[] { DicomTag.RequestedProcedureID, DicomTag.RequestedProcedureDescription },
                new[] { new ProcedureCode("P1", "Chest", views), new ProcedureCode("P2", "Chest again", views) }, true);

            var copy = RoundTrip(config);

            Assert.Equal(DicomTag.ScheduledProcedureStepID, copy.CodeTag);
            // The named tags come back equal to tags built from group and element: (0040,1001) and
            // (0032,1060).
            Assert.Equal(new[] { new DicomTag(0x40, 0x1001), new DicomTag(0x32, 0x1060) }, copy.Tags);
            // Each code prints its code and description, then the view's first three values, then
            // its last two joined by ", ".
            Assert.Equal(new[] { "P1 Chest Dog VD Thorax Left, Right", "P2 Chest again Dog VD Thorax Left, Right" }, copy.Codes.Select(c => c.ToString()));
            Assert.Equal("CHEST", copy.Codes.First().Views.Single().BodyPartExamined);
            Assert.True(copy.IsAutoAddingCodes);
        }

        [Fact]
        public void ImmutableSettingsReadBackThroughTheirConstructors()
        {
            var backup = RoundTrip(new ConfigurationBackupSettings(new TimeInterval<int>(2, TimeUnit.Day), new TimeInterval<int>(1, TimeUnit.Month), "store", "config.json"));
            // Both intervals were set, so IsInitialized reads true after the round trip.
            Assert.Equal((new TimeInterval<int>(2, TimeUnit.Day), new TimeInterval<int>(1, TimeUnit.Month), "store", "config.json", true),
                (backup.BackupInterval, backup.KeepInterval, backup.Storage, backup.ConfigurationPath, backup.IsInitialized));

            var crops = RoundTrip(new PredefinedCropSizesConfig(new PredefinedCropSize(8, 10, Units.IN), new[] { new PredefinedCropSize(24, 30, Units.CM, 1, 2) }));
            Assert.Equal((8.0, 10.0, Units.IN), (crops.DefaultSize.Width, crops.DefaultSize.Height, crops.DefaultSize.Units));
            Assert.Equal((24.0, 30.0, 1.0, 2.0), crops.Sizes.Select(s => (s.Width, s.Height, s.HorizontalOffset, s.VerticalOffset)).Single());

            var import = RoundTrip(new ImportStudiesConfig(new[] { new ImportFileMapping(new[] { new ImportColumnMapping("  Patient   Name ", StudyField.PatientName, TableColumnType.String, null, true) }) }));
            var column = import.KnownMappings.Single().ColumnMappings.Single();
            // The name is trimmed and its inner runs of spaces collapse to one, giving "Patient
            // Name".
            Assert.Equal(("Patient Name", StudyField.PatientName, true), (column.ColumnName.NormalizedName, column.Field, column.IsUsed));
        }

        [Fact]
        public void DefaultBackupSettingsAreNotInitialized()
        {
            Assert.False(default(ConfigurationBackupSettings).IsInitialized);
            // A default BackupInterval alone is enough to leave the settings not initialized.
            Assert.False(new ConfigurationBackupSettings(default, new TimeInterval<int>(1, TimeUnit.Day), "s", "c").IsInitialized);
        }

        [Fact]
        public void ColumnsThatDifferOnlyInSpacingCollideByNormalizedName()
        {
            var mapping = new ImportFileMapping(new[]
            {
                new ImportColumnMapping("Patient Name", StudyField.PatientName, TableColumnType.String, null, true),
                new ImportColumnMapping("Patient  Name", StudyField.PatientName, TableColumnType.String, null, true)
            });

            // By raw name the two columns are distinct keys. By normalized name they collide, and
            // that throws ArgumentException.
            Assert.Equal(2, mapping.GetMappingsByName().Count);
            Assert.Throws<ArgumentException>(() => mapping.GetMappingsByNormalizedName());
        }
    }
}
