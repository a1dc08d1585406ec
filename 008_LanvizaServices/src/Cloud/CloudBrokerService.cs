/*
 * Uploads DICOM studies to a cloud PACS and exposes login state and cloud settings to callers,
 * with the settings persisted through a config repository. A two-second timer drives background
 * syncs, running them inside an optional daily time window and separately when retrying is on.
 * Every upload path goes through a single upload semaphore, selects the current organization and
 * location on the cloud client, and may first embed a sidecar ".mtd" JSON file into the image as a
 * rewritten ".dcm" copy. Instances the cloud reports back with a retrieve URL are deleted and
 * queued, then sent again once after a short delay. Login, authorization and logout keep CloudData
 * in step and raise IsLoggedInChanged whenever it is set.
 */
using Dicom;
using Dicom.Imaging;
using DicomLibrary;
using Lanviza.Common.Utils;
using Lanviza.Services.Cloud.Models;
using Lanviza.Services.Utils;
using GoogleFirebaseAuthLib.AuthProviders;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Lanviza.Config;

namespace Lanviza.Services.Cloud
{
    /// <summary>
    /// Shared state between the timer callback and public calls: _uploadSync serializes every
    /// upload, _loginSync serializes Login, and the reupload fields are valid only while
    /// SyncStudies holds _uploadSync.
    /// </summary>
    public class CloudBrokerService : ICloudBrokerService
    {
        private const string DCM_EXTENSION = ".dcm";

        private readonly IConfigRepository<CloudConfig> _config;
        private readonly ILogger<CloudBrokerService> _log;
        private readonly SemaphoreSlim _connectionSync = new(1, 1);
        private readonly SemaphoreSlim _loginSync = new(1, 1);
        private readonly SemaphoreSlim _uploadSync = new(1, 1);
        private GALNONIXClient _galnonixClient;
        private PostLoginModel _cloudData;

        private readonly GalnonixAuthClient _galnonixAuthClient;
        private readonly Timer _timer;
        /// <summary>
        /// Timer period, fixed at two seconds; the minute-based sync and retry intervals are
        /// enforced inside the callback against _lastSync and _lastRetry.
        /// </summary>
        private TimeSpan _syncInterval;
        private readonly ICloudFilesRepository _cloudFilesRepository;
        /// <summary>
        /// Both start at DateTime.MinValue, so the first tick that qualifies triggers a sync
        /// immediately.
        /// </summary>
        private DateTime _lastSync;
        private DateTime _lastRetry;
        /// <summary>
        /// Time the first instance of the current batch was queued for reupload; null means nothing
        /// needs a second pass.
        /// </summary>
        private DateTime? _firstReuploadRequestTime;
        private readonly IStudyFailedSetter _studyRepository;
        /// <summary>
        /// Set only during the second pass so StoreInternal uploads queued files normally instead
        /// of queueing them again.
        /// </summary>
        private bool _isReuploading;

        private IList<string> _studiesToReupload = new List<string>();

        public CloudBrokerService(ICloudFilesRepository cloudFilesRepository, IConfigRepository<CloudConfig> config, ILogger<CloudBrokerService> log, IStudyFailedSetter studyRepository)
        {
            _config = config;
            _log = log;
            _cloudFilesRepository = cloudFilesRepository;
            _galnonixAuthClient = new GalnonixAuthClient(_config, _log);
            _galnonixClient = new GALNONIXClient(_galnonixAuthClient, _log);
            _syncInterval = TimeSpan.FromSeconds(2);
            // The timer starts as soon as the service is built, but its callback does nothing
            // until a login has populated CloudData.
            _timer = new Timer(SyncStudies, null, _syncInterval, _syncInterval);
            _studyRepository = studyRepository;
        }

