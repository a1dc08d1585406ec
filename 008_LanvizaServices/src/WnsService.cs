/*
 * Polls the cloud broker for teleradiology report notifications and downloads each report. For
 * each one it raises ReportReceived and shows a Windows toast whose button opens the report. Start
 * schedules the polling loop after a 5-second delay unless the location is cloud-blocked, and Stop
 * cancels that loop and tears down toast handling. Reports are stored as "<studyUid>_Report.html"
 * in the app-data Reports folder, and the path and study-id helpers convert between the two forms.
 * The constructor subscribes the static toast activation handler, and Stop removes it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Uwp.Notifications;
using System.Linq;
using Lanviza.Services.Cloud;
using Lanviza.Services.Cloud.Models;
using Lanviza.Common.Utils;
using Lanviza.Config;
using Lanviza.Interfaces;

namespace Lanviza.Services
{
    public class WnsService : IWnsService, IStartable
    {
        private readonly string _reportsPath = Path.Combine(VEnvironment.AppDataPath, "Reports");
        private readonly string _reportFileEnding = "_Report.html";
        /// <summary>
        /// Cached length of the report ending, 12 characters, used to cut that ending off a path.
        /// </summary>
        private readonly int _reportFileEndingLength;
        private readonly ILogger<WnsService> _log;
        private readonly IConfig<CloudConfig> _config;
        private readonly ICloudBrokerService _cloudBroker;
        private readonly IStudyInfoProvider _studyInfoProvider;
        private readonly IGeoLocationService _geoLocationService;
        /// <summary>
        /// Token source for the running poll loop; Start cancels the previous one before replacing
        /// it.
        /// </summary>
        private CancellationTokenSource _notificationsCancellation;

        public WnsService(
            ILogger<WnsService> log, 
            IConfig<CloudConfig> config, 
            ICloudBrokerService cloudBroker,
            IStudyInfoProvider studyInfoProvider,
            IGeoLocationService geoLocationService)
        {
            _reportFileEndingLength = _reportFileEnding.Length;
            _log = log;
            _config = config;
            _cloudBroker = cloudBroker;
            _studyInfoProvider = studyInfoProvider;
            _geoLocationService = geoLocationService;
            ToastNotificationManagerCompat.OnActivated += ProcessToastAction;
        }

        /// <summary>
        /// Activations whose argument is null or does not end in .html are ignored. The toast
        /// button sets the argument to the report path, which is passed to explorer in quotes so
        /// paths with spaces open as one file.
        /// </summary>
        private static void ProcessToastAction(ToastNotificationActivatedEventArgsCompat toastArgs)
        {
            if (!(toastArgs.Argument?.EndsWith(".html") ?? false)) return;

            using (var open = new Process())
            {
                open.StartInfo.FileName = "explorer";
                open.StartInfo.Arguments = "\"" + toastArgs.Argument + "\"";
                open.Start();
            }
        }

        private void NotifyOnReport(StudyInfo studyInfo, string reportPath)
        {
            // The event gets the study id parsed back from the report path, so it still fires when
            // studyInfo is null; in that case the toast text shows empty fields.
            ReportReceived?.Invoke(GetStudyIdFromReportPath(reportPath));

            new ToastContentBuilder()
                .AddArgument("action", "Report open")
                .AddText("Lanviza Teleread report received")
                .AddText($"Received report for study from {studyInfo?.StudyDate:g} for patient {studyInfo?.PatientName} ({studyInfo?.PatientUid})")
                .AddButton(new ToastButton("Open report", reportPath)
                    .SetBackgroundActivation()
                )
                .Show();
        }

        public bool HasReport(string studyUid) => File.Exists(GetReportPath(studyUid));

        public IEnumerable<string> GetStudiesWithReports()
        {
            if (!Directory.Exists(_reportsPath)) return Enumerable.Empty<string>();

            return Directory.EnumerateFiles(_reportsPath, $"*{_reportFileEnding}")
                .Select(GetStudyIdFromReportPath);
        }

        private string GetStudyIdFromReportPath(string path)
        {
            // Cuts the ending, then the folder: "...\Reports\1.2.3_Report.html" loses 12
            // characters to become "...\Reports\1.2.3", and the file name is "1.2.3". The path
            // must end with the report ending, or the wrong characters are removed.
            return Path.GetFileName(path.Substring(0, path.Length - _reportFileEndingLength));
        }

        private async Task ProcessNotification(TeleRadiologyNotificationModel galnonixNotification)
        {
            // Null notifications are skipped. The report is downloaded first, and the returned
            // local path is what the toast button opens.
            if (galnonixNotification != null)
            {
                _log.LogDebug("Study UUID: " + galnonixNotification.Data.StudyUUID);
                _log.LogDebug("ReportURI: " + galnonixNotification.Data.ReportURL);

                var path = await _cloudBroker.GetTeleRadiologyReport(galnonixNotification.Data.StudyUUID, galnonixNotification.Id, galnonixNotification.Data.ReportURL);

                var stinfo = await _studyInfoProvider.GetStudyInfo(galnonixNotification.Data.StudyUUID);

                NotifyOnReport(stinfo, path);
            }
        }

        public string GetReportPath(string studyUid)
        {
            return Path.Combine(_reportsPath, $"{studyUid}{_reportFileEnding}");
        }

        public bool IsStarted { get; private set; }

        public Task Start()
        {
            // In a cloud-blocked country nothing is scheduled and IsStarted stays false.
            if (_geoLocationService.IsCloudBlockedCountry)
                return Task.CompletedTask;
            
            // Cancelling the earlier source first means repeated Start calls do not leave an older
            // loop polling.
            _notificationsCancellation?.Cancel();
            _notificationsCancellation = new CancellationTokenSource();
            CancellationToken token = _notificationsCancellation.Token;
            // Polling starts 5 seconds later in the background, and Start returns at once.
            TaskUtils.SafeRunAndForget(
                Task.Delay(TimeSpan.FromSeconds(5))
                    .ContinueWith(t => RequestNotifications(token)),
                e => _log.LogError(e, "Can't request for new telerad notifications"));

            IsStarted = true;

            return Task.CompletedTask;
        }

        private async Task RequestNotifications(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                try
                {
                    // While logged out, an iteration only waits. Errors from fetching or
                    // processing are logged and do not end the loop.
                    if (_cloudBroker.IsLoggedIn)
                    {
                        var notifications = await _cloudBroker.RequestNotifications();

                        foreach (var notification in notifications)
                            await ProcessNotification(notification);
                    }
                }
                catch (Exception e)
                {
                    _log.LogError(e, "Can't check for new Radiology Notifications");
                }
                
                // The interval is read from config on every pass, so a change applies to the next
                // wait. Cancellation during this wait throws and ends the loop.
                await Task.Delay(TimeSpan.FromMinutes(_config.Get().ReportCheckDelayMinutes), token);
            }
        }

        public Task Stop()
        {
            _notificationsCancellation?.Cancel();
            ToastNotificationManagerCompat.OnActivated -= ProcessToastAction;
            ToastNotificationManagerCompat.Uninstall();

            return Task.CompletedTask;
        }

        public event Action<string> ReportReceived;
    }
}
