using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lanviza.Core;
using Lanviza.Services;
using Lanviza.Services.Config;
using BodyPart = Lanviza.Services.Config.BodyPart;
using Species = Lanviza.Services.Config.Species;
using Xunit;

namespace Lanviza.Tests.LanvizaServices
{
    public class ProcedureCodesAndPrintingTests
    {
        /// <summary>
        /// Plays the program, which hands in the body parts it knows.
        /// </summary>
        private class KnownBodyParts : IBodyPartViewsService
        {
            /// <summary>
            /// Two species; the test results show only dog's parts being matched.
            /// </summary>
            public IEnumerable<Species> GetSpecies() => new[] { new Species("dog", "Dog"), new Species("cat", "Cat") };

            /// <summary>
            /// Dog has Thorax and Paw; any other species has only Thorax, with view DV.
            /// </summary>
            public IEnumerable<BodyPart> GetBodyParts(string speciesId) =>
                speciesId == "dog" ? new[] { new BodyPart("Thorax", "CHEST", "VD"), new BodyPart("Paw", "PAW", "DP") } : new[] { new BodyPart("Thorax", "CHEST", "DV") };

            /// <summary>
            /// Views depend only on the part name; species and view arguments are ignored.
            /// </summary>
            public IEnumerable<string> GetBodyPartViews(string speciesId, string bodyView, string bodyPartName) =>
                bodyPartName == "Thorax" ? new[] { "VD", "Lateral", "DV" } : new[] { "DP", "Oblique" };
        }

        [Fact]
        public void ProcedureCodesAreImportedFromATable()
        {
            var path = Path.GetTempFileName();
            // The CSV rows are: P1 is complete; P2 has no description or views; one row has no
            // code; P3 names a part the catalogue lacks.
            File.WriteAllText(path, "Code,Description,Body part,Views\nP1,Chest,thorax (chest),VD and Lateral\nP2,,Front paw,\n,Orphan,Thorax,VD\nP3,Tail,Tail,VD\n");
            try
            {
                var table = new TableReader().GetCsvTable(path);
                var columns = table.Columns.ToArray();

                var codes = new ImportProcedureCodes(new KnownBodyParts()).Import(table, columns[0], columns[1], columns[2], columns[3]).ToArray();

                // "thorax (chest)" matches Thorax under dog, and "VD and Lateral" splits into two
                // views. P2 takes its code as description and gets every known Paw view because
                // its views field is empty. The row without a code is dropped. P3 stays with no
                // views.
                Assert.Equal(new[] { "P1 Chest dog VD Thorax VD, Lateral", "P2 P2 dog DP Paw DP, Oblique", "P3 Tail " }, codes.Select(c => c.ToString()));
                // BodyPartExamined comes from the second BodyPart argument, so P1 has exactly one
                // view entry.
                Assert.Equal("CHEST", codes[0].Views.Single().BodyPartExamined);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void FujiImageSizeSplitsTheFilmIntoTheGridInItsOrientation()
        {
            // Swapping the grid arguments together with the orientation swaps width and height of
            // the result.
            Assert.Equal((2544, 1544), PrintingUtils.GetImageSizeForFuji(PrinterFilmSize._14x17in, 2, 1, PrintOrientation.Portrait));
            Assert.Equal((1544, 2544), PrintingUtils.GetImageSizeForFuji(PrinterFilmSize._14x17in, 1, 2, PrintOrientation.Landscape));
            // Supported resolutions per film size are fixed pairs, checked here for two sizes.
            Assert.Equal((1452, 1816), PrintingUtils.GetSupportedImageResolutionForFujiPrinter(PrinterFilmSize._8x10in));
            Assert.Equal((2132, 2996), PrintingUtils.GetSupportedImageResolutionForFujiPrinter(PrinterFilmSize.A3));
        }

        [Fact]
        public void EmergencyUserNameIsEmbedded()
        {
            // Reads the string from the assembly's compiled resources.
            Assert.Equal("Emergency", Lanviza.Services.Properties.Resources.Emergency);
        }
    }
}