        /// <summary>
        /// Timer callback. It only decides whether to start a sync; the sync itself runs
        /// fire-and-forget with errors logged, and overlapping runs wait on _uploadSync.
        /// </summary>
        private void SyncStudies(object state)
        {
            if (!IsLoggedIn)
                return;

            if (ScheduledSyncEnabled)
            {
                TimeSpan now = DateTime.Now.TimeOfDay, start = ScheduledSyncStart.TimeOfDay, end = ScheduledSyncEnd.TimeOfDay;
                // A start later than the end means the window wraps past midnight: with start
                // 22:00 and end 06:00, 23:30 and 05:00 qualify while 12:00 does not.
                if (start <= end ? now >= start && now <= end : now >= start || now <= end)
                {
                    // SyncInterval is in minutes; with the default 10 and a last sync at 14:00,
                    // the next one starts on the first tick after 14:10 that falls inside the
                    // window.
                    if (_lastSync.AddMinutes((double)SyncInterval) < DateTime.Now)
                    {
                        _lastSync = DateTime.Now;
                        TaskUtils.SafeRunAndForget(SyncStudies(), e => _log.LogError(e, "Can't send studies to the cloud"));
                    }
                }
            }

            // Retrying is independent of the schedule window, so both branches can start a sync in
            // the same tick.
            if (IsRetrying && _lastRetry.AddMinutes((double)RetryInterval) < DateTime.Now)
            {
                _lastRetry = DateTime.Now;
                TaskUtils.SafeRunAndForget(SyncStudies(), e => _log.LogError(e, "Can't send studies to the cloud"));
            }
        }

        public decimal RetryInterval
        {
            // Falls back to 30 minutes when no config is loaded; the setter, unlike the getter,
            // reads the config without a null check.
            get => _config.Get()?.RetryInterval ?? 30;
            set
            {
                if (value == _config.Get().RetryInterval)
                    return;

                TaskUtils.SafeRunAndForget(UpdateAndSaveConfig(c => c.RetryInterval = value), e => _log.LogError(e, "Can't save config"));
            }
        }

        /// <summary>
        /// Uploads every file the repository selects from the directory, then makes one reupload
        /// pass over instances the cloud handed back.
        /// </summary>
        public async Task SyncStudies(string directory = null, bool isMigration = false)
        {
            directory = directory ?? _config.Get().LocalStorageDirectory;

            // A failed login ends the call quietly without raising an error.
            if (!IsLoggedIn)
            {
                await Login();
                if (!IsLoggedIn)
                    return;
            }

            EnsureOrganization();
            await _uploadSync.WaitAsync().ConfigureAwait(false);
            try
            {
                // Selection happens inside the lock so concurrent syncs do not pick up the same
                // batch.
                IEnumerable<string> f = _cloudFilesRepository.SelectFilesToUpload(directory, !isMigration);
                _studiesToReupload.Clear();
                _firstReuploadRequestTime = null;

                await Store(isMigration, f);

                if (_firstReuploadRequestTime.HasValue)
                {
                    TimeSpan d = DateTime.Now - _firstReuploadRequestTime.Value;
                    // The second pass starts no earlier than five seconds after the first queued
                    // instance; for example, if that was queued 2 s before the first pass ended,
                    // the delay is 3 s, and if 7 s have passed there is no wait.
                    TimeSpan delay = TimeSpan.FromSeconds(5) - d;

                    if (delay.TotalMilliseconds > 0)
                    {
                        await Task.Delay(delay);
                    }

                    _isReuploading = true;

                    await Store(isMigration, _studiesToReupload);
                }
            }
            finally
            {
                // Reset here so an exception in either pass cannot leave later uploads stuck in
                // reupload mode.
                _isReuploading = false;
                _uploadSync.Release();
            }
        }

        /// <summary>
        /// Per-file loop used by SyncStudies. It stops as soon as the session is gone and swallows
        /// each file's exception so one bad file does not abort the batch; StoreInternal has
        /// already raised the Error event for it.
        /// </summary>
        private async Task Store(bool isMigration, IEnumerable<string> studies)
        {
            EnsureOrganization();
            foreach (string f in studies)
            {
                if (!IsLoggedIn)
                    return;

                try
                {
                    await StoreInternal(f, isMigration);
                }
                catch
                {
                    // Ignore.
                }
            }
        }

        public bool IsLoggedIn => CloudData is not null;

