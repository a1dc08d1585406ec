/*
 * Writes, reads and extracts ZIP archives with System.IO.Compression. WriteArchive and ReadArchive
 * leave the outer stream open. ReadArchive yields entries lazily, and Extract finishes each entry
 * through UnpackEntry before asking for the next one, while the archive is still open.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Threading.Tasks;

namespace Lanviza.Common.Utils
{
    [Obfuscation(Exclude = false, Feature = "rename")]
    public static class Zip
    {
        /// <summary>
        /// Запись ZIP-архива
        /// </summary>
        /// <param name="entries">Записи для упаковки в архив</param>
        /// <param name="output">Выходной поток</param>
        public static async Task WriteArchive(IEnumerable<(string Name, Stream Stream)> entries, Stream output)
        {
            // leaveOpen keeps output usable after the archive is disposed, and disposing is what
            // completes the archive.
            using (ZipArchive archive = new ZipArchive(output, ZipArchiveMode.Create, true))
            {
                foreach (var (name, itemStream) in entries)
                {
                    using (Stream entryStream = archive.CreateEntry(name).Open())
                    {
                        // Each source stream is copied from its current position and is left for
                        // the caller to dispose.
                        await itemStream.CopyToAsync(entryStream);
                        await entryStream.FlushAsync();
                    }
                }
            }
        }

        /// <summary>
        /// Чтение ZIP-архива
        /// </summary>
        /// <param name="archiveStream">Входной поток</param>
        /// <returns>Список записей из архива</returns>
        public static IEnumerable<(string Name, Stream Stream)> ReadArchive(Stream archiveStream)
        {
            // The archive is disposed when enumeration ends, so each yielded stream has to be read
            // before the loop finishes.
            using (ZipArchive archive = new ZipArchive(archiveStream, ZipArchiveMode.Read, true))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    yield return (entry.FullName, entry.Open());
                }
            }
        }

        /// <summary>
        /// Распаковка архива
        /// </summary>
        /// <param name="archive">Путь к архиву</param>
        /// <param name="targetPath">Путь для распаковки</param>
        public static async Task Extract(string archive, string targetPath)
        {
            targetPath = Path.GetFullPath(targetPath);
            // The trailing separator lets UnpackEntry's prefix test tell the target apart from a
            // sibling with a longer name, such as out2 beside out.
            if (!targetPath.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                targetPath += Path.DirectorySeparatorChar;
            }

            using (FileStream file = File.OpenRead(archive))
            {
                foreach (var (entryPath, stream) in ReadArchive(file))
                {
                    await UnpackEntry(entryPath, stream, targetPath);
                }
            }
        }

        public static async Task UnpackEntry(string entryPath, Stream stream, string targetPath)
        {
            using (stream)
            {
                var file = Path.GetFullPath(Path.Combine(targetPath, entryPath));
                // Entries whose full path falls outside the target, such as ../x.txt resolving
                // beside it, are skipped without error.
                if (!file.StartsWith(Path.GetFullPath(targetPath), StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }

                // A name ending in '/' is a directory entry and produces no file.
                if (entryPath[entryPath.Length - 1] == '/')
                {
                    Directory.CreateDirectory(file);
                    return;
                }

                Directory.CreateDirectory(Path.GetDirectoryName(file));
                // File.Create overwrites an existing file with the same name.
                using (FileStream target = File.Create(file))
                {
                    await stream.CopyToAsync(target);
                }
            }
        }
    }
}
