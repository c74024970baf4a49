/*
 * HTTP pipeline handler that writes each request and response status line and headers to a log4net
 * file logger, masking Authorization values. When the stored settings enable it, it also records
 * Application Insights dependency telemetry timed by a stopwatch. If the inner send throws, it
 * switches the app to offline state and returns null instead of rethrowing. If a datasync write to
 * current-user notifications gets a 404, it asks the info messaging service to announce that a
 * reset is needed. That service is called without a null check, so InfoMessagingService must be
 * set before such a response arrives; Logger is optional.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using DALVINOR.Inbox.Mobile.Infrastructure.InternetState;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.Infrastructure.Messaging;
using DALVINOR.Inbox.Mobile.Core.Constants;
using DALVINOR.Inbox.Mobile.Core.Interfaces;

namespace DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync
{
    public class LoggingHandler : DelegatingHandler
    {
        private readonly TelemetryClient _telemetryClient;
        private IInternetStateProvider _internetState;
        private IInfoMessagingService _infoMessagingService;
        private readonly IPreferencesService _preferencesService;
        private readonly log4net.ILog _fileLogger;

        /// <summary>
        /// Matched against the lowercased request URI; for example
        /// ".../tables/currentuser/notifications/42" matches, because "/" on each side forms a word
        /// boundary.
        /// </summary>
        private const string NOTIFICATIONS_PATTERN = @"\bcurrentuser/notifications\b";
        /// <summary>
        /// Compared with the lowercased product name of the first User-Agent entry.
        /// </summary>
        private const string DATASYNC = "datasync";

        public IInfoMessagingService InfoMessagingService
        {
            get
            {
                return _infoMessagingService;
            }
            set
            {
                _infoMessagingService = value;
            }
        }
        public ILogger Logger { get; set; }

        /// <summary>
        /// No inner handler here; DelegatingHandler requires InnerHandler to be set before the
        /// first send, or sending throws InvalidOperationException.
        /// </summary>
        public LoggingHandler(TelemetryClient telemetryClient, IInternetStateProvider internetState, IPreferencesService preferencesService, log4net.ILog fileLogger)
        {
            _telemetryClient = telemetryClient;
            _internetState = internetState;
            _preferencesService = preferencesService;
            _fileLogger = fileLogger;
        }

        /// <summary>
        /// Wraps the given handler as the next stage of the pipeline.
        /// </summary>
        public LoggingHandler(HttpMessageHandler innerHandler, TelemetryClient telemetryClient, IInternetStateProvider internetState, IPreferencesService preferencesService, log4net.ILog fileLogger)
            : base(innerHandler)
        {
            _telemetryClient = telemetryClient;
            _internetState = internetState;
            _preferencesService = preferencesService;
            _fileLogger = fileLogger;
        }

        protected async override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            LogDebugAndFile($"[HTTP] >>> {request.Method} {request.RequestUri}");

            HttpResponseMessage response = null;

            PrintHeaders(">>>", request.Headers);

            // Settings are read from preferences on every request, so a change takes effect on the
            // next call; a missing value falls back to the defaults.
            AppInsightsSettingsDto appInsightsSettings = _preferencesService.GetFromPreferencesAppInsightsSettings<AppInsightsSettingsDto>()
                ?? Constants.AppInsightsLogSettingsKeyAndDefaultValue.CreateDefault();

            Stopwatch stopwatch = Stopwatch.StartNew();
            DependencyTelemetry dependencyTelemetry = null;
            IOperationHolder<DependencyTelemetry> operation = null;

            // The operation starts before sending, so its duration and correlation cover the whole
            // call.
            if (appInsightsSettings.LogDependencies)
            {
                dependencyTelemetry = new DependencyTelemetry
                {
                    Name = $"{request.Method} {request.RequestUri}",
                    Target = request.RequestUri.Host,
                    Type = "Http",
                    Data = $"{request.Method} {request.RequestUri}"
                };

                operation = _telemetryClient.StartOperation(dependencyTelemetry);
            }

            try
            {
                // ConfigureAwait(false) keeps the continuation off the caller's synchronization
                // context.
                response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);

                stopwatch.Stop();

                if (appInsightsSettings.LogDependencies)
                {
                    dependencyTelemetry.Duration = stopwatch.Elapsed;
                    dependencyTelemetry.ResultCode = response.StatusCode.ToString();
                    dependencyTelemetry.Success = response.IsSuccessStatusCode;
                }

                // Checked only when the send returned a response, not after an exception.
                if (IsDatasyncAbsentDataRequest(request, response))
                {
                    _infoMessagingService.NotifyAboutResetNeeded();
                }
            }
            catch (Exception ex)
            {
                // Any exception goes offline, including cancellation, since
                // OperationCanceledException derives from Exception. It is not rethrown, so
                // response stays null and the method returns null.
                await _internetState.GoOfflineAsync(request.Method.ToString(), request.RequestUri.OriginalString);
                
                stopwatch.Stop();

                if (appInsightsSettings.LogDependencies)
                {
                    dependencyTelemetry.Duration = stopwatch.Elapsed;
                    dependencyTelemetry.Success = false;
                    dependencyTelemetry.Properties.Add("Exception", ex.ToString());
                }
            }
            finally
            {
                // Uses the same settings object read at the start, so StopOperation runs exactly
                // when StartOperation ran.
                if(appInsightsSettings.LogDependencies)
                    _telemetryClient.StopOperation(operation);
            }
            // Null-conditionals let the closing log line and headers print after a failure, with
            // empty status and reason.
            LogDebugAndFile($"[HTTP] <<< {response?.StatusCode} {response?.ReasonPhrase}");
            PrintHeaders("<<<", response?.Headers);

            return response;
        }

        private void PrintHeaders(string prefix, HttpHeaders headers)
        {
            if (headers == null)
                return;

            foreach (KeyValuePair<string, IEnumerable<string>> header in headers)
            {
                if (!header.Equals(null) && !header.Equals(default(KeyValuePair<string, IEnumerable<string>>)) && header.Value != null && header.Key != null)
                {
                    foreach (string value in header.Value)
                    {
                        // Blank values are skipped; the warning is written only when Logger has
                        // been set.
                        if (string.IsNullOrWhiteSpace(value))
                        {
                            Logger?.LogWarning($"[HTTP] {prefix} header value is null.", nameof(PrintHeaders));
                            continue;
                        }
                        // Authorization is matched case-insensitively and logged as "***"; every
                        // other header value is logged verbatim.
                        string loggedValue = string.Equals(header.Key, "Authorization", StringComparison.OrdinalIgnoreCase) ? "***" : value;
                        LogDebugAndFile($"[HTTP] {prefix} {header.Key}: {loggedValue}");
                    }
                }
            }
        }

        /// <summary>
        /// Logs the content headers and then reads the whole body into a string to log it; null
        /// content is ignored.
        /// </summary>
        private async Task PrintContentAsync(string prefix, HttpContent content)
        {
            if (content != null && content.Headers != null)
            {
                PrintHeaders(prefix, content.Headers);
                LogDebugAndFile("[HTTP] " + prefix + " " + await content.ReadAsStringAsync().ConfigureAwait(false));
            }
        }

        /// <summary>
        /// True only for PUT, PATCH or DELETE with a 404 response, a first User-Agent product named
        /// "datasync" in any case, and a URI containing currentuser/notifications. For example, PUT
        /// .../currentuser/notifications/42 answered with 404 gives true, while a GET to the same
        /// URI gives false.
        /// </summary>
        private bool IsDatasyncAbsentDataRequest(HttpRequestMessage request, HttpResponseMessage response)
        {
            if (response.StatusCode == HttpStatusCode.NotFound)
            {
                if (request.Method == HttpMethod.Put || request.Method == HttpMethod.Patch || request.Method == HttpMethod.Delete)
                {
                    ProductInfoHeaderValue headerValue = request.Headers.UserAgent.ElementAtOrDefault(0);
                    if (headerValue?.Product?.Name.ToLower() == DATASYNC)
                    {
                        int count = Regex.Matches(request.RequestUri.ToString().ToLower(), NOTIFICATIONS_PATTERN).Count;
                        if (count > 0)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Despite the name, every message goes only to the file logger, at Info level.
        /// </summary>
        private void LogDebugAndFile(string message)
        {
            _fileLogger.Info(message);
        }
    }
}