        public MigrationInterval MigrationInterval
        {
            // MigrationDate is derived from this value.
            get => _config.Get()?.MigrationInterval ?? MigrationInterval.LastYear;
            set
            {
                if (value == _config.Get().MigrationInterval)
                    return;

                TaskUtils.SafeRunAndForget(UpdateAndSaveConfig(c => c.MigrationInterval = value), e => _log.LogError(e, "Can't save config"));
            }
        }

        /// <summary>
        /// For values up to LastYear the cut-off is (value + 1) × 3 months back, so an underlying
        /// value of 1 gives six months before today; TwoYears gives two years, and any other value
        /// gives one year.
        /// </summary>
        public DateTime MigrationDate =>
            this.MigrationInterval switch
            {
                <= MigrationInterval.LastYear => DateTime.Today.AddMonths(-((int)this.MigrationInterval + 1) * 3),
                MigrationInterval.TwoYears => DateTime.Today.AddYears(-2),
                _ => DateTime.Today.AddYears(-1),
            };

        /// <summary>
        /// A false result from the cloud marks the study's last sending as failed in the study
        /// repository before the result is returned.
        /// </summary>
        public async Task<bool> SendReadStudyRequest(string studyId, TeleRadiologyReadRequestModel metadata, string wnsUri)
        {
            EnsureOrganization();
            bool result = await _galnonixClient.SendReadStudyRequest(studyId, metadata, wnsUri);
            if (!result)
            {
                await _studyRepository.SetLastSendingFailed(studyId);
            }
            return result;
        }

        public Task<string> GetTeleRadiologyReport(string studyUUID, string reportId, string reportURI)
        {
            return _galnonixClient.GetTeleRadiologyReport(studyUUID, reportId, reportURI);
        }

        /// <summary>
        /// When logged out, returns an empty array without contacting the cloud.
        /// </summary>
        public async Task<TeleRadiologyNotificationModel[]> RequestNotifications()
        {
            if (!IsLoggedIn)
            {
                return [];
            }
            EnsureOrganization();
            return await _galnonixClient.RequestNotifications();
        }

        /// <summary>
        /// Interactive sign-in. After a successful sign-in it loads the user data with Login if
        /// needed, and if that still leaves no session it logs out so the state and
        /// IsLoggedInChanged are consistent; any exception also logs out and returns the message as
        /// ErrorStatement.
        /// </summary>
        public async Task<GALNONIXLoginResult> Authorize(FirebaseSignInParam param)
        {
            _log.LogDebug("Cloud authorization started");
            try
            {
                var authResult = await AuthorizeInternal(param);
                if (authResult.IsError)
                {
                    return authResult;
                }
                //reload user data
                if (!IsLoggedIn)
                {
                    await Login();
                }
                if (!IsLoggedIn)
                {
                    await Logout();
                }
                return new GALNONIXLoginResult
                {
                    IsError = !IsLoggedIn
                };
            }
            catch (Exception ex)
            {
                _log.LogError(ex, "Error while connecting to Cloud Pacs");
                await Logout();

                return new GALNONIXLoginResult
                {
                    IsError = true,
                    ErrorStatement = ex.Message
                };
            }
        }

        /// <summary>
        /// The sign-in parameters are saved only after a successful sign-in, because StoreBytes and
        /// Login's fallback reuse them later.
        /// </summary>
        private async Task<GALNONIXLoginResult> AuthorizeInternal(FirebaseSignInParam param)
        {
            GALNONIXLoginResult loginResult = await _galnonixAuthClient.SignInAsync(param);

            if (loginResult.IsError)
            {
                _log.LogError("Cloud login error: " + loginResult.ErrorStatement);
                return loginResult;
            }

            await UpdateAndSaveConfig(c => c.SignInParam = param);

            SetUserData(loginResult);

            return loginResult;
        }

        private void SetUserData(GALNONIXLoginResult loginResult)
        {
            UserName = loginResult.UserName;
            UserImage = loginResult.UserProfileImage;
            // Assigning CloudData raises IsLoggedInChanged, so subscribers see the login state
            // here.
            CloudData = loginResult.GalnonixUserData;
            // Because the CompanyIndex setter ignores unchanged values, this only rewrites a
            // negative index to 0.
            CompanyIndex = CompanyIndex > 0 ? CompanyIndex : 0;
        }

