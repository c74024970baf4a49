/*
 * Manages each user's offline sync database file and the data-sync client that uses it.
 * InitializeDataSyncDbPath builds the user's database path, moves a file from the older path
 * format if one exists, starts the offline client with a logging HTTP handler and broadcasts
 * DataSyncClientInitializedMessage. RemoveLoggedInUserDb stops and disposes that client, then
 * deletes both path variants for the user found through the authorization service. Both public
 * operations catch and log exceptions instead of throwing, so callers carry on when a step fails.
 */
using System.Net.Http;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Core.Utilities;
using DALVINOR.Inbox.Mobile.Infrastructure;
using DALVINOR.Inbox.Mobile.Infrastructure.Constants;
using DALVINOR.Inbox.Mobile.Infrastructure.InternetState;
using DALVINOR.Inbox.Mobile.Infrastructure.Messaging;
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.FileWrapper;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using Microsoft.ApplicationInsights;
using CommunityToolkit.Mvvm.Messaging;

namespace DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Services;

public class DataSyncInitializer : IDataSyncInitializer
{
    private readonly IDataSyncClient _dataSyncClient;
    private readonly IAuthorizationService _authorizationService;
    private readonly IFileSaverService _fileSaverService;
    private readonly IFileWrapper _fileWrapper;
    private readonly ILogger _logger;
    private readonly IInfoMessagingService _infoMessagingService;
    private readonly IInternetStateProvider _internetState;
    private readonly TelemetryClient _telemetryClient;
    private readonly IPreferencesService _preferencesService;
    private readonly log4net.ILog _fileLogger;

    public DataSyncInitializer(IDataSyncClient dataSyncClient,
        IAuthorizationService authorizationService,
        IFileSaverService fileSaverService,
        IFileWrapper fileWrapper,
        ILogger logger,
        IInfoMessagingService infoMessagingService,
        IInternetStateProvider internetState,
        TelemetryClient telemetryClient,
        IPreferencesService preferencesService,
        log4net.ILog fileLogger)
    {
        _dataSyncClient = dataSyncClient;
        _authorizationService = authorizationService;
        _fileSaverService = fileSaverService;
        _fileWrapper = fileWrapper;
        _logger = logger;
        _infoMessagingService = infoMessagingService;
        _telemetryClient = telemetryClient;
        _internetState = internetState;
        _preferencesService = preferencesService;
        _fileLogger = fileLogger;
    }

#nullable disable

    public async Task InitializeDataSyncDbPath(string userId)
    {
        try
        {
            _logger.LogCustomEventToAppInsights("InitializeDataSyncDbPath start.", null);
            // A null id ends initialization early, without starting the client or sending the
            // message; GetCorrectUserDbPath would fail on it otherwise.
            if (userId == null)
            {
                _logger.LogCustomEventToAppInsights("InitializeDataSyncDbPath user id null.", null);
                return;
            }
            //fix to avoid crash caused by incorrect offline DB name
            string incorrectUserDbPath = GetIncorrectUserDbPath(userId);
            string correctUserDbPath = GetCorrectUserDbPath(userId);

            // Copy followed by Delete moves the legacy file to the current name. If Copy throws,
            // the legacy file stays, the exception is logged below and the client is not
            // initialized.
            if (_fileWrapper.IsExists(incorrectUserDbPath))
            {
                _fileWrapper.Copy(incorrectUserDbPath, correctUserDbPath);
                _fileWrapper.Delete(incorrectUserDbPath);
            }

            await _dataSyncClient.InitializeOfflineClient(correctUserDbPath, GetHttpMessageHandlers());
            _logger.LogCustomEventToAppInsights("InitializeDataSyncDbPath end.", null);

            // Sent only after InitializeOfflineClient completes; on any exception no message goes
            // out.
            WeakReferenceMessenger.Default.Send(new DataSyncClientInitializedMessage());
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error initializing DataSync DB path.", nameof(InitializeDataSyncDbPath));
        }
    }

    public async Task RemoveLoggedInUserDb()
    {
        try
        {
            // The client is stopped, disposed and reset before any file is deleted, so deletion
            // happens only after disposal.
            _dataSyncClient.CancelAllDataPulling();
            await _dataSyncClient.DisposeAsync();
            _dataSyncClient.ResetOfflineClientStatus();
            AccessTokenInfo? tokenInfo = await _authorizationService.GetTokenInfo();

            // Without token info no user id is known, so neither file is deleted.
            if (tokenInfo != null)
            {
                string incorrectUserDbPath = GetIncorrectUserDbPath(tokenInfo.UserId);
                if (_fileWrapper.IsExists(incorrectUserDbPath))
                {
                    _fileWrapper.Delete(incorrectUserDbPath);
                }
                string correctUserDbPath = GetCorrectUserDbPath(tokenInfo.UserId);
                if (_fileWrapper.IsExists(correctUserDbPath))
                {
                    _fileWrapper.Delete(correctUserDbPath);
                }
            }
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error removing logged in user's database", nameof(RemoveLoggedInUserDb));
        }
    }

    /// <summary>
    /// Builds the legacy path from the whole user id, an underscore and a literal dollar sign. For
    /// example, id "tenant:123" gives "&lt;appdata&gt;/tenant:123_$inboxOfflineData.db".
    /// </summary>
    private string GetIncorrectUserDbPath(string userId)
    {
        return $"{_fileSaverService.GetAppDataDirectoryPath()}/{userId}_${"inboxOfflineData.db"}";
    }

    /// <summary>
    /// Strips all whitespace, splits on ':' and keeps the second segment. For example, "tenant :
    /// 123" becomes "tenant:123", then "123", giving "&lt;appdata&gt;/123_inboxOfflineData.db". An
    /// id without ':' throws IndexOutOfRangeException, and any segments after the second are
    /// ignored.
    /// </summary>
    public string GetCorrectUserDbPath(string userId)
    {
        string[] userIdSegments = new string(userId.Where(c => !char.IsWhiteSpace(c)).ToArray()).Split(':');
        string id = userIdSegments[1];
        return $"{_fileSaverService.GetAppDataDirectoryPath()}/{id}_{"inboxOfflineData.db"}";
    }
#nullable enable

    /// <summary>
    /// Returns a new single-handler array on each call, with the messaging service assigned after
    /// construction.
    /// </summary>
    private HttpMessageHandler[] GetHttpMessageHandlers()
    {
        return new HttpMessageHandler[]
        {
            new LoggingHandler(_telemetryClient, _internetState, _preferencesService, _fileLogger)
            {
                InfoMessagingService = _infoMessagingService
            }
        };
    }
}
