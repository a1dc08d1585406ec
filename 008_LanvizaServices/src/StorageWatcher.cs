/*
 * Watches free space on the drive that holds the image folder and hands the oldest-shot studies to
 * a callback when space falls to or below the configured minimum. Start launches one long-running
 * loop that checks every five seconds. Each check refreshes RemainingStorage and
 * RemainingStoragePercent and raises RemainingStorageChanged. Errors zero both values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Lanviza.Config;
using Lanviza.Common.Utils;
using Lanviza.Database.Model;
using Lanviza.Interfaces;

namespace Lanviza.Services
{
    public class StorageWatcher : IStorageWatcher
    {
        private readonly IConfig<ImagesStorageConfig> _config;
        private readonly ILogger<StorageWatcher> _log;
        private readonly IStudyRepository _studyRepository;
        private Func<IEnumerable<Study>, Task> _showFreeStorageDialog;
        /// <summary>
        /// Guarded by _startingLock so that concurrent Start calls launch only one loop.
        /// </summary>
        private bool _isStarted;
        private readonly object _startingLock = new object();

        public StorageWatcher(
            IConfig<ImagesStorageConfig> config,
            ILogger<StorageWatcher> log,
            IStudyRepository studyRepository)
        {
            _config = config;
            _log = log;
            _studyRepository = studyRepository;
        }

        public void Start(Func<IEnumerable<Study>, Task> showFreeStorageDialog)
        {
            lock (_startingLock)
            {
                // Later calls return without replacing the callback, so the first delegate stays
                // in use.
                if (_isStarted)
                    return;

                _isStarted = true;
                _showFreeStorageDialog = showFreeStorageDialog;
                Task.Factory.StartNew(Watcher, TaskCreationOptions.LongRunning).SafeRunAndForget(exception =>
                {
                    _log.LogError(exception, "Can't perform storage size check");
                });
            }
        }

        async Task Watcher()
        {
            while (true)
            {
                try
                {
                    var prefs = _config.Get();
                    var isStorageOk = IsStorageOk(prefs.ImageFolder);
                    if (!isStorageOk && _showFreeStorageDialog != null)
                    {
                        // Awaited before the delay, so the next check waits until the callback's
                        // task finishes.
                        var studies = _studyRepository.GetStudiesWithOldestShots(prefs.ShotsToDelete);
                        await _showFreeStorageDialog(studies);
                    }
                }
                catch (Exception e)
                {
                    _log.LogError(e, "Unable to watch for the storage size");
                    // Zeroing and raising the event means listeners see 0 after a failure rather
                    // than the last good numbers.
                    UpdateRemainingDriveSpace(0, 0);
                }

                await Task.Delay(TimeSpan.FromSeconds(5));
            }
        }

        private double UpdateRemainingDriveSpace(string filePath)
        {
            // DriveInfo is built from the root, e.g. "C:\Images" gives "C:\".
            var drivePath = Path.GetPathRoot(filePath);
            var diskInfo = new DriveInfo(drivePath);
            if (diskInfo.IsReady)
            {
                var availableFreeSpace = diskInfo.AvailableFreeSpace;
                var totalSize = diskInfo.TotalSize;

                UpdateRemainingDriveSpace(availableFreeSpace, totalSize);
            }
            else
            {
                _log.LogDebug("Drive " + drivePath + " is not ready.");
                UpdateRemainingDriveSpace(0, 0);
            }

            // This is the gigabyte value just stored, or 0 when the drive is not ready.
            return RemainingStorage;
        }

        private void UpdateRemainingDriveSpace(long availableFreeSpace, long totalSize)
        {
            // Zero free space returns early, which also avoids dividing by a zero totalSize on the
            // (0, 0) calls.
            if (availableFreeSpace == 0)
            {
                RemainingStorage = 0;
                RemainingStoragePercent = 0;
            }
            else
            {
                // Decimal gigabytes: 50,000,000,000 bytes gives 50.0. The percent is a fraction
                // from 0 to 1, e.g. 50e9 / 500e9 = 0.1.
                RemainingStorage = availableFreeSpace / 1e9;
                RemainingStoragePercent = (double) availableFreeSpace / totalSize;
            }

            RemainingStorageChanged?.Invoke();
        }

        public event Action RemainingStorageChanged;

        public double RemainingStorage { get; private set; }

        public double RemainingStoragePercent { get; private set; }

        public bool IsStorageOk(string location, double? storageLimit = null)
        {
            var remainingStorage = UpdateRemainingDriveSpace(location);
            // Each call also refreshes the properties and raises the event. The comparison is
            // strict, so with a limit of 10 and exactly 10.0 GB free, storage is not OK.
            return remainingStorage > (storageLimit ?? _config.Get().StorageMinSizeGB);
        }
    }
}
