/*
 * Supplies process-wide paths and product metadata for the running application as static, lazily
 * cached values. Most properties read the entry assembly and its file version resource once and
 * keep the result in a private field. Data lives under CompanyName and ProductName inside the
 * common application data folder. On first use, DefaultConfigFileName also moves the config and
 * database files there from older per-user locations. Resource lookups search the data folder
 * first and the executable folder second.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Lanviza.Common.Utils
{
    public static class VEnvironment
    {
        private static string _appDataPath;
        private static string _companyName;
        private static string _defaultConfigFileName;
        private static Assembly _executableAssembly;
        private static string _executableFile;
        private static string _executablePath;
        private static string _productName;
        private static string _productVersion;
        private static string _copyright;

        private static string _productDescription;
        private static FileVersionInfo _fileVersionInfo;

        /// <summary>
        /// The overrides are read on every access, but AppDataPath and DefaultConfigFileName cache
        /// results built from them, so set them before either is first read.
        /// </summary>
        public static string ProductNameOverride;
        public static string DefaultConfigFileNameOverride;

        public static string DetectorsPath => Path.Combine(HardwarePath, "Detectors");

        public static string HardwarePath => Path.Combine(ExecutablePath, "Hardware");

        public static string ExecutablePath => _executablePath ?? (_executablePath = Path.GetDirectoryName(ExecutableFile));

        public static string ExecutableFile => _executableFile ?? (_executableFile = ExecutableAssembly.Location);

        public static Assembly ExecutableAssembly => _executableAssembly ?? (_executableAssembly = Assembly.GetEntryAssembly());
        public static string ProductName => ProductNameOverride ?? _productName ?? (_productName = GetFileVersionInfo().ProductName);

        /// <summary>
        /// True when the product name ends with "viewer" in any letter case; a null name gives
        /// false.
        /// </summary>
        public static bool IsViewer => ProductName?.EndsWith("viewer", StringComparison.OrdinalIgnoreCase) ?? false;

        public static string ProductDescription => _productDescription ?? (_productDescription = ExecutableAssembly.GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false)
                                                                    .OfType<AssemblyDescriptionAttribute>()
                                                                    .FirstOrDefault()
                                                                    ?.Description);

        public static string CompanyName => _companyName ?? (_companyName = GetFileVersionInfo().CompanyName);
        public static string Copyright => _copyright ?? (_copyright = GetFileVersionInfo().LegalCopyright);

        public static string ProductVersion
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(_productVersion))
                {
                    return _productVersion;
                }

                var fileVersionInfo = GetFileVersionInfo();
                // The file version, a space, then the product version; ProductDate parses the part
                // after the space.
                _productVersion = fileVersionInfo.FileVersion + " " + fileVersionInfo.ProductVersion;
                return _productVersion;
            }
        }

        private static int _revisionNumber = -1;
        private static DateTime? _productDate;

        public static DateTime ProductDate
        {
            get
            {
                try
                {
                    // When the second space-separated token is not a date, FormatException yields
                    // the current time, which is not cached, so parsing is tried again on every
                    // call.
                    return _productDate ?? (DateTime)(_productDate = DateTime.Parse(ProductVersion.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)[1]));
                }
                catch (FormatException)
                {
                    return DateTime.Now;
                }
            }
        }

        /// <summary>
        /// -1 means not yet computed; GetRevision cannot return it because both version parts are
        /// non-negative.
        /// </summary>
        public static int RevisionNumber => _revisionNumber != -1 ? _revisionNumber : (_revisionNumber = GetRevision());

        /// <summary>
        /// The common application data folder is shared by all users; OldAppDataPath is the same
        /// layout under the roaming per-user folder.
        /// </summary>
        public static string AppDataPath => _appDataPath ?? (_appDataPath = GetDataPath(Environment.SpecialFolder.CommonApplicationData));

        public static string OldAppDataPath => _oldAppDataPath ?? (_oldAppDataPath = GetDataPath(Environment.SpecialFolder.ApplicationData));

        public static string DefaultConfigFileName
        {
            get
            {
                if (_defaultConfigFileName != null)
                {
                    return _defaultConfigFileName;
                }

                // Migration on first read: the config goes from the per-user folder to the common
                // one, and the database and its log go from the user profile to DbPath. CopyFile
                // skips a file whose target already exists or whose source is missing, so later
                // runs do not overwrite data.
                string appdatafile = GetConfigPath(AppDataPath);
                string oldAppDataFile = GetConfigPath(OldAppDataPath);

                CopyFile(oldAppDataFile, appdatafile);

                string dbfileOld = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Lanviza.mdf");
                string dbfile = DbFilePath;

                CopyFile(dbfileOld, dbfile);


                string dbLogfileOld = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), @"Lanviza_log.ldf");
                string dbLogFile = DbLogFilePath;

                CopyFile(dbLogfileOld, dbLogFile);

                // Originals are renamed even when their copy was skipped. A failure, such as an
                // existing .old file, stops the remaining renames but is ignored, and the config
                // path is still returned and cached.
                try
                {
                    RenameToOldFileName(oldAppDataFile);
                    RenameToOldFileName(dbfileOld);
                    RenameToOldFileName(dbLogfileOld);
                }
                catch
                {
                }

                return _defaultConfigFileName = appdatafile;
            }
        }

        private static string DbLogFilePath => Path.Combine(DbPath, @"Lanviza_log.ldf");

        /// <summary>
        /// Built from CompanyName and a fixed folder name, so it does not change with ProductName
        /// or its override.
        /// </summary>
        private static string DbPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), CompanyName, "Lanviza");

        public static string DbFilePath => Path.Combine(DbPath, "Lanviza.mdf");

        private static string _oldAppDataPath;

        private static void CopyFile(string oldFileName, string newFileName)
        {
            if (!File.Exists(newFileName) && File.Exists(oldFileName))
            {
                EnsurePath(newFileName);
                File.Copy(oldFileName, newFileName);
                // Everyone gets full control so that other accounts on the machine can open the
                // copied file.
                SetFullControlForAllUsersOnFile(newFileName);
            }
        }

        private static void RenameToOldFileName(string fileName)
        {
            if (File.Exists(fileName))
            {
                // Inserts .old before the extension, so dir\Cfg.json becomes dir\Cfg.old.json;
                // File.Move throws if that name already exists.
                File.Move(fileName, Path.Combine(Path.GetDirectoryName(fileName), Path.GetFileNameWithoutExtension(fileName)) + ".old" + Path.GetExtension(fileName));
            }
        }

        public static void SetFullControlForAllUsersOnFile(string fileName)
        {
            FileInfo fileInfo = new FileInfo(fileName);
            FileSecurity fileSec = fileInfo.GetAccessControl();

            string allUsersId = new SecurityIdentifier(WellKnownSidType.WorldSid, null).Value;
            // Adds the rule only when no explicit or inherited rule already allows FullControl to
            // the Everyone SID, so repeated calls do not add it again.
            if (fileSec.GetAccessRules(true, true, typeof(SecurityIdentifier)).OfType<FileSystemAccessRule>().All(r => r.IdentityReference?.Value != allUsersId ||
                                                                                                                       r.FileSystemRights != FileSystemRights.FullControl ||
                                                                                                                       r.AccessControlType != AccessControlType.Allow))
            {
                fileSec.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                                                               FileSystemRights.FullControl,
                                                               AccessControlType.Allow));
                fileInfo.SetAccessControl(fileSec);
            }
        }

        private static int GetRevision()
        {
            var fileInfo = GetFileVersionInfo();
            // For example, build part 12 and private part 345 give 120345.
            return fileInfo.FileBuildPart * 10000 + fileInfo.FilePrivatePart;
        }

        private static FileVersionInfo GetFileVersionInfo() => _fileVersionInfo ?? (_fileVersionInfo = FileVersionInfo.GetVersionInfo(ExecutableFile));

        private static string GetDataPath(Environment.SpecialFolder rootFolder)
        {
            return Path.Combine(Environment.GetFolderPath(rootFolder),
                                CompanyName,
                                ProductName);
        }

        private static string GetConfigPath(string rootPath)
        {
            // With the override set, the name is the override plus ".json". Otherwise it is the
            // product name, a space only if the name already contains one, then "Config.json", so
            // "A B" gives "A B Config.json" and "AB" gives "ABConfig.json".
            return Path.Combine(rootPath, DefaultConfigFileNameOverride != null ? DefaultConfigFileNameOverride + ".json" : ProductName + (ProductName.Contains(" ") ? " " : string.Empty) + "Config.json");
        }

        public static string LogsPath => Path.Combine(AppDataPath, "Logs");

        public static string DicomLogPath => Path.Combine(AppDataPath, "Logs", $"DICOM_{DateTime.Today:yyyy-MM-dd}.log");

        public static string GetResourceFile(params string[] names)
        {
            // Every name is tried in the data folder before any name in the executable folder, in
            // the given order; null means none exists.
            var file = names.Select(name => Path.Combine(AppDataPath, "Resources", name)).FirstOrDefault(File.Exists);
            if (file == null)
            {
                file = names.Select(name => Path.Combine(ExecutablePath, "Resources", name)).FirstOrDefault(File.Exists);
            }
            return file;
        }

        public static Uri GetResourceUri(string value)
        {
            // Strings starting with / or \ become relative URIs; anything else must be absolute,
            // or the Uri constructor throws UriFormatException.
            return !string.IsNullOrWhiteSpace(value) ? GetResourceUri(new Uri(value, value.StartsWith("/") || value.StartsWith("\\") ? UriKind.Relative : UriKind.Absolute)) : null;
        }

        public static Uri GetResourceUri(object value)
        {
            if (!(value is Uri uri))
            {
                return null;
            }

            if (uri.IsAbsoluteUri)
            {
                return !File.Exists(uri.LocalPath) ? null : uri;
            }

            var uriStr = uri.OriginalString.ToLower().Replace("/", "\\");
            // Only the part after the last "resources\" folder is kept, and 10 is that marker's
            // length. For example, "/Images/Resources/Icons/A.png" becomes "icons\a.png", which
            // GetResourceFile then looks up in both Resources folders.
            var resourcesIndex = uriStr.LastIndexOf("resources\\", StringComparison.Ordinal);
            if (resourcesIndex >= 0)
            {
                string fileName = uriStr.Substring(resourcesIndex + 10);
                var file = GetResourceFile(fileName);
                return file != null ? new Uri(file, UriKind.Absolute) : null;
            }

            return null;
        }

        public static string GetResourceUsage()
        {
            GC.Collect();
            Process proc = Process.GetCurrentProcess();
            // Integer division drops the fraction before formatting, so the figure is whole
            // megabytes: 157286400 bytes shows as 150 Mb. A forced collection runs before the
            // counters are sampled.
            return $"Current resource counters: Threads={proc.Threads.Count}, Handles={proc.HandleCount}, RAM={proc.WorkingSet64 / 1024 / 1024:0.### Mb}";
        }

        public static Uri MakePackUri(string relativeFile)
        {
            // The first comma-separated part of the assembly's full name is its simple name, which
            // gives a WPF pack URI for relativeFile inside the entry assembly.
            return new Uri("pack://application:,,,/"
                           + ExecutableAssembly.ToString().Split(',')[0]
                           + ";component/"
                           + relativeFile);
        }

        /// <summary>
        /// Проверяет, есть ли путь по имени файла name и создаёт его, если отсутствует
        /// </summary>
        /// <param name="path">Имя файла с путём до него</param>
        public static void EnsurePath(string path)
        {
            var directoryName = Path.GetDirectoryName(path);
            if (string.IsNullOrEmpty(directoryName))
            {
                return;
            }

            if (!Directory.Exists(directoryName))
            {
                Directory.CreateDirectory(directoryName);
            }
        }

        public static string GetValidFileName(string name)
        {
            // Removes every character that is invalid in file names, then trims whitespace, so "
            // a:b?.txt " becomes "ab.txt".
            return new string(name.Where(c => !Path.GetInvalidFileNameChars().Contains(c)).ToArray()).Trim();
        }

        public static void SetDbFilesAccess()
        {
            SetFullControlForAllUsersOnFile(DbFilePath);
            SetFullControlForAllUsersOnFile(DbLogFilePath);
        }
    }
}
