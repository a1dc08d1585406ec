/*
 * Writes an archive with Zip.WriteArchive, reads its entry names back in order, and extracts it
 * with Zip.Extract. Zip.UnpackEntry must create missing folders and must not write an entry whose
 * path leaves the target folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Lanviza.Common.Utils;
using Xunit;

namespace Lanviza.Tests.LanvizaCommon
{
    public class ZipTests
    {
        /// <summary>
        /// Wraps a string as a UTF-8 stream for use as entry content.
        /// </summary>
        private static Stream Text(string s) => new MemoryStream(Encoding.UTF8.GetBytes(s));

        [Fact]
        public async Task WrittenArchiveReadsAndExtractsBack()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            string archive = folder + ".zip";
            try
            {
                using (var output = File.Create(archive))
                {
                    // A name ending in "/" with empty content is a folder entry. The names read
                    // back must keep the written order.
                    await Zip.WriteArchive(new[] { ("sub/", Text("")), ("sub/a.txt", Text("alpha")), ("b.txt", Text("beta")) }, output);
                }

                using (var input = File.OpenRead(archive))
                {
                    Assert.Equal(new[] { "sub/", "sub/a.txt", "b.txt" }, Zip.ReadArchive(input).Select(e => e.Name).ToArray());
                }

                await Zip.Extract(archive, folder);

                Assert.Equal("alpha", File.ReadAllText(Path.Combine(folder, "sub", "a.txt")));
                Assert.Equal("beta", File.ReadAllText(Path.Combine(folder, "b.txt")));
            }
            finally
            {
                File.Delete(archive);
                // Extract created the folder, so a recursive delete removes it with everything
                // inside.
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public async Task NestedFileWithoutAFolderEntryIsExtracted()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            try
            {
                // No "sub/" folder entry comes first, so UnpackEntry must create the folder
                // itself.
                await Zip.UnpackEntry("sub/a.txt", Text("alpha"), folder);

                Assert.Equal("alpha", File.ReadAllText(Path.Combine(folder, "sub", "a.txt")));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public async Task EntryOutsideTheTargetIsNotWritten()
        {
            // The target sits inside a unique parent folder, so a file escaping one level up would
            // land in that parent, where the check looks. The parent is then deleted whole.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "target");
            Directory.CreateDirectory(folder);
            try
            {
                // The "../" entry is skipped without an exception, since the await completes
                // normally.
                await Zip.UnpackEntry("../escaped.txt", Text("x"), folder);

                Assert.False(File.Exists(Path.Combine(folder, "..", "escaped.txt")));
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(folder), true);
            }
        }
    }
}