        /// <summary>
        /// Clearing CloudData makes IsLoggedIn false at once, so timer ticks and running upload
        /// loops stop before the auth client has finished logging out.
        /// </summary>
        public async Task Logout()
        {
            UserImage = null;
            UserName = null;
            
            CloudData = null;
            await _galnonixAuthClient.Logout();

            IsLoggedInChanged?.Invoke(false);
        }

        public event Action<bool> IsLoggedInChanged;
        public event Action<SendingFileEventArgs> SendingFile;

        public string UserName
        {
            get;
            private set;
        }
               
        public string UserImage
        {
            get;
            private set;
        }

        /// <summary>
        /// Changing the company also resets LocationIndex to 0, because the location list is read
        /// from the selected company's role.
        /// </summary>
        public int CompanyIndex
        {
            get => _config.Get().CloudCompanyIndex;
            set
            {
                if (CompanyIndex == value)
                    return;

                // Like the other settings setters, the save is fire-and-forget: the getter may
                // return the old value until it completes, and failures are only logged.
                TaskUtils.SafeRunAndForget(UpdateAndSaveConfig(c =>
                {
                    c.CloudCompanyIndex = value;
                    c.LocationIndex = 0;
                }), e => _log.LogError(e, "Can't save config"));
            }
        }

        public int LocationIndex
        {
            get => _config.Get().LocationIndex;
            set
            {
                if (LocationIndex == value)
                    return;

                TaskUtils.SafeRunAndForget(UpdateAndSaveConfig(c =>
                {
                    c.LocationIndex = value;
                }), e => _log.LogError(e, "Can't save config"));
            }
        }

        /// <summary>
        /// Applies the change to the object returned by the repository and then saves that same
        /// object.
        /// </summary>
        private async Task UpdateAndSaveConfig(Action<CloudConfig> updateAction)
        {
            CloudConfig config = _config.Get();
            updateAction?.Invoke(config);
            await _config.Save(config);
        }

        /// <summary>
        /// Names are listed in role order, so a CompanyIndex chosen from this list indexes Roles
        /// directly.
        /// </summary>
        public IEnumerable<string> Companies => _cloudData?.Roles.Select(r => r.Organization.Name) ?? Enumerable.Empty<string>();
        /// <summary>
        /// Telerad access is granted only when the selected role lists the permission
        /// "telerad_access"; a missing role, role or permission list yields false.
        /// </summary>
        public bool CanAccessTelerad => _cloudData?.Roles[SafeCompanyIndex]?.Role?.Permissions?.Any(p => p == "telerad_access") ?? false;
        /// <summary>
        /// Falls back to the first role when the stored index is past the end of Roles, for example
        /// index 3 with two roles gives 0.
        /// </summary>
        private int SafeCompanyIndex => CompanyIndex < _cloudData.Roles.Count ? CompanyIndex : 0;

        public IEnumerable<string> Locations => _cloudData?.Roles[SafeCompanyIndex]?.Organization?.Locations?.Select(r => r.Name) ?? Enumerable.Empty<string>();

        public bool IsRetrying
        {
            get => _config.Get()?.IsRetrying ?? false;
            set
            {
                if (value == _config.Get().IsRetrying)
                    return;

                TaskUtils.SafeRunAndForget(UpdateAndSaveConfig(c => c.IsRetrying = value), e => _log.LogError(e, "Can't save config"));
            }
        }

        public decimal SyncInterval
        {
            // Minutes between scheduled syncs, defaulting to 10 when no config is loaded.
            get => _config.Get()?.CloudSyncInterval ?? 10;
            set
            {
                if (value == _config.Get().CloudSyncInterval)
                    return;

                TaskUtils.SafeRunAndForget(UpdateAndSaveConfig(c => c.CloudSyncInterval = value), e => _log.LogError(e, "Can't save config"));
            }
        }

