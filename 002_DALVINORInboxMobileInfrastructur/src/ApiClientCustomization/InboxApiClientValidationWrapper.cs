/*
 * Wraps the generated Inbox API client behind the same IInboxApiSpecClientService interface and
 * adds a pre-flight check to some calls. For the token-less ListAsync, both release-note calls,
 * UnreadCountAsync, AppInsightsSettingsAsync, PushNotificationLogAsync, GetSupportedVersionAsync
 * and MinimumsupportedversionAsync, ValidateParams first refreshes the online state. It then makes
 * sure the inner client has a base URL, restoring it through the configuration manager when blank,
 * and requires a non-blank access token. If the check fails, these methods return an empty or
 * default value instead of calling out. BulkUpdateAsync runs the same check but calls the inner
 * client either way, and every other method forwards straight to the inner client.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Infrastructure.Constants;
using DALVINOR.Inbox.Mobile.Infrastructure.InternetState;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.Infrastructure.MsalClient;

namespace DALVINOR.Inbox.Mobile.Infrastructure.ApiClientCustomization;

/// <summary>
/// Decorator over the concrete InboxApiSpecClientService. It reads and writes that client's BaseUrl
/// directly, and the repaired value stays on the client for later calls. The outcome of a failed
/// check depends on the method: an empty list, a new DTO, 0, true, or no call at all.
/// </summary>
public class InboxApiClientValidationWrapper : IInboxApiSpecClientService
{
    private IPcaWrapper _pcaWrapper;
    /// <summary>
    /// May be null; ValidateParams treats a null service the same as being offline and returns
    /// false.
    /// </summary>
    private IAuthorizationService _authorizationService;
    private ILogger _logger;
    /// <summary>
    /// IsOnline is read only after InvalidateOnlineStateAsync has been awaited, so the check uses a
    /// freshly refreshed value.
    /// </summary>
    private IInternetStateProvider _internetStateProvider;
    /// <summary>
    /// The client that every method reaches. IsBaseUrlValid sets its BaseUrl in place, so once
    /// repaired by a checked call, the unchecked pass-through methods below also use the restored
    /// URL.
    /// </summary>
    private InboxApiSpecClientService _inboxApiSpecClientService;
    /// <summary>
    /// Used only to repopulate ApiConfiguration.BASE_URL when both it and the inner client's
    /// BaseUrl are empty.
    /// </summary>
    private readonly IConfigurationManager _configurationManager;

    public string BaseUrl { get; set; }

    /// <summary>
    /// Stores the dependencies without null checks. A null authorization service is tolerated by
    /// ValidateParams, but the logger, internet state provider, inner client and configuration
    /// manager are dereferenced directly, so they must be non-null for any checked method.
    /// </summary>
    public InboxApiClientValidationWrapper(IPcaWrapper pcaWrapper, IAuthorizationService authorizationService,
        ILogger logger, IInternetStateProvider internetStateProvider, InboxApiSpecClientService inboxApiSpecClientService, IConfigurationManager configurationManager)
    {
        _pcaWrapper = pcaWrapper;
        _authorizationService = authorizationService;
        _logger = logger;
        _internetStateProvider = internetStateProvider;
        _inboxApiSpecClientService = inboxApiSpecClientService;
        _configurationManager = configurationManager;
    }

    /// <summary>
    /// Gate for the checked methods: true only when a base URL is available, the device is online,
    /// an authorization service exists and it yields a non-blank access token. Every false path
    /// logs why, except a failed base URL check, which logs from inside IsBaseUrlValid. Exceptions
    /// from the awaited calls are not caught here and reach the caller of the public method.
    /// </summary>
    private async Task<bool> ValidateParams()
    {
        // Must run before IsOnline is read below; without it the check could rely on a stale
        // connectivity value.
        await _internetStateProvider.InvalidateOnlineStateAsync();
        // The URL check runs before the online check, so a blank BaseUrl is repaired even while
        // offline. When no URL can be found, the method returns false before any token request is
        // made.
        if (!IsBaseUrlValid()) return false;
        if (_authorizationService != null && _internetStateProvider.IsOnline)
        {
            // Awaited only when online and the service exists, so no token is requested for an
            // offline device.
            AccessTokenInfo tokenInfo = await _authorizationService.GetTokenInfo();

            // A token made only of whitespace fails this test just like a null result. Example: an
            // AccessTokenInfo whose AccessToken is " " makes the method return false.
            if (tokenInfo != null && !string.IsNullOrWhiteSpace(tokenInfo?.AccessToken))
                return true;

            // Reached only when tokenInfo is null or its AccessToken is null or blank, so the
            // interpolated token text is empty or null at this point.
            _logger.LogWarning($"ValidateParams AuthenticationResult = {tokenInfo} or AccessToken = {tokenInfo?.AccessToken}",
                nameof(ValidateParams));

            return false;
        }
        // Reached when the authorization service is null or IsOnline is false after the refresh;
        // both values are interpolated so the log shows which one failed.
        _logger.LogWarning($"ValidateParams AuthorizationService = {_authorizationService} or IsOnline = {_internetStateProvider.IsOnline}",
            nameof(ValidateParams));
        return false;
    }

    /// <summary>
    /// Returns true immediately when the inner client already has a BaseUrl, without consulting
    /// ApiConfiguration. Otherwise it fills ApiConfiguration.BASE_URL in up to two steps, copies it
    /// into the client, and reports whether the copied value is non-empty.
    /// </summary>
    private bool IsBaseUrlValid()
    {
        // Only a null or empty URL triggers repair; any non-empty value, even an invalid one, is
        // accepted as is.
        if (string.IsNullOrEmpty(_inboxApiSpecClientService.BaseUrl))
        {
            if (string.IsNullOrEmpty(ApiConfiguration.BASE_URL))
            {
                _logger.LogInformation("IsBaseUrlValid: _ApiConfiguration.BASE_URL is empty. Trying to restore from selected environment.",
                    nameof(IsBaseUrlValid));
                // Expected to repopulate ApiConfiguration.BASE_URL from the selected environment.
                // The field is read again afterwards, so the default environment is loaded only
                // when this call left it empty.
                _configurationManager.InitializeEnvironmentVariables();
                // Re-read after the first initializer; a non-empty value here skips the default
                // environment entirely.
                if (string.IsNullOrEmpty(ApiConfiguration.BASE_URL))
                {
                    _logger.LogWarning("IsBaseUrlValid: _inboxApiSpecClientService.BaseUrl and ApiConfiguration.BASE_URL are empty. Restoring default environment.",
                        nameof(IsBaseUrlValid));
                    // Last resort in the chain. The result is not checked separately; the return
                    // below reports whether it produced a URL.
                    _configurationManager.InitializeDefaultEnvironmentVariables();
                }
            }
            // Copies the value even when both initializers left BASE_URL empty, so the client's
            // BaseUrl may be set to null or empty here. Example: client "" and BASE_URL "" before
            // and after both initializers leads to client "" and a return of false.
            _inboxApiSpecClientService.BaseUrl = ApiConfiguration.BASE_URL;
            _logger.LogInformation("IsBaseUrlValid: _inboxApiSpecClientService.BaseUrl restored with ApiConfiguration.BASE_URL.", nameof(IsBaseUrlValid));
            // Re-reads the client's property rather than BASE_URL, so the result reflects the
            // value actually stored on the client.
            return !string.IsNullOrEmpty(_inboxApiSpecClientService.BaseUrl);
        }
        return true;
    }

    /// <summary>
    /// Checked overload: on a failed check it returns an empty list instead of null, so callers can
    /// enumerate the result without a null test.
    /// </summary>
    public async Task<ICollection<UserApplicationsDtoV2>> ListAsync(string version)
    {
        if (await ValidateParams())
        {
            var listAsync = await _inboxApiSpecClientService.ListAsync(version);
            return listAsync;
        }
        // A fresh List on each failed call, not a shared instance, so a caller that modifies it
        // affects nothing else.
        return new List<UserApplicationsDtoV2>();
    }

    public async Task<ReleaseNoteDto> AppVersionReleaseNotesAsync(string userAppVersion, string version)
    {
        if (await ValidateParams())
        {
            var appVersionReleaseNotesAsync = await _inboxApiSpecClientService.AppVersionReleaseNotesAsync(userAppVersion, version);
            return appVersionReleaseNotesAsync;
        }
        // On failure it returns a ReleaseNoteDto built by its parameterless constructor rather
        // than null; the caller cannot tell it apart from a server reply with default fields.
        return new ReleaseNoteDto();
    }

    public async Task<ICollection<ReleaseNoteDto>> AppVersionReleaseNotesAllAsync(string toVersionIncluding, string version)
    {
        if (await ValidateParams())
        {
            var appVersionReleaseNotesAllAsync = await _inboxApiSpecClientService.AppVersionReleaseNotesAllAsync(toVersionIncluding, version);
            return appVersionReleaseNotesAllAsync;
        }
        // Empty collection on failure, matching ListAsync.
        return new List<ReleaseNoteDto>();
    }

    /// <summary>
    /// Checked overload returning the unread count from the server when validation passes.
    /// </summary>
    public async Task<int> UnreadCountAsync(string version)
    {
        if (await ValidateParams())
        {
            var unreadCountAsync = await _inboxApiSpecClientService.UnreadCountAsync(version);
            return unreadCountAsync;
        }
        // A failed check reports 0, which is indistinguishable from a real count of zero.
        return 0;
    }

    /// <summary>
    /// Checked overload; the CancellationToken version further down has no check.
    /// </summary>
    public async Task<AppInsightsSettingsDto> AppInsightsSettingsAsync(string version)
    {
        if (await ValidateParams())
        {
            var appInsightsSettingsAsync = await _inboxApiSpecClientService.AppInsightsSettingsAsync(version);
            return appInsightsSettingsAsync;
        }
        // Target-typed new() builds an AppInsightsSettingsDto with default property values.
        return new();
    }

    /// <summary>
    /// On a failed check the log entry is not sent and the method completes normally, so the caller
    /// receives no signal that nothing was posted.
    /// </summary>
    public async Task PushNotificationLogAsync(string version, PushNotificationLogEntryDto body)
    {
        if (await ValidateParams())
        {
            await _inboxApiSpecClientService.PushNotificationLogAsync(version, body);
        }
    }

    /// <summary>
    /// Checked overload; on failure it returns a default MinimumSupportedMobileAppVersionDto
    /// instead of calling the server.
    /// </summary>
    public async Task<MinimumSupportedMobileAppVersionDto> GetSupportedVersionAsync(string userAppVersion, string version)
    {
        if (await ValidateParams())
        {
            var supportedVersionAsync = await _inboxApiSpecClientService.GetSupportedVersionAsync(userAppVersion, version);
            return supportedVersionAsync;
        }
        return new();
    }

    /// <summary>
    /// Checked overload of the minimum supported version call.
    /// </summary>
    public async Task<bool> MinimumsupportedversionAsync(string userAppVersion, string version)
    {
        if (await ValidateParams())
        {
            var minimumsupportedversionAsync = await _inboxApiSpecClientService.MinimumsupportedversionAsync(userAppVersion, version);
            return minimumsupportedversionAsync;
        }
        // A failed check returns true, so a false result from this overload can only come from the
        // inner client.
        return true;
    }

    /// <summary>
    /// Unlike the other checked methods, the result of ValidateParams is discarded.
    /// </summary>
    public async Task BulkUpdateAsync(string version, NotificationsBulkOperationParams body)
    {
        // Awaited for its side effects only, refreshing online state and repairing the client's
        // BaseUrl. Its true or false result does not gate the call below.
        await ValidateParams();
        // Runs whether or not validation passed; exceptions from the inner client propagate to the
        // caller.
        await _inboxApiSpecClientService.BulkUpdateAsync(version, body);
    }

    /// <summary>
    /// From here on, methods return the inner client's Task without awaiting it, with no validation
    /// and no fallback. Results, faults and cancellation come only from InboxApiSpecClientService.
    /// </summary>
    public Task AcknowledgedPopupsPOSTAsync(string version, string zUMO_API_VERSION, AcknowledgedPopupDto body)
    {
        return _inboxApiSpecClientService.AcknowledgedPopupsPOSTAsync(version, zUMO_API_VERSION, body);
    }

    /// <summary>
    /// The CancellationToken is passed through untouched; this class never cancels or links tokens
    /// itself.
    /// </summary>
    public Task AcknowledgedPopupsPOSTAsync(string version, string zUMO_API_VERSION, AcknowledgedPopupDto body, CancellationToken cancellationToken)
    {
        return _inboxApiSpecClientService.AcknowledgedPopupsPOSTAsync(version, zUMO_API_VERSION, body, cancellationToken);
    }

    public Task AcknowledgedPopupsGETAsync(string version, string zUMO_API_VERSION)
    {
        return _inboxApiSpecClientService.AcknowledgedPopupsGETAsync(version, zUMO_API_VERSION);
    }

    public Task AcknowledgedPopupsGETAsync(string version, string zUMO_API_VERSION, CancellationToken cancellationToken)
    {
        return _inboxApiSpecClientService.AcknowledgedPopupsGETAsync(version, zUMO_API_VERSION, cancellationToken);
    }

    /// <summary>
    /// Same pass-through pattern; the zUMO_API_VERSION argument is forwarded exactly as given.
    /// </summary>
    public Task ApplicationgroupsAsync(string version, string zUMO_API_VERSION)
    {
        return _inboxApiSpecClientService.ApplicationgroupsAsync(version, zUMO_API_VERSION);
    }

    public Task ApplicationgroupsAsync(string version, string zUMO_API_VERSION, CancellationToken cancellationToken)
    {
        return _inboxApiSpecClientService.ApplicationgroupsAsync(version, zUMO_API_VERSION, cancellationToken);
    }

    public Task<ICollection<string>> ApplicationsAllAsync(string version)
    {
        return _inboxApiSpecClientService.ApplicationsAllAsync(version);
    }

    public Task<ICollection<string>> ApplicationsAllAsync(string version, CancellationToken cancellationToken)
    {
        return _inboxApiSpecClientService.ApplicationsAllAsync(version, cancellationToken);
    }

    public Task ConfigurationsPOSTAsync(string version, string zUMO_API_VERSION, UserConfigurationDto body)
    {
        return _inboxApiSpecClientService.ConfigurationsPOSTAsync(version, zUMO_API_VERSION, body);
    }

    public Task ConfigurationsPOSTAsync(string version, string zUMO_API_VERSION, UserConfigurationDto body, CancellationToken cancellationToken)
    {
        return _inboxApiSpecClientService.ConfigurationsPOSTAsync(version, zUMO_API_VERSION, body, cancellationToken);
    }

    /// <summary>
    /// The envelope is returned exactly as the inner client produces it, with no empty default on
    /// failure.
    /// </summary>
    public Task<UserConfigurationEnvelope> ConfigurationsGETAsync(string version, string zUMO_API_VERSION)
    {
        return _inboxApiSpecClientService.ConfigurationsGETAsync(version, zUMO_API_VERSION);
    }

    public Task<UserConfigurationEnvelope> ConfigurationsGETAsync(string version, string zUMO_API_VERSION, CancellationToken cancellationToken)
    {
        return _inboxApiSpecClientService.ConfigurationsGETAsync(version, zUMO_API_VERSION, cancellationToken);
    }

    /// <summary>
    /// Both the id and x_ZUMO_INSTALLATION_ID are forwarded unchanged; no blank or null check is
    /// made here.
    /// </summary>
    public Task ConfigurationsPUTAsync(string id, string version, string zUMO_API_VERSION, string x_ZUMO_INSTALLATION_ID, UserConfigurationDto body)
    {
        return _inboxApiSpecClientService.ConfigurationsPUTAsync(id, version, zUMO_API_VERSION, x_ZUMO_INSTALLATION_ID, body);
    }

    public Task ConfigurationsPUTAsync(string id, string version, string zUMO_API_VERSION, string x_ZUMO_INSTALLATION_ID, UserConfigurationDto body, CancellationToken cancellationToken)
    {
        return _inboxApiSpecClientService.ConfigurationsPUTAsync(id, version, zUMO_API_VERSION, x_ZUMO_INSTALLATION_ID, body, cancellationToken);
    }

    public Task FeaturePopupsGETAsync(string version, string zUMO_API_VERSION)
    {
        return _inboxApiSpecClientService.FeaturePopupsGETAsync(version, zUMO_API_VERSION);
    }

    public Task FeaturePopupsGETAsync(string version, string zUMO_API_VERSION, CancellationToken cancellationToken)
    {
        return _inboxApiSpecClientService.FeaturePopupsGETAsync(version, zUMO_API_VERSION, cancellationToken);
    }

    public Task FeaturePopupsPOSTAsync(string version, string zUMO_API_VERSION, FeaturePopupDto body)
    {
        return _inboxApiSpecClientService.FeaturePopupsPOSTAsync(version, zUMO_API_VERSION, body);
    }

    public Task FeaturePopupsPOSTAsync(string version, string zUMO_API_VERSION, FeaturePopupDto body, CancellationToken cancellationToken)
    {
        return _inboxApiSpecClientService.FeaturePopupsPOSTAsync(version, zUMO_API_VERSION, body, cancellationToken);
    }

    /// <summary>
    /// No online or token check precedes this call, so any connectivity or authorization failure
    /// surfaces from the inner client.
    /// </summary>
    public Task<IncidentDtoIncidentsSummary> CurrentUserAsync(string version)
    {
        return _inboxApiSpecClientService.CurrentUserAsync(version);
    }

    public Task<IncidentDtoIncidentsSummary> CurrentUserAsync(string version, CancellationToken cancellationToken)
    {
        return _inboxApiSpecClientService.CurrentUserAsync(version, cancellationToken);
    }

    /// <summary>
    /// A null incidentId is passed through as is; how it is sent is up to the inner client.
    /// </summary>
    public Task AcknowledgeAsync(int? incidentId, string version)
    {
        return _inboxApiSpecClientService.AcknowledgeAsync(incidentId, version);
    }

    public Task AcknowledgeAsync(int? incidentId, string version, CancellationToken cancellationToken)
    {
        return _inboxApiSpecClientService.AcknowledgeAsync(incidentId, version, cancellationToken);
    }

    public Task CreateOrUpdateDeviceInstallationAsync(string version, DeviceInstallation body)
    {
        return _inboxApiSpecClientService.CreateOrUpdateDeviceInstallationAsync(version, body);
    }

    public Task CreateOrUpdateDeviceInstallationAsync(string version, DeviceInstallation body, CancellationToken cancellationToken)
    {
        return _inboxApiSpecClientService.CreateOrUpdateDeviceInstallationAsync(version, body, cancellationToken);
    }

    /// <summary>
    /// The installation id is forwarded without validation; an empty string reaches the inner
    /// client unchanged.
    /// </summary>
    public Task DeleteInstallationAsync(string installationId, string version)
    {
        return _inboxApiSpecClientService.DeleteInstallationAsync(installationId, version);
    }

    public Task DeleteInstallationAsync(string installationId, string version, CancellationToken cancellationToken)
    {
        return _inboxApiSpecClientService.DeleteInstallationAsync(installationId, version, cancellationToken);
    }

    public Task LogsAsync(string version, LoggerParams body)
    {
        return _inboxApiSpecClientService.LogsAsync(version, body);
    }

    public Task LogsAsync(string version, LoggerParams body, CancellationToken cancellationToken)
    {
        return _inboxApiSpecClientService.LogsAsync(version, body, cancellationToken);
    }

    public Task<ICollection<ContactItemDto>> GetMobileNatListAsync(string version)
    {
        return _inboxApiSpecClientService.GetMobileNatListAsync(version);
    }

    public Task<ICollection<ContactItemDto>> GetMobileNatListAsync(string version, CancellationToken cancellationToken)
    {
        return _inboxApiSpecClientService.GetMobileNatListAsync(version, cancellationToken);
    }

    /// <summary>
    /// A null lastRecorded is forwarded unchanged, and the returned DateTimeOffset comes straight
    /// from the inner client.
    /// </summary>
    public Task<DateTimeOffset> GetNatListMaxLastUpdateAsync(DateTimeOffset? lastRecorded, string version)
    {
        return _inboxApiSpecClientService.GetNatListMaxLastUpdateAsync(lastRecorded, version);
    }

    public Task<DateTimeOffset> GetNatListMaxLastUpdateAsync(DateTimeOffset? lastRecorded, string version, CancellationToken cancellationToken)
    {
        return _inboxApiSpecClientService.GetNatListMaxLastUpdateAsync(lastRecorded, version, cancellationToken);
    }

    public Task<ICollection<HotlineItemDto>> GetHotlineItemsAsync(string version)
    {
        return _inboxApiSpecClientService.GetHotlineItemsAsync(version);
    }

    public Task<ICollection<HotlineItemDto>> GetHotlineItemsAsync(string version, CancellationToken cancellationToken)
    {
        return _inboxApiSpecClientService.GetHotlineItemsAsync(version, cancellationToken);
    }

    /// <summary>
    /// Same as the NatList variant: nullable timestamp passed through, no fallback value.
    /// </summary>
    public Task<DateTimeOffset> GetHotlineItemsMaxLastUpdateAsync(DateTimeOffset? lastRecorded, string version)
    {
        return _inboxApiSpecClientService.GetHotlineItemsMaxLastUpdateAsync(lastRecorded, version);
    }

    public Task<DateTimeOffset> GetHotlineItemsMaxLastUpdateAsync(DateTimeOffset? lastRecorded, string version, CancellationToken cancellationToken)
    {
        return _inboxApiSpecClientService.GetHotlineItemsMaxLastUpdateAsync(lastRecorded, version, cancellationToken);
    }

    public Task CategoriesAsync(string version, string zUMO_API_VERSION)
    {
        return _inboxApiSpecClientService.CategoriesAsync(version, zUMO_API_VERSION);
    }

    public Task CategoriesAsync(string version, string zUMO_API_VERSION, CancellationToken cancellationToken)
    {
        return _inboxApiSpecClientService.CategoriesAsync(version, zUMO_API_VERSION, cancellationToken);
    }

    public Task NotificationsPUTAsync(string id, string version, string zUMO_API_VERSION, NotificationDto body)
    {
        return _inboxApiSpecClientService.NotificationsPUTAsync(id, version, zUMO_API_VERSION, body);
    }

    public Task NotificationsPUTAsync(string id, string version, string zUMO_API_VERSION, NotificationDto body, CancellationToken cancellationToken)
    {
        return _inboxApiSpecClientService.NotificationsPUTAsync(id, version, zUMO_API_VERSION, body, cancellationToken);
    }

    public Task NotificationsDELETEAsync(string id, string version, string zUMO_API_VERSION)
    {
        return _inboxApiSpecClientService.NotificationsDELETEAsync(id, version, zUMO_API_VERSION);
    }

    public Task NotificationsDELETEAsync(string id, string version, string zUMO_API_VERSION, CancellationToken cancellationToken)
    {
        return _inboxApiSpecClientService.NotificationsDELETEAsync(id, version, zUMO_API_VERSION, cancellationToken);
    }

    public Task NotificationsGETAsync(string version, string zUMO_API_VERSION)
    {
        return _inboxApiSpecClientService.NotificationsGETAsync(version, zUMO_API_VERSION);
    }

    public Task NotificationsGETAsync(string version, string zUMO_API_VERSION, CancellationToken cancellationToken)
    {
        return _inboxApiSpecClientService.NotificationsGETAsync(version, zUMO_API_VERSION, cancellationToken);
    }

    public Task SubcategoriesAsync(string version, string zUMO_API_VERSION)
    {
        return _inboxApiSpecClientService.SubcategoriesAsync(version, zUMO_API_VERSION);
    }

    public Task SubcategoriesAsync(string version, string zUMO_API_VERSION, CancellationToken cancellationToken)
    {
        return _inboxApiSpecClientService.SubcategoriesAsync(version, zUMO_API_VERSION, cancellationToken);
    }

    /// <summary>
    /// Returns the inner client's OnDeviceLogsConfig directly; no default object is substituted.
    /// </summary>
    public Task<OnDeviceLogsConfig> OnDeviceLogsConfigAsync(string version)
    {
        return _inboxApiSpecClientService.OnDeviceLogsConfigAsync(version);
    }

    public Task<OnDeviceLogsConfig> OnDeviceLogsConfigAsync(string version, CancellationToken cancellationToken)
    {
        return _inboxApiSpecClientService.OnDeviceLogsConfigAsync(version, cancellationToken);
    }

    /// <summary>
    /// Unlike MinimumsupportedversionAsync above, there is no fallback bool here; the value or
    /// failure comes only from the inner client.
    /// </summary>
    public Task<bool> IsAdminAsync(string version)
    {
        return _inboxApiSpecClientService.IsAdminAsync(version);
    }

    public Task<bool> IsAdminAsync(string version, CancellationToken cancellationToken)
    {
        return _inboxApiSpecClientService.IsAdminAsync(version, cancellationToken);
    }

    public Task<ICollection<PermissionGroup>> PermissionGroupsAsync(string version)
    {
        return _inboxApiSpecClientService.PermissionGroupsAsync(version);
    }

    public Task<ICollection<PermissionGroup>> PermissionGroupsAsync(string version, CancellationToken cancellationToken)
    {
        return _inboxApiSpecClientService.PermissionGroupsAsync(version, cancellationToken);
    }

    /// <summary>
    /// Permission flag forwarded as the inner client returns it.
    /// </summary>
    public Task<bool> PermittedToReadPilotsDataAsync(string version)
    {
        return _inboxApiSpecClientService.PermittedToReadPilotsDataAsync(version);
    }

    public Task<bool> PermittedToReadPilotsDataAsync(string version, CancellationToken cancellationToken)
    {
        return _inboxApiSpecClientService.PermittedToReadPilotsDataAsync(version, cancellationToken);
    }

    public Task<bool> IsLevel1AdminAsync(string version)
    {
        return _inboxApiSpecClientService.IsLevel1AdminAsync(version);
    }

    public Task<bool> IsLevel1AdminAsync(string version, CancellationToken cancellationToken)
    {
        return _inboxApiSpecClientService.IsLevel1AdminAsync(version, cancellationToken);
    }

    /// <summary>
    /// The role-name collection is returned as produced; nothing here replaces a null with an empty
    /// list.
    /// </summary>
    public Task<ICollection<string>> Level1Level2AdminRoleNamesAsync(string version)
    {
        return _inboxApiSpecClientService.Level1Level2AdminRoleNamesAsync(version);
    }

    public Task<ICollection<string>> Level1Level2AdminRoleNamesAsync(string version, CancellationToken cancellationToken)
    {
        return _inboxApiSpecClientService.Level1Level2AdminRoleNamesAsync(version, cancellationToken);
    }

    /// <summary>
    /// The login request body is forwarded without the access-token check that ValidateParams
    /// applies elsewhere.
    /// </summary>
    public Task<DecsLoginResponseApiResponse> DecsLoginAsync(string version, DecsLoginRequest body)
    {
        return _inboxApiSpecClientService.DecsLoginAsync(version, body);
    }

    public Task<DecsLoginResponseApiResponse> DecsLoginAsync(string version, DecsLoginRequest body, CancellationToken cancellationToken)
    {
        return _inboxApiSpecClientService.DecsLoginAsync(version, body, cancellationToken);
    }

    /// <summary>
    /// Forwarded like DecsLoginAsync; the request and response objects pass through unchanged.
    /// </summary>
    public Task<DecryptDecsPasswordResponseApiResponse> DecsDecryptAsync(string version, DecryptDecsPasswordRequest body)
    {
        return _inboxApiSpecClientService.DecsDecryptAsync(version, body);
    }

    public Task<DecryptDecsPasswordResponseApiResponse> DecsDecryptAsync(string version, DecryptDecsPasswordRequest body, CancellationToken cancellationToken)
    {
        return _inboxApiSpecClientService.DecsDecryptAsync(version, body, cancellationToken);
    }

    /// <summary>
    /// Installation id and body are forwarded together; ordering of synchronization calls is left
    /// to callers.
    /// </summary>
    public Task SynchronizationAsync(string version, string x_ZUMO_INSTALLATION_ID, SynchronizationRequestDto body)
    {
        return _inboxApiSpecClientService.SynchronizationAsync(version, x_ZUMO_INSTALLATION_ID, body);
    }

    public Task SynchronizationAsync(string version, string x_ZUMO_INSTALLATION_ID, SynchronizationRequestDto body, CancellationToken cancellationToken)
    {
        return _inboxApiSpecClientService.SynchronizationAsync(version, x_ZUMO_INSTALLATION_ID, body, cancellationToken);
    }

    /// <summary>
    /// Not gated on IsOnline; the inner client is called even if the provider last reported
    /// offline.
    /// </summary>
    public Task DeviceBecameOnlineAsync(string version, DeviceBecameOnlineRequest body)
    {
        return _inboxApiSpecClientService.DeviceBecameOnlineAsync(version, body);
    }

    public Task DeviceBecameOnlineAsync(string version, DeviceBecameOnlineRequest body, CancellationToken cancellationToken)
    {
        return _inboxApiSpecClientService.DeviceBecameOnlineAsync(version, body, cancellationToken);
    }

    public Task ApplicationsGETAsync(string version, string zUMO_API_VERSION)
    {
        return _inboxApiSpecClientService.ApplicationsGETAsync(version, zUMO_API_VERSION);
    }

    public Task ApplicationsGETAsync(string version, string zUMO_API_VERSION, CancellationToken cancellationToken)
    {
        return _inboxApiSpecClientService.ApplicationsGETAsync(version, zUMO_API_VERSION, cancellationToken);
    }

    /// <summary>
    /// Application update forwarded with its id and body unchanged.
    /// </summary>
    public Task ApplicationsPUTAsync(string id, string version, string zUMO_API_VERSION, UserApplicationDto body)
    {
        return _inboxApiSpecClientService.ApplicationsPUTAsync(id, version, zUMO_API_VERSION, body);
    }

    public Task ApplicationsPUTAsync(string id, string version, string zUMO_API_VERSION, UserApplicationDto body, CancellationToken cancellationToken)
    {
        return _inboxApiSpecClientService.ApplicationsPUTAsync(id, version, zUMO_API_VERSION, body, cancellationToken);
    }

    public Task ApplicationsorderPOSTAsync(string version, string zUMO_API_VERSION, UserApplicationsOrderDto body)
    {
        return _inboxApiSpecClientService.ApplicationsorderPOSTAsync(version, zUMO_API_VERSION, body);
    }

    public Task ApplicationsorderPOSTAsync(string version, string zUMO_API_VERSION, UserApplicationsOrderDto body, CancellationToken cancellationToken)
    {
        return _inboxApiSpecClientService.ApplicationsorderPOSTAsync(version, zUMO_API_VERSION, body, cancellationToken);
    }

    public Task ApplicationsorderGETAsync(string version, string zUMO_API_VERSION)
    {
        return _inboxApiSpecClientService.ApplicationsorderGETAsync(version, zUMO_API_VERSION);
    }

    public Task ApplicationsorderGETAsync(string version, string zUMO_API_VERSION, CancellationToken cancellationToken)
    {
        return _inboxApiSpecClientService.ApplicationsorderGETAsync(version, zUMO_API_VERSION, cancellationToken);
    }

    /// <summary>
    /// Delete by id with no existence or null check in this class.
    /// </summary>
    public Task ApplicationsorderDELETEAsync(string id, string version, string zUMO_API_VERSION)
    {
        return _inboxApiSpecClientService.ApplicationsorderDELETEAsync(id, version, zUMO_API_VERSION);
    }

    public Task ApplicationsorderDELETEAsync(string id, string version, string zUMO_API_VERSION, CancellationToken cancellationToken)
    {
        return _inboxApiSpecClientService.ApplicationsorderDELETEAsync(id, version, zUMO_API_VERSION, cancellationToken);
    }

    public Task ApplicationsorderPUTAsync(string id, string version, string zUMO_API_VERSION, UserApplicationsOrderDto body)
    {
        return _inboxApiSpecClientService.ApplicationsorderPUTAsync(id, version, zUMO_API_VERSION, body);
    }

    public Task ApplicationsorderPUTAsync(string id, string version, string zUMO_API_VERSION, UserApplicationsOrderDto body, CancellationToken cancellationToken)
    {
        return _inboxApiSpecClientService.ApplicationsorderPUTAsync(id, version, zUMO_API_VERSION, body, cancellationToken);
    }

    /// <summary>
    /// Profile details come straight from the inner client, with no default DTO on failure.
    /// </summary>
    public Task<UserProfileDetailsDto> DetailsAsync(string version)
    {
        return _inboxApiSpecClientService.DetailsAsync(version);
    }

    public Task<UserProfileDetailsDto> DetailsAsync(string version, CancellationToken cancellationToken)
    {
        return _inboxApiSpecClientService.DetailsAsync(version, cancellationToken);
    }

    /// <summary>
    /// Beta flag forwarded without a fallback value.
    /// </summary>
    public Task<bool> IsBetaUserAsync(string version)
    {
        return _inboxApiSpecClientService.IsBetaUserAsync(version);
    }

    public Task<bool> IsBetaUserAsync(string version, CancellationToken cancellationToken)
    {
        return _inboxApiSpecClientService.IsBetaUserAsync(version, cancellationToken);
    }

    /// <summary>
    /// Subscription calls from here to SubscriptionsGETAsync all forward directly.
    /// </summary>
    public Task SubscriptionsPUTAsync(string id, string version, string zUMO_API_VERSION, UserSubscriptionDto body)
    {
        return _inboxApiSpecClientService.SubscriptionsPUTAsync(id, version, zUMO_API_VERSION, body);
    }

    public Task SubscriptionsPUTAsync(string id, string version, string zUMO_API_VERSION, UserSubscriptionDto body, CancellationToken cancellationToken)
    {
        return _inboxApiSpecClientService.SubscriptionsPUTAsync(id, version, zUMO_API_VERSION, body, cancellationToken);
    }

    public Task SubscriptionsDELETEAsync(string id, string version, string zUMO_API_VERSION)
    {
        return _inboxApiSpecClientService.SubscriptionsDELETEAsync(id, version, zUMO_API_VERSION);
    }

    public Task SubscriptionsDELETEAsync(string id, string version, string zUMO_API_VERSION, CancellationToken cancellationToken)
    {
        return _inboxApiSpecClientService.SubscriptionsDELETEAsync(id, version, zUMO_API_VERSION, cancellationToken);
    }

    public Task SubscriptionsPOSTAsync(string version, string zUMO_API_VERSION, UserSubscriptionDto body)
    {
        return _inboxApiSpecClientService.SubscriptionsPOSTAsync(version, zUMO_API_VERSION, body);
    }

    public Task SubscriptionsPOSTAsync(string version, string zUMO_API_VERSION, UserSubscriptionDto body, CancellationToken cancellationToken)
    {
        return _inboxApiSpecClientService.SubscriptionsPOSTAsync(version, zUMO_API_VERSION, body, cancellationToken);
    }

    public Task SubscriptionsGETAsync(string version, string zUMO_API_VERSION)
    {
        return _inboxApiSpecClientService.SubscriptionsGETAsync(version, zUMO_API_VERSION);
    }

    public Task SubscriptionsGETAsync(string version, string zUMO_API_VERSION, CancellationToken cancellationToken)
    {
        return _inboxApiSpecClientService.SubscriptionsGETAsync(version, zUMO_API_VERSION, cancellationToken);
    }

    /// <summary>
    /// The CancellationToken overloads of the checked methods start here. None of them calls
    /// ValidateParams, so choosing the overload with a token skips the base URL repair and the
    /// fallback values.
    /// </summary>
    public Task<AppInsightsSettingsDto> AppInsightsSettingsAsync(string version, CancellationToken cancellationToken)
    {
        return _inboxApiSpecClientService.AppInsightsSettingsAsync(version, cancellationToken);
    }

    /// <summary>
    /// Unlike the token-less ListAsync, this can return whatever the inner client gives, null
    /// included, and does not return an empty list offline.
    /// </summary>
    public Task<ICollection<UserApplicationsDtoV2>> ListAsync(string version, CancellationToken cancellationToken)
    {
        return _inboxApiSpecClientService.ListAsync(version, cancellationToken);
    }

    /// <summary>
    /// No true fallback here; this overload can return false or fail even when the token-less one
    /// would have returned true after a failed check.
    /// </summary>
    public Task<bool> MinimumsupportedversionAsync(string userAppVersion, string version, CancellationToken cancellationToken)
    {
        return _inboxApiSpecClientService.MinimumsupportedversionAsync(userAppVersion, version, cancellationToken);
    }

    /// <summary>
    /// Returns the inner client's DTO with no default substituted.
    /// </summary>
    public Task<MinimumSupportedMobileAppVersionDto> GetSupportedVersionAsync(string userAppVersion, string version, CancellationToken cancellationToken)
    {
        return _inboxApiSpecClientService.GetSupportedVersionAsync(userAppVersion, version, cancellationToken);
    }

    /// <summary>
    /// No 0 fallback; errors surface from the inner client instead of being reported as zero
    /// unread.
    /// </summary>
    public Task<int> UnreadCountAsync(string version, CancellationToken cancellationToken)
    {
        return _inboxApiSpecClientService.UnreadCountAsync(version, cancellationToken);
    }

    /// <summary>
    /// Unlike the token-less BulkUpdateAsync, this overload does not even run ValidateParams for
    /// its side effects, so a blank BaseUrl is not repaired before the call.
    /// </summary>
    public Task BulkUpdateAsync(string version, NotificationsBulkOperationParams body, CancellationToken cancellationToken)
    {
        return _inboxApiSpecClientService.BulkUpdateAsync(version, body, cancellationToken);
    }

    /// <summary>
    /// Sends the log entry unconditionally, whereas the token-less overload silently skips it when
    /// validation fails.
    /// </summary>
    public Task PushNotificationLogAsync(string version, PushNotificationLogEntryDto body, CancellationToken cancellationToken)
    {
        return _inboxApiSpecClientService.PushNotificationLogAsync(version, body, cancellationToken);
    }

    /// <summary>
    /// Direct pass-through with no default ReleaseNoteDto on failure.
    /// </summary>
    public Task<ReleaseNoteDto> AppVersionReleaseNotesAsync(string userAppVersion, string version, CancellationToken cancellationToken)
    {
        return _inboxApiSpecClientService.AppVersionReleaseNotesAsync(userAppVersion, version, cancellationToken);
    }

    /// <summary>
    /// Direct pass-through; the toVersionIncluding bound is forwarded unchanged and no empty list
    /// is substituted.
    /// </summary>
    public Task<ICollection<ReleaseNoteDto>> AppVersionReleaseNotesAllAsync(string toVersionIncluding, string version, CancellationToken cancellationToken)
    {
        return _inboxApiSpecClientService.AppVersionReleaseNotesAllAsync(toVersionIncluding, version, cancellationToken);
    }
}
