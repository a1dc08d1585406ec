/*
 * Forwards fo-dicom log calls to a Microsoft.Extensions.Logging logger, converting named
 * placeholders to positional ones and mapping each level to the matching logger method.
 */
using Dicom.Log;

using Microsoft.Extensions.Logging;

using LogLevel = Dicom.Log.LogLevel;

namespace Lanviza.Services
{
    public class DicomLogger : Logger
    {
        private readonly ILogger _log;

        public DicomLogger(ILogger log)
        {
            _log = log;
        }

        public override void Log(LogLevel level, string msg, params object[] args)
        {
            // The message is converted first so that its placeholders line up with args by
            // position.
            var posMsg = NameFormatToPositionalFormat(msg);
            switch (level)
            {
                case LogLevel.Debug:
                    _log.LogDebug(posMsg, args);
                    break;
                case LogLevel.Info:
                    _log.LogInformation(posMsg, args);
                    break;
                case LogLevel.Warning:
                    _log.LogWarning(posMsg, args);
                    break;
                case LogLevel.Error:
                    _log.LogError(posMsg, args);
                    break;
                case LogLevel.Fatal:
                    _log.LogCritical(posMsg, args);
                    break;
                // Any level not listed above is logged as debug.
                default:
                    _log.LogDebug(posMsg, args);
                    break;
            }
        }
    }
}