        public bool RealTimeSyncEnabled
        {
            get => _config.Get().IsCloudPacsEnabled;
            set
            {
                if (RealTimeSyncEnabled == value)
                    return;

                TaskUtils.SafeRunAndForget(UpdateAndSaveConfig(c => c.IsCloudPacsEnabled = value), e => _log.LogError(e, "Can't save config"));
            }
        }

        public bool ScheduledSyncEnabled
        {
            get => _config.Get()?.IsCloudScheduleEnabled ?? false;
            set
            {
                if (ScheduledSyncEnabled == value)
                    return;

                TaskUtils.SafeRunAndForget(UpdateAndSaveConfig(c => c.IsCloudScheduleEnabled = value), e => _log.LogError(e, "Can't save config"));
            }
        }

        public DateTime ScheduledSyncStart
        {
            get => _config.Get().CloudScheduleStart;
            set
            {
                if (ScheduledSyncStart == value)
                    return;

                TaskUtils.SafeRunAndForget(UpdateAndSaveConfig(c => c.CloudScheduleStart = value), e => _log.LogError(e, "Can't save config"));
            }
        }

        public DateTime ScheduledSyncEnd
        {
            get => _config.Get().CloudScheduleEnd;
            set
            {
                if (ScheduledSyncEnd == value)
                    return;

                TaskUtils.SafeRunAndForget(UpdateAndSaveConfig(c => c.CloudScheduleEnd = value), e => _log.LogError(e, "Can't save config"));
            }
        }

        /// <summary>
        /// Single-file upload for callers outside the batch sync; a real-time caller allows the
        /// metadata wait in IsMetadataFound.
        /// </summary>
        public async Task Store(string path, bool isRealtimeSync = false)
        {
            await Store(() => StoreInternal(path, false, isRealtimeSync));
        }

        /// <summary>
        /// Uploads raw bytes without metadata handling or a reupload check.
        /// </summary>
        public async Task Store(byte[] bytes)
        {
            await Store(() => StoreBytes(false, bytes));
        }

        /// <summary>
        /// Common wrapper: it tries to log in, selects the organization, and holds _uploadSync so
        /// these uploads never interleave with a batch sync.
        /// </summary>
        private async Task Store(Func<Task> storeAction)
        {
            if (!IsLoggedIn)
            {
                await Login();
            }
            EnsureOrganization();
            await _uploadSync.WaitAsync();
            try
            {
                await storeAction();
            }
            finally
            {
                _uploadSync.Release();
            }
        }

        /// <summary>
        /// Uploads one file and reports progress through SendingFile. The repository gets a start
        /// time first and an end time only after a normal upload, so queued or failed files keep a
        /// null end time.
        /// </summary>
        private async Task StoreInternal(
            string path,
            bool isMigration,
            bool isRealtimeSync = false)
        {
            DateTime startTime = DateTime.Now;
            SendingFile?.Invoke(new SendingFileEventArgs(path, SendingFileEventArgs.SendingState.Sending));
            try
            {
                _log.LogInformation("Starting upload to the Cloud: " + path);
                // When metadata was applied, the rewritten file exists at path + ".dcm"; a null
                // result means none was written in this call.
                if (await AppendAndApplyMetadata(path, isRealtimeSync) == null)
                {
                    DicomDataset dataset = (await DicomFile.OpenAsync(path))?.Dataset;
                }

                _cloudFilesRepository.AddUploadedFile(path, startTime, null);
                var dcmPath = path + DCM_EXTENSION;
                // The ".dcm" copy is preferred whenever it exists, otherwise the original file is
                // sent.
                byte[] bytes = File.ReadAllBytes(File.Exists(dcmPath) ? dcmPath : path);
                (FirebaseSignInParam signInParam, string retrieveUrl, string failedSopUid) = await StoreBytes(isMigration, bytes);
                // A non-empty retrieve URL marks an instance the cloud wants sent again. On the
                // first pass the instance is deleted in the study and queued for SyncStudies, and
                // the method returns without the Sent event; during the reupload pass it is
                // treated as uploaded.
                if (!string.IsNullOrWhiteSpace(retrieveUrl) && !_isReuploading)
                {
                    await _galnonixClient.DeleteInstanceInStudy(retrieveUrl, failedSopUid, signInParam);

                    _studiesToReupload.Add(path);

                    if (!_firstReuploadRequestTime.HasValue)
                        _firstReuploadRequestTime = DateTime.Now;

                    return;
                }

                _cloudFilesRepository.UpdateUploadedFile(path, startTime, DateTime.Now);
                SendingFile?.Invoke(new SendingFileEventArgs(path, SendingFileEventArgs.SendingState.Sent));
                _log.LogInformation("Upload to the Cloud complete: " + path);
            }
            catch (Exception ex)
            {
                // The exception is rethrown after the event, so callers still see the failure.
                SendingFile?.Invoke(new SendingFileEventArgs(path, SendingFileEventArgs.SendingState.Error, ex.Message));
                throw;
            }
        }

