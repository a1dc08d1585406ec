/*
 * Routes the DICOM library's logging to NLog and sends all loggers at Debug level and above to one
 * file, with each line holding the timestamp, level, logger name and message.
 */
using Dicom.Log;
using NLog;
using NLog.Config;
using NLog.Targets;

namespace DicomLibrary
{
    public class Implementation
    {
        public static void Initialize(string loggingPath)
        {
            // Initialize NLog implementation.
            InitializeLogging(loggingPath);
        }

        /// <summary>
        /// Configures logging to the given file.
        /// </summary>
        private static void InitializeLogging(string loggingPath)
        {
            Dicom.Log.LogManager.SetImplementation(NLogManager.Instance);
            var config = new LoggingConfiguration();
            var target = new FileTarget()
            {
                FileName = loggingPath,
                Layout = @"${longdate}|${level:uppercase=true}|${logger}|${message}"
            };
            config.AddTarget("file", target);
            config.LoggingRules.Add(new LoggingRule("*", NLog.LogLevel.Debug, target));
            // Assigning the configuration replaces any previous NLog setup, so repeated Initialize
            // calls leave only the last file target active.
            NLog.LogManager.Configuration = config;
        }

    }

}
