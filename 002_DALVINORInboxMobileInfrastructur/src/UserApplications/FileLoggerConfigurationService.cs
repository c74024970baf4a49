/*
 * Fetches the on-device file logging configuration from the API, keeps it as JSON in preferences
 * under fileLoggerConfiguration, and applies it by rebuilding the log4net rolling file appender.
 * Pull and read share _pullOperationTcs. While a pull is in flight, a second pull waits for it and
 * returns, and a read waits before touching preferences so it sees the newly stored value.
 * ConfigureFileLoggerAsync reads only the stored copy, so pulled settings take effect when
 * configuration runs after the pull completes.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Infrastructure.InternetState;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using Newtonsoft.Json;
using System.Reflection;
using ILogger = DALVINOR.Inbox.Mobile.Infrastructure.Logger.ILogger;

namespace DALVINOR.Inbox.Mobile.Infrastructure.UserApplications
{
    public class FileLoggerConfigurationService : IFileLoggerConfigurationService
    {
        /// <summary>
        /// Completes when the current pull stores its result and faults when the pull fails; it
        /// belongs to each instance, unlike the static appender.
        /// </summary>
        private TaskCompletionSource _pullOperationTcs;
        // Static, as log4net's repository is: every scoped instance replaces the same appender.
        private static RollingFileAppender _rollingFileAppender;
        private readonly ILogger _logger;

        private readonly string _logFilePath =
           Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "logs.txt");

        private readonly InboxApiSpecClientService _inboxApiService;
        private readonly IPreferencesService _preferencesService;
        private readonly IInternetStateProvider _internetStateProvider;

        public FileLoggerConfigurationService(InboxApiSpecClientService inboxApiService, IPreferencesService preferencesService, IInternetStateProvider internetStateProvider, ILogger logger)
        {
            _inboxApiService = inboxApiService;
            _preferencesService = preferencesService;
            _internetStateProvider = internetStateProvider;
            _logger = logger;
        }

        public async Task PullLoggerConfigurationFromRemoteAsync()
        {
            try
            {
                //First, invalidate the online state. So it's making a new test network call. Otherwise, it can cache the online state of the previous session. Leading to failure when we are online.
                await _internetStateProvider.InvalidateOnlineStateAsync();

                if (!_internetStateProvider.IsOnline)
                {
                    return;
                }

                // A waiting caller rethrows the first pull's failure into the catch below, where
                // it is logged and TrySetException does nothing on the already faulted source.
                if (_pullOperationTcs is not null && !_pullOperationTcs.Task.IsCompleted)
                {
                    //Another call is still in progress, wait till it finishes
                    await _pullOperationTcs.Task;
                    return;
                }

                _pullOperationTcs = new TaskCompletionSource();

                var result = await _inboxApiService.OnDeviceLogsConfigAsync("1.0");

                // A null API result is stored as the JSON text null, which reads back as a default
                // configuration.
                var resultJson = JsonConvert.SerializeObject(result);

                _preferencesService.SetToDefault("fileLoggerConfiguration", resultJson);

                _pullOperationTcs.SetResult();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error pulling logger configuration from API", nameof(PullLoggerConfigurationFromRemoteAsync));
                // The null check and Try cover a failure that happens before any pull created a
                // source, or one that leaves an earlier, already completed source in the field.
                _pullOperationTcs?.TrySetException(ex);
            }
        }


        public async ValueTask<OnDeviceLogsConfig> GetLoggerConfigurationFromLocalStoreAsync()
        {
            try
            {
                if (_pullOperationTcs is not null && !_pullOperationTcs.Task.IsCompleted)
                {
                    //A parallel call is in progress, wait till it finishes
                    await _pullOperationTcs.Task;
                }

                var loggerConfigurationJson = _preferencesService.GetFromDefault("fileLoggerConfiguration", string.Empty);
                // An empty stored string or the text null deserialises to null, so a device that
                // never pulled gets a default OnDeviceLogsConfig; a faulted pull lands in the
                // catch and also yields defaults.
                var loggerConfigurationObject = JsonConvert.DeserializeObject<OnDeviceLogsConfig>(loggerConfigurationJson) ?? new OnDeviceLogsConfig();

                return loggerConfigurationObject;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error getting logger configuration", nameof(GetLoggerConfigurationFromLocalStoreAsync));
                return new OnDeviceLogsConfig();
            }
        }

        public async Task<bool> ConfigureFileLoggerAsync()
        {
            var loggerConfigurationObject = await GetLoggerConfigurationFromLocalStoreAsync();

            var layout = new PatternLayout
            {
                ConversionPattern = "%date [%thread] %-5level: %message%newline"
            };
            layout.ActivateOptions();

            // With size rolling and zero backups, log4net truncates the file once it passes
            // MaximumFileSize instead of keeping rolled copies; a MaxLogFileSizeMb of 5 gives the
            // limit "5MB".
            var rollingFileAppender = new RollingFileAppender
            {
                AppendToFile = true,
                File = _logFilePath,
                Layout = layout,
                MaxSizeRollBackups = 0,
                MaximumFileSize = $"{loggerConfigurationObject.MaxLogFileSizeMb}MB",
                RollingStyle = RollingFileAppender.RollingMode.Size,
                StaticLogFileName = true
            };
            log4net.Repository.ILoggerRepository loggerRepository = LogManager.GetRepository(Assembly.GetExecutingAssembly());

            // The previous appender is detached from the root logger and closed before being
            // replaced, so repeated configuration does not write each entry through several
            // appenders or keep the old file handle open.
            if (_rollingFileAppender is not null)
            {
                if (loggerRepository is Hierarchy previousHierarchy)
                {
                    previousHierarchy.Root.RemoveAppender(_rollingFileAppender);
                }
                _rollingFileAppender.Close();
            }
            _rollingFileAppender = rollingFileAppender;
            rollingFileAppender.ActivateOptions();

            // BasicConfigurator adds this appender to the repository; the previous file appender
            // was removed and closed above.
            log4net.Config.BasicConfigurator.Configure(loggerRepository, rollingFileAppender);

            // Debug lets through every level the Logger writes to the file (Info, Warn, Error);
            // Off drops them all at the repository, so file logging stops while the setting is
            // disabled.
            loggerRepository.Threshold = loggerConfigurationObject.IsEnabled ? Level.Debug : Level.Off;

            if (!loggerConfigurationObject.IsEnabled)
            {
                //Clear log file if setting is not enabled
                ClearLogFile();
            }

            return loggerConfigurationObject.IsEnabled;
        }

        /// <summary>
        /// Truncates rather than deletes, so the appender's file stays in place; nothing happens if
        /// the file does not exist.
        /// </summary>
        public void ClearLogFile()
        {
            if (File.Exists(_logFilePath))
            {
                File.WriteAllText(_logFilePath, string.Empty);
            }
        }
    }
}