        private async Task<(FirebaseSignInParam signInParam, string retrieveUrl, string failedSopUid)> StoreBytes(bool isMigration, byte[] bytes)
        {
            EnsureOrganization();
            _log.LogInformation("Storing to the Cloud");
            // Uses the sign-in parameters saved by AuthorizeInternal.
            FirebaseSignInParam signInParam = _config.Get().SignInParam;
            (string retrieveUrl, string failedSopUid) = await _galnonixClient.StoreInstance(bytes, signInParam, isMigration);

            return (signInParam, retrieveUrl, failedSopUid);
        }

        /// <summary>
        /// Embeds the sidecar JSON at path + ".mtd" into the dataset, applies its display settings
        /// and writes the result to path + ".dcm". Returns null when no metadata is found or any
        /// step fails.
        /// </summary>
        private async Task<DicomDataset> AppendAndApplyMetadata(string path, bool isRealtimeSync)
        {
            var metadataFilePath = path + ".mtd";
            if (!await IsMetadataFound(metadataFilePath, isRealtimeSync))
            {
                return null;
            }

            try
            {
                // The image manager is a global fo-dicom setting; it is switched for the duration
                // of this work and restored in the finally block even when an error occurs.
                Dicom.Imaging.ImageManager.SetImplementation(WPFImageManager.Instance);
                var dcmPath = path + DCM_EXTENSION;
                _log.LogInformation("Found metadata: " + metadataFilePath);
                DicomFile file = await DicomFile.OpenAsync(path);
                var metadata = File.ReadAllText(metadataFilePath);
                var dataset = file.Dataset;
                PrivateJson.AddOrUpdatePrivateJson(dataset, metadata);
                dataset = ApplyMetadata(dataset, metadata);
                await new DicomFile(dataset).SaveAsync(dcmPath);
                return dataset;
            }
            catch (Exception exception)
            {
                _log.LogError(exception, "Can't append metadata to DCM " + path);
                return null;
            }
            finally
            {
                Dicom.Imaging.ImageManager.SetImplementation(WinFormsImageManager.Instance);
            }
        }

