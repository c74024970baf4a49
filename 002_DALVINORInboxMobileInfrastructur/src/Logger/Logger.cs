/*
 * Fans each log call out to several sinks. The exception overloads go to Application Insights as
 * exceptions and to the file logger with the exception attached. The message-only overloads go to
 * Application Insights as traces, to the API upload path and to the file logger. Application
 * Insights filtering is decided on each call from settings re-read from preferences, so a changed
 * minimal level or custom-event switch applies to the next call without rebuilding the logger. The
 * API upload is queued and never awaited, and its failures are swallowed, so callers neither wait
 * on the network nor see its errors.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Infrastructure.Constants;
using DALVINOR.Inbox.Mobile.Infrastructure.DeviceAndAppInfo;
using DALVINOR.Inbox.Mobile.Infrastructure.InternetState;
using log4net;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace DALVINOR.Inbox.Mobile.Infrastructure.Logger
{
    /// <summary>
    /// Sends each log to Application Insights, filtered by stored settings, and to the log4net file
    /// logger, which is not filtered here; the plain messages also go to the API's logs route.
    /// </summary>
    public class Logger : ILogger
    {
        /// <summary>
        /// Set after construction. It is read only inside the queued upload, so message-only logs
        /// reach the API only once it holds a client, and any failure there is swallowed.
        /// </summary>
        public InboxApiSpecClientService InboxApiSpecClientService { get; set; }

        private readonly IInternetStateProvider _internetState;
        private readonly Infrastructure.DeviceAndAppInfo.DeviceAndAppInfo _deviceAndAppInfo;
        private readonly TelemetryClient _telemetryClient;
        private readonly IPreferencesService _preferencesService;
        private readonly ILog _fileLogger;

        /// <summary>
        /// This is the same MyDocuments logs.txt path that FileLoggerConfigurationService points
        /// the log4net rolling appender at, so the file deleted below is the file logger's own
        /// output.
        /// </summary>
        private readonly string _logFileLocation =
           Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "logs.txt");

        public Logger(
            IInternetStateProvider internetState,
            DeviceAndAppInfo.DeviceAndAppInfo deviceAndAppInfo,
            TelemetryClient telemetryClient,
            IPreferencesService preferencesService, ILog fileLogger)
        {
            _internetState = internetState;
            _deviceAndAppInfo = deviceAndAppInfo;
            _telemetryClient = telemetryClient;
            _preferencesService = preferencesService;
            _fileLogger = fileLogger;
        }

        #region Errors
        /// <summary>
        /// TrackException receives the message and level as properties. The file entry gets the
        /// message tagged with the caller name plus the exception, whether or not the Application
        /// Insights filter lets the exception through.
        /// </summary>
        public void LogError(Exception ex, string message, [CallerMemberName] string methodName = "")
        {
            LogExceptionToAppInsights(LogSeverityLevel.Error, ex, message, methodName);
            _fileLogger.Error(FormatMessage(message, methodName), ex);
        }
        #endregion Errors

        #region Warnings
        public void LogWarning(Exception ex, string message, [CallerMemberName] string methodName = "")
        {
            LogExceptionToAppInsights(LogSeverityLevel.Warning, ex, message, methodName);
            _fileLogger.Warn(FormatMessage(message, methodName), ex);
        }
        #endregion Warnings

        #region Information
        public void LogInformation(Exception ex, string message, [CallerMemberName] string methodName = "")
        {
            LogExceptionToAppInsights(LogSeverityLevel.Information, ex, message, methodName);
            _fileLogger.Info(FormatMessage(message, methodName), ex);
        }
        #endregion Information

        #region PIIMessages
        /// <summary>
        /// The three message-only overloads differ only in level; each sends the same text to a
        /// trace, the API upload and the file logger. The discard leaves the upload task unawaited.
        /// </summary>
        public void LogError(string message, [CallerMemberName] string methodName = "")
        {
            LogToAppInsights(LogSeverityLevel.Error, methodName, message);
            _ = LogToElasticSearch(LogLevel.Error, methodName, message);
            _fileLogger.Error(FormatMessage(message, methodName));
        }
        public void LogWarning(string message, [CallerMemberName] string methodName = "")
        {
            LogToAppInsights(LogSeverityLevel.Warning, methodName, message);
            _ = LogToElasticSearch(LogLevel.Warning, methodName, message);
            _fileLogger.Warn(FormatMessage(message, methodName));
        }
        public void LogInformation(string message, [CallerMemberName] string methodName = "")
        {
            LogToAppInsights(LogSeverityLevel.Information, methodName, message);
            _ = LogToElasticSearch(LogLevel.Information, methodName, message);
            _fileLogger.Info(FormatMessage(message, methodName));
        }
        #endregion PIIMessages

        /// <summary>
        /// Gated only by the LogCustomEvents setting, not by MinimalLogLevel; properties may be
        /// null.
        /// </summary>
        public void LogCustomEventToAppInsights(string eventName, IDictionary<string, string> properties = null)
        {
            if (!GetAppInsightsSettingsFromPreferences().LogCustomEvents)
            {
                return;
            }

            _telemetryClient.TrackEvent(eventName, properties);
        }
        /// <summary>
        /// Only deletes the log file if it exists; nothing is read or sent here, and any IO error
        /// is swallowed.
        /// </summary>
        public void ReadLogFileAndSendToApi()
        {
            try
            {
                if (File.Exists(_logFileLocation))
                {
                    File.Delete(_logFileLocation);
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Contains no await, so it runs synchronously up to queuing the upload on the thread pool
        /// and then returns a completed task. The upload is attempted only when the device reports
        /// online and the user is logged in; otherwise the entry is dropped. The base URL is
        /// assigned on the client before every post, which uses API version 1.0.
        /// </summary>
        private async Task LogToElasticSearch(LogLevel logLevel, string methodName, string messageToLog)
        {
            LoggerParams logMessage;

            try
            {
                logMessage = new LoggerParams
                {
                    Level = logLevel,
                    MethodName = methodName,
                    Message = messageToLog,
                    AppVersion = _deviceAndAppInfo.AppVersion,
                    DeviceModel = _deviceAndAppInfo.DeviceModel,
                    OsVersion = _deviceAndAppInfo.OsVersion
                };

                if (_internetState.IsOnline)
                {
                    if (_preferencesService.IsLoggedIn)
                    {
                        Task.Run(async () =>
                        {
                            try
                            {

                                InboxApiSpecClientService.BaseUrl = ApiConfiguration.BASE_URL;
                                await InboxApiSpecClientService.LogsAsync("1.0", logMessage);
                            }
                            catch (Exception)
                            {
                                // ignored
                            }
                        });
                    }
                }
            }
            catch (Exception)
            {
                //ignore it
            }
        }

        /// <summary>
        /// Appends one JSON-serialised LoggerParams per line, creating the file if needed.
        /// </summary>
        private void WriteLogToFile(LoggerParams logMessage)
        {
            File.AppendAllLines(_logFileLocation, new List<string>() { JsonSerializer.Serialize(logMessage) });
        }

        private void LogToAppInsights(LogSeverityLevel logLevel, string methodName, string message)
        {
            // Error is the fallback, so any LogSeverityLevel not listed below is traced as Error.
            SeverityLevel severityLevel = SeverityLevel.Error;
            switch (logLevel)
            {
                case LogSeverityLevel.Error:
                    severityLevel = SeverityLevel.Error;
                    break;
                case LogSeverityLevel.Warning:
                    severityLevel = SeverityLevel.Warning;
                    break;
                case LogSeverityLevel.Information:
                    severityLevel = SeverityLevel.Information;
                    break;
            }

            if (!IsLogLevelAllowed(logLevel))
            {
                return;
            }

            // The trace carries the caller's method name and the online state as properties.
            _telemetryClient.TrackTrace(message, severityLevel, GetTraceProperties(methodName));
        }

        private void LogExceptionToAppInsights(LogSeverityLevel level, Exception ex, string message, string methodName)
        {
            if (!IsLogLevelAllowed(level))
            {
                return;
            }

            _telemetryClient.TrackException(ex, GetExceptionsProperties(message, level));
        }

        /// <summary>
        /// The caller's method name is not among these properties; for exceptions it reaches only
        /// the file log through FormatMessage.
        /// </summary>
        private Dictionary<string, string> GetExceptionsProperties(string message, LogSeverityLevel level)
        {
            return new()
            {
                { "message", message },
                { "level", level.ToString() },
                { "isOnline", _internetState.IsOnline.ToString() },
            };
        }

        private Dictionary<string, string> GetTraceProperties(string methodName)
        {
            return new()
            {
                { "method", methodName },
                { "isOnline", _internetState.IsOnline.ToString() },
            };
        }

        public string GetDeviceModel()
        {
            return _deviceAndAppInfo.DeviceModel;
        }

        /// <summary>
        /// When nothing is stored, the defaults from
        /// AppInsightsLogSettingsKeyAndDefaultValue.CreateDefault apply.
        /// </summary>
        private AppInsightsSettingsDto GetAppInsightsSettingsFromPreferences()
        {
            return _preferencesService.GetFromPreferencesAppInsightsSettings<AppInsightsSettingsDto>() ??
                   AppInsightsLogSettingsKeyAndDefaultValue.CreateDefault();
        }

        /// <summary>
        /// A level passes when its enum value is less than or equal to the stored MinimalLogLevel,
        /// so MinimalLogLevel is the highest value let through; which levels that covers follows
        /// LogSeverityLevel's member order.
        /// </summary>
        private bool IsLogLevelAllowed(LogSeverityLevel level)
        {
            var currentMinimalLogLevel = GetAppInsightsSettingsFromPreferences().MinimalLogLevel;

            if (currentMinimalLogLevel < level)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// For example, message "Sync failed" from SyncAsync becomes "Sync failed (Caller:
        /// SyncAsync)".
        /// </summary>
        private string FormatMessage(string message, string memberName)
        {
            return $"{message} (Caller: {memberName})";
        }
    }
}