        /// <summary>
        /// Reads PostProcessingParameters from the metadata JSON and applies a LUT and a rotation
        /// to the dataset. Without that section or its Invert entry the dataset is returned
        /// unchanged.
        /// </summary>
        private DicomDataset ApplyMetadata(DicomDataset dataset, string metadata)
        {
            try
            {
                dynamic data = Serializer.FromJsonString<ExpandoObject>(metadata);
                var dict = (IDictionary<string, object>)data;
                object postData;
                if (!dict.TryGetValue("PostProcessingParameters", out postData))
                    return dataset;

                if (postData is not IDictionary<string, object> postprocDict || !postprocDict.TryGetValue("Invert", out object invert))
                    return dataset;

                // A LUT is applied only when LUTType, Window and Level are all present.
                if (postprocDict.TryGetValue("LUTType", out object lutType) &&
                    postprocDict.TryGetValue("Window", out object window) &&
                    postprocDict.TryGetValue("Level", out object level))
                {
                    decimal ww = Convert.ToDecimal(window);
                    decimal wl = Convert.ToDecimal(level);
                    // LUTType "1" with all six curve parameters selects the spline LUT; any other
                    // type, or a missing parameter, falls back to a linear LUT.
                    if (lutType?.ToString() == "1" && postprocDict.TryGetValue("XfPercent", out object xfPercent)
                        && postprocDict.TryGetValue("YfPercent", out object yfPercent)
                        && postprocDict.TryGetValue("XsPercent", out object xsPercent)
                        && postprocDict.TryGetValue("YsPercent", out object ysPercent)
                        && postprocDict.TryGetValue("LeftShoulder", out object lSh)
                        && postprocDict.TryGetValue("RightShoulder", out object rSh))
                    {
                        // These casts unbox, so a value stored as any type other than double or
                        // bool throws and lands in the catch, which logs the error and returns the
                        // dataset as modified up to that point.
                        dataset = DicomUtils.ApplySplineLut(dataset, wl, ww, (double)xfPercent, (double)yfPercent, (double)xsPercent, (double)ysPercent, (double)lSh, (double)rSh, (bool)invert);
                    }
                    else
                    {
                        DicomUtils.SetLinearLut(dataset, wl, ww, (bool)invert);
                    }
                }

                if (postprocDict.TryGetValue("Matrix", out object transform))
                {
                    if (transform is string sTransform)
                    {
                        if (sTransform != "Identity")
                        {
                            // Parts that are not integers become 0, for example "0,1,-1,0" gives
                            // [0,1,-1,0] and "0,x" gives [0,0].
                            var transformArray = sTransform.Split(',').Select(n => int.TryParse(n, out var res) ? res : 0).ToArray();
                            dataset = DicomUtils.ApplyRotation(dataset, transformArray);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                _log.LogError(exception, "Can't add Lut data to Dicom");
            }

            return dataset;
        }

        /// <summary>
        /// Restores the session from the auth client. If that throws, it falls back to a full
        /// Authorize with the stored sign-in parameters.
        /// </summary>
        public async Task Login()
        {
            _log.LogInformation("Login in to the Cloud");
            await _loginSync.WaitAsync();
            bool released = false;

            try
            {
                GALNONIXLoginResult loginResult = await _galnonixAuthClient.Login();
                SetUserData(loginResult);

                // Released before EnsureOrganization and before the catch calls Authorize, which
                // can call Login again; the released flag prevents a second release in the catch.
                _loginSync.Release();
                released = true;

                var loginState = loginResult.IsError ? "failed" : "success";
                _log.LogInformation($"Login {loginState} for user: {loginResult.UserName}");

                EnsureOrganization();
            }
            catch (Exception ex)
            {
                if (!released)
                    _loginSync.Release();
                _log.LogError(ex, "Cloud login error");
                await Authorize(_config.Get().SignInParam);
            }
        }

        /// <summary>
        /// Negative company or location indices are sent to the client as 0.
        /// </summary>
        private void EnsureOrganization()
        {
            _galnonixClient.SelectOrganization(CompanyIndex > 0 ? CompanyIndex : 0, LocationIndex > 0 ? LocationIndex : 0);
        }

        /// <summary>
        /// The only store of login state: IsLoggedIn is true exactly when this is non-null, and
        /// every assignment raises IsLoggedInChanged.
        /// </summary>
        public PostLoginModel CloudData
        {
            get => _cloudData;
            private set
            {
                _cloudData = value;
                IsLoggedInChanged?.Invoke(_cloudData is not null);
            }
        }

        public bool HasTokenInConfig => !string.IsNullOrWhiteSpace(_config.Get().CloudToken);

        /// <summary>
        /// Without real-time sync the file must already exist. With it, the method waits 2, 4, 6,
        /// 8, 10 and then 12 seconds and checks after each wait, about 42 seconds in total, before
        /// giving up.
        /// </summary>
        private async Task<bool> IsMetadataFound(string metadataFilePath, bool isRealtimeSync)
        {
            if (File.Exists(metadataFilePath))
            {
                return true;
            }

            if (!isRealtimeSync)
            {
                return false;
            }

            var waitCount = 0;
            _log.LogInformation("Waiting for metadata");

            while (waitCount <= 5)
            {
                waitCount++;
                await Task.Delay(waitCount * 2 * 1000);

                if (File.Exists(metadataFilePath))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
