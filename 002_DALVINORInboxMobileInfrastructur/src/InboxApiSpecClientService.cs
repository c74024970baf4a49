using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Infrastructure.ApiClientCustomization;
using DALVINOR.Inbox.Mobile.Infrastructure.Constants;

namespace DALVINOR.Inbox.Mobile.Infrastructure;

[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.20.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v12.0.0.0))")]
public enum LogSeverityLevel
{
    [System.Runtime.Serialization.EnumMember(Value = "Critical")]
    Critical = 0,

    [System.Runtime.Serialization.EnumMember(Value = "Error")]
    Error = 1,

    [System.Runtime.Serialization.EnumMember(Value = "Warning")]
    Warning = 2,

    [System.Runtime.Serialization.EnumMember(Value = "Information")]
    Information = 3,

    [System.Runtime.Serialization.EnumMember(Value = "Verbose")]
    Verbose = 4,
}

/// <summary>
/// Level of a log entry sent to the API's log endpoint.
/// </summary>
public enum LogLevel
{
    Verbose,
    Information,
    Warning,
    Error,
}

/// <summary>
/// Outcome of a DECs call, sent with its message and data.
/// </summary>
public enum ResponseType
{
    Success,
    Error,
    Unauthorized,
    Forbidden,
}

/// <summary>
/// What a bulk operation does to the notifications it selects.
/// </summary>
public enum BulkAction
{
    MarkAsRead,
    MarkAsUnread,
    Delete,
}

public enum NotificationPriority
{
    Low,
    High,
}

/// <summary>
/// Admin levels; Level1 and Level2 may read other pilots' data.
/// </summary>
public enum PermissionGroup
{
    Level1,
    Level2,
}

[System.CodeDom.Compiler.GeneratedCode("NSwag", "13.20.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v12.0.0.0))")]
public interface IInboxApiSpecClientService
{
    Task AcknowledgedPopupsPOSTAsync(string version, string zUMO_API_VERSION, AcknowledgedPopupDto body);
    Task AcknowledgedPopupsPOSTAsync(string version, string zUMO_API_VERSION, AcknowledgedPopupDto body, CancellationToken cancellationToken);
    Task AcknowledgedPopupsGETAsync(string version, string zUMO_API_VERSION);
    Task AcknowledgedPopupsGETAsync(string version, string zUMO_API_VERSION, CancellationToken cancellationToken);
    Task<AppInsightsSettingsDto> AppInsightsSettingsAsync(string version);
    Task<AppInsightsSettingsDto> AppInsightsSettingsAsync(string version, CancellationToken cancellationToken);
    Task ApplicationgroupsAsync(string version, string zUMO_API_VERSION);
    Task ApplicationgroupsAsync(string version, string zUMO_API_VERSION, CancellationToken cancellationToken);
    [System.Obsolete]
    Task<System.Collections.Generic.ICollection<string>> ApplicationsAllAsync(string version);
    [System.Obsolete]
    Task<System.Collections.Generic.ICollection<string>> ApplicationsAllAsync(string version, CancellationToken cancellationToken);
    Task<System.Collections.Generic.ICollection<UserApplicationsDtoV2>> ListAsync(string version);
    Task<System.Collections.Generic.ICollection<UserApplicationsDtoV2>> ListAsync(string version, CancellationToken cancellationToken);
    Task ConfigurationsPOSTAsync(string version, string zUMO_API_VERSION, UserConfigurationDto body);
    Task ConfigurationsPOSTAsync(string version, string zUMO_API_VERSION, UserConfigurationDto body, CancellationToken cancellationToken);
    Task<UserConfigurationEnvelope> ConfigurationsGETAsync(string version, string zUMO_API_VERSION);
    Task<UserConfigurationEnvelope> ConfigurationsGETAsync(string version, string zUMO_API_VERSION, CancellationToken cancellationToken);
    Task ConfigurationsPUTAsync(string id, string version, string zUMO_API_VERSION, string x_ZUMO_INSTALLATION_ID, UserConfigurationDto body);
    Task ConfigurationsPUTAsync(string id, string version, string zUMO_API_VERSION, string x_ZUMO_INSTALLATION_ID, UserConfigurationDto body, CancellationToken cancellationToken);
    Task FeaturePopupsGETAsync(string version, string zUMO_API_VERSION);
    Task FeaturePopupsGETAsync(string version, string zUMO_API_VERSION, CancellationToken cancellationToken);
    Task FeaturePopupsPOSTAsync(string version, string zUMO_API_VERSION, FeaturePopupDto body);
    Task FeaturePopupsPOSTAsync(string version, string zUMO_API_VERSION, FeaturePopupDto body, CancellationToken cancellationToken);
    [System.Obsolete]
    Task<IncidentDtoIncidentsSummary> CurrentUserAsync(string version);
    [System.Obsolete]
    Task<IncidentDtoIncidentsSummary> CurrentUserAsync(string version, CancellationToken cancellationToken);
    [System.Obsolete]
    Task AcknowledgeAsync(System.Nullable<int> incidentId, string version);
    [System.Obsolete]
    Task AcknowledgeAsync(System.Nullable<int> incidentId, string version, CancellationToken cancellationToken);
    Task CreateOrUpdateDeviceInstallationAsync(string version, DeviceInstallation body);
    Task CreateOrUpdateDeviceInstallationAsync(string version, DeviceInstallation body, CancellationToken cancellationToken);
    Task DeleteInstallationAsync(string installationId, string version);
    Task DeleteInstallationAsync(string installationId, string version, CancellationToken cancellationToken);
    Task LogsAsync(string version, LoggerParams body);
    Task LogsAsync(string version, LoggerParams body, CancellationToken cancellationToken);
    Task<bool> MinimumsupportedversionAsync(string userAppVersion, string version);
    Task<bool> MinimumsupportedversionAsync(string userAppVersion, string version, CancellationToken cancellationToken);
    Task<MinimumSupportedMobileAppVersionDto> GetSupportedVersionAsync(string userAppVersion, string version);
    Task<MinimumSupportedMobileAppVersionDto> GetSupportedVersionAsync(string userAppVersion, string version, CancellationToken cancellationToken);
    Task<System.Collections.Generic.ICollection<ContactItemDto>> GetMobileNatListAsync(string version);
    Task<System.Collections.Generic.ICollection<ContactItemDto>> GetMobileNatListAsync(string version, CancellationToken cancellationToken);
    Task<System.DateTimeOffset> GetNatListMaxLastUpdateAsync(System.Nullable<System.DateTimeOffset> lastRecorded, string version);
    Task<System.DateTimeOffset> GetNatListMaxLastUpdateAsync(System.Nullable<System.DateTimeOffset> lastRecorded, string version, CancellationToken cancellationToken);
    Task<System.Collections.Generic.ICollection<HotlineItemDto>> GetHotlineItemsAsync(string version);
    Task<System.Collections.Generic.ICollection<HotlineItemDto>> GetHotlineItemsAsync(string version, CancellationToken cancellationToken);
    Task<System.DateTimeOffset> GetHotlineItemsMaxLastUpdateAsync(System.Nullable<System.DateTimeOffset> lastRecorded, string version);
    Task<System.DateTimeOffset> GetHotlineItemsMaxLastUpdateAsync(System.Nullable<System.DateTimeOffset> lastRecorded, string version, CancellationToken cancellationToken);
    Task CategoriesAsync(string version, string zUMO_API_VERSION);
    Task CategoriesAsync(string version, string zUMO_API_VERSION, CancellationToken cancellationToken);
    Task NotificationsPUTAsync(string id, string version, string zUMO_API_VERSION, NotificationDto body);
    Task NotificationsPUTAsync(string id, string version, string zUMO_API_VERSION, NotificationDto body, CancellationToken cancellationToken);
    Task NotificationsDELETEAsync(string id, string version, string zUMO_API_VERSION);
    Task NotificationsDELETEAsync(string id, string version, string zUMO_API_VERSION, CancellationToken cancellationToken);
    Task NotificationsGETAsync(string version, string zUMO_API_VERSION);
    Task NotificationsGETAsync(string version, string zUMO_API_VERSION, CancellationToken cancellationToken);
    Task<int> UnreadCountAsync(string version);
    Task<int> UnreadCountAsync(string version, CancellationToken cancellationToken);
    Task BulkUpdateAsync(string version, NotificationsBulkOperationParams body);
    Task BulkUpdateAsync(string version, NotificationsBulkOperationParams body, CancellationToken cancellationToken);
    Task SubcategoriesAsync(string version, string zUMO_API_VERSION);
    Task SubcategoriesAsync(string version, string zUMO_API_VERSION, CancellationToken cancellationToken);
    Task<OnDeviceLogsConfig> OnDeviceLogsConfigAsync(string version);
    Task<OnDeviceLogsConfig> OnDeviceLogsConfigAsync(string version, CancellationToken cancellationToken);
    Task<bool> IsAdminAsync(string version);
    Task<bool> IsAdminAsync(string version, CancellationToken cancellationToken);
    Task<System.Collections.Generic.ICollection<PermissionGroup>> PermissionGroupsAsync(string version);
    Task<System.Collections.Generic.ICollection<PermissionGroup>> PermissionGroupsAsync(string version, CancellationToken cancellationToken);
    Task<bool> PermittedToReadPilotsDataAsync(string version);
    Task<bool> PermittedToReadPilotsDataAsync(string version, CancellationToken cancellationToken);
    Task<bool> IsLevel1AdminAsync(string version);
    Task<bool> IsLevel1AdminAsync(string version, CancellationToken cancellationToken);
    Task<System.Collections.Generic.ICollection<string>> Level1Level2AdminRoleNamesAsync(string version);
    Task<System.Collections.Generic.ICollection<string>> Level1Level2AdminRoleNamesAsync(string version, CancellationToken cancellationToken);
    Task PushNotificationLogAsync(string version, PushNotificationLogEntryDto body);
    Task PushNotificationLogAsync(string version, PushNotificationLogEntryDto body, CancellationToken cancellationToken);
    Task<ReleaseNoteDto> AppVersionReleaseNotesAsync(string userAppVersion, string version);
    Task<ReleaseNoteDto> AppVersionReleaseNotesAsync(string userAppVersion, string version, CancellationToken cancellationToken);
    Task<System.Collections.Generic.ICollection<ReleaseNoteDto>> AppVersionReleaseNotesAllAsync(string toVersionIncluding, string version);
    Task<System.Collections.Generic.ICollection<ReleaseNoteDto>> AppVersionReleaseNotesAllAsync(string toVersionIncluding, string version, CancellationToken cancellationToken);
    Task<DecsLoginResponseApiResponse> DecsLoginAsync(string version, DecsLoginRequest body);
    Task<DecsLoginResponseApiResponse> DecsLoginAsync(string version, DecsLoginRequest body, CancellationToken cancellationToken);
    Task<DecryptDecsPasswordResponseApiResponse> DecsDecryptAsync(string version, DecryptDecsPasswordRequest body);
    Task<DecryptDecsPasswordResponseApiResponse> DecsDecryptAsync(string version, DecryptDecsPasswordRequest body, CancellationToken cancellationToken);
    Task SynchronizationAsync(string version, string x_ZUMO_INSTALLATION_ID, SynchronizationRequestDto body);
    Task SynchronizationAsync(string version, string x_ZUMO_INSTALLATION_ID, SynchronizationRequestDto body, CancellationToken cancellationToken);
    Task DeviceBecameOnlineAsync(string version, DeviceBecameOnlineRequest body);
    Task DeviceBecameOnlineAsync(string version, DeviceBecameOnlineRequest body, CancellationToken cancellationToken);
    [System.Obsolete]
    Task ApplicationsGETAsync(string version, string zUMO_API_VERSION);
    [System.Obsolete]
    Task ApplicationsGETAsync(string version, string zUMO_API_VERSION, CancellationToken cancellationToken);
    [System.Obsolete]
    Task ApplicationsPUTAsync(string id, string version, string zUMO_API_VERSION, UserApplicationDto body);
    [System.Obsolete]
    Task ApplicationsPUTAsync(string id, string version, string zUMO_API_VERSION, UserApplicationDto body, CancellationToken cancellationToken);
    Task ApplicationsorderPOSTAsync(string version, string zUMO_API_VERSION, UserApplicationsOrderDto body);
    Task ApplicationsorderPOSTAsync(string version, string zUMO_API_VERSION, UserApplicationsOrderDto body, CancellationToken cancellationToken);
    Task ApplicationsorderGETAsync(string version, string zUMO_API_VERSION);
    Task ApplicationsorderGETAsync(string version, string zUMO_API_VERSION, CancellationToken cancellationToken);
    Task ApplicationsorderDELETEAsync(string id, string version, string zUMO_API_VERSION);
    Task ApplicationsorderDELETEAsync(string id, string version, string zUMO_API_VERSION, CancellationToken cancellationToken);
    Task ApplicationsorderPUTAsync(string id, string version, string zUMO_API_VERSION, UserApplicationsOrderDto body);
    Task ApplicationsorderPUTAsync(string id, string version, string zUMO_API_VERSION, UserApplicationsOrderDto body, CancellationToken cancellationToken);
    Task<UserProfileDetailsDto> DetailsAsync(string version);
    Task<UserProfileDetailsDto> DetailsAsync(string version, CancellationToken cancellationToken);
    Task<bool> IsBetaUserAsync(string version);
    Task<bool> IsBetaUserAsync(string version, CancellationToken cancellationToken);
    Task SubscriptionsPUTAsync(string id, string version, string zUMO_API_VERSION, UserSubscriptionDto body);
    Task SubscriptionsPUTAsync(string id, string version, string zUMO_API_VERSION, UserSubscriptionDto body, CancellationToken cancellationToken);
    Task SubscriptionsDELETEAsync(string id, string version, string zUMO_API_VERSION);
    Task SubscriptionsDELETEAsync(string id, string version, string zUMO_API_VERSION, CancellationToken cancellationToken);
    Task SubscriptionsPOSTAsync(string version, string zUMO_API_VERSION, UserSubscriptionDto body);
    Task SubscriptionsPOSTAsync(string version, string zUMO_API_VERSION, UserSubscriptionDto body, CancellationToken cancellationToken);
    Task SubscriptionsGETAsync(string version, string zUMO_API_VERSION);
    Task SubscriptionsGETAsync(string version, string zUMO_API_VERSION, CancellationToken cancellationToken);
}

/// <summary>
/// Calls the Inbox API over HTTP: JSON bodies through Newtonsoft, the signed-in user's bearer
/// token, the version argument as the API version in the route, and the ZUMO headers where a call
/// takes them. A non-success answer throws ApiException with its status and response text.
/// </summary>
public class InboxApiSpecClientService : InboxBaseApiSpecClientService, IInboxApiSpecClientService
{
    /// <summary>
    /// Every route of the API, relative to BaseUrl. {version} is the API version ("1.0") and {id}
    /// the item's id; other arguments go in the query string. The currentUser/... and the
    /// categories, subcategories and applicationgroups routes are the offline-sync table endpoints.
    /// </summary>
    public static class Routes
    {
        public const string AcknowledgedPopups = "api/v{version}/currentUser/acknowledgedpopups";
        public const string AppInsightsSettings = "api/v{version}/appinsightssettings";
        public const string ApplicationGroups = "api/v{version}/applicationgroups";
        public const string ApplicationsAll = "api/v{version}/applications";
        public const string ApplicationsList = "api/v{version}/applications/list";
        public const string Configurations = "api/v{version}/currentUser/configurations";
        public const string ConfigurationById = "api/v{version}/currentUser/configurations/{id}";
        public const string FeaturePopups = "api/v{version}/currentUser/featurepopups";
        public const string CurrentUserIncidents = "api/v{version}/incidents/currentUser";
        public const string AcknowledgeIncident = "api/v{version}/incidents/acknowledge";
        public const string Installations = "api/v{version}/installations";
        public const string InstallationById = "api/v{version}/installations/{id}";
        public const string DeviceBecameOnline = "api/v{version}/installations/devicebecameonline";
        public const string Logs = "api/v{version}/logs";
        public const string MinimumSupportedVersion = "api/v{version}/minimumsupportedversion";
        public const string SupportedVersion = "api/v{version}/supportedversion";
        public const string NatList = "api/v{version}/contacts/natlist";
        public const string NatListMaxLastUpdate = "api/v{version}/contacts/natlist/maxlastupdate";
        public const string HotlineItems = "api/v{version}/contacts/hotlines";
        public const string HotlineItemsMaxLastUpdate = "api/v{version}/contacts/hotlines/maxlastupdate";
        public const string Categories = "api/v{version}/categories";
        public const string Subcategories = "api/v{version}/subcategories";
        public const string Notifications = "api/v{version}/currentUser/notifications";
        public const string NotificationById = "api/v{version}/currentUser/notifications/{id}";
        public const string UnreadCount = "api/v{version}/notifications/unreadcount";
        public const string BulkUpdate = "api/v{version}/notifications/bulkupdate";
        public const string OnDeviceLogsConfig = "api/v{version}/ondevicelogsconfig";
        public const string IsAdmin = "api/v{version}/permissions/isadmin";
        public const string PermissionGroups = "api/v{version}/permissions/permissiongroups";
        public const string PermittedToReadPilotsData = "api/v{version}/permissions/permittedtoreadpilotsdata";
        public const string IsLevel1Admin = "api/v{version}/permissions/islevel1admin";
        public const string Level1Level2AdminRoleNames = "api/v{version}/permissions/level1level2adminrolenames";
        public const string PushNotificationLog = "api/v{version}/pushnotificationlog";
        public const string ReleaseNotes = "api/v{version}/releasenotes";
        public const string ReleaseNotesAll = "api/v{version}/releasenotes/all";
        public const string DecsLogin = "api/v{version}/decs/login";
        public const string DecsDecrypt = "api/v{version}/decs/decrypt";
        public const string Synchronization = "api/v{version}/synchronization";
        public const string Applications = "api/v{version}/currentUser/applications";
        public const string ApplicationById = "api/v{version}/currentUser/applications/{id}";
        public const string ApplicationsOrder = "api/v{version}/currentUser/applicationsorder";
        public const string ApplicationsOrderById = "api/v{version}/currentUser/applicationsorder/{id}";
        public const string ProfileDetails = "api/v{version}/userprofile/details";
        public const string IsBetaUser = "api/v{version}/userprofile/isbetauser";
        public const string Subscriptions = "api/v{version}/currentUser/subscriptions";
        public const string SubscriptionById = "api/v{version}/currentUser/subscriptions/{id}";
    }

    public InboxApiSpecClientService(string baseUrl, HttpClient httpClient) : base(baseUrl, httpClient)
    {
    }

    public Task AcknowledgedPopupsPOSTAsync(string version, string zUMO_API_VERSION, AcknowledgedPopupDto body)
        => AcknowledgedPopupsPOSTAsync(version, zUMO_API_VERSION, body, CancellationToken.None);

    public Task AcknowledgedPopupsPOSTAsync(string version, string zUMO_API_VERSION, AcknowledgedPopupDto body, CancellationToken cancellationToken)
        => SendAsync(HttpMethod.Post, Routes.AcknowledgedPopups, version, body: body, zumoApiVersion: zUMO_API_VERSION, cancellationToken: cancellationToken);

    public Task AcknowledgedPopupsGETAsync(string version, string zUMO_API_VERSION)
        => AcknowledgedPopupsGETAsync(version, zUMO_API_VERSION, CancellationToken.None);

    public Task AcknowledgedPopupsGETAsync(string version, string zUMO_API_VERSION, CancellationToken cancellationToken)
        => SendAsync(HttpMethod.Get, Routes.AcknowledgedPopups, version, zumoApiVersion: zUMO_API_VERSION, cancellationToken: cancellationToken);

    public Task<AppInsightsSettingsDto> AppInsightsSettingsAsync(string version)
        => AppInsightsSettingsAsync(version, CancellationToken.None);

    public Task<AppInsightsSettingsDto> AppInsightsSettingsAsync(string version, CancellationToken cancellationToken)
        => SendAsync<AppInsightsSettingsDto>(HttpMethod.Get, Routes.AppInsightsSettings, version, cancellationToken: cancellationToken);

    public Task ApplicationgroupsAsync(string version, string zUMO_API_VERSION)
        => ApplicationgroupsAsync(version, zUMO_API_VERSION, CancellationToken.None);

    public Task ApplicationgroupsAsync(string version, string zUMO_API_VERSION, CancellationToken cancellationToken)
        => SendAsync(HttpMethod.Get, Routes.ApplicationGroups, version, zumoApiVersion: zUMO_API_VERSION, cancellationToken: cancellationToken);

    public Task<ICollection<string>> ApplicationsAllAsync(string version)
        => ApplicationsAllAsync(version, CancellationToken.None);

    public Task<ICollection<string>> ApplicationsAllAsync(string version, CancellationToken cancellationToken)
        => SendAsync<ICollection<string>>(HttpMethod.Get, Routes.ApplicationsAll, version, cancellationToken: cancellationToken);

    public Task<ICollection<UserApplicationsDtoV2>> ListAsync(string version)
        => ListAsync(version, CancellationToken.None);

    public Task<ICollection<UserApplicationsDtoV2>> ListAsync(string version, CancellationToken cancellationToken)
        => SendAsync<ICollection<UserApplicationsDtoV2>>(HttpMethod.Get, Routes.ApplicationsList, version, cancellationToken: cancellationToken);

    public Task ConfigurationsPOSTAsync(string version, string zUMO_API_VERSION, UserConfigurationDto body)
        => ConfigurationsPOSTAsync(version, zUMO_API_VERSION, body, CancellationToken.None);

    public Task ConfigurationsPOSTAsync(string version, string zUMO_API_VERSION, UserConfigurationDto body, CancellationToken cancellationToken)
        => SendAsync(HttpMethod.Post, Routes.Configurations, version, body: body, zumoApiVersion: zUMO_API_VERSION, cancellationToken: cancellationToken);

    public Task<UserConfigurationEnvelope> ConfigurationsGETAsync(string version, string zUMO_API_VERSION)
        => ConfigurationsGETAsync(version, zUMO_API_VERSION, CancellationToken.None);

    public Task<UserConfigurationEnvelope> ConfigurationsGETAsync(string version, string zUMO_API_VERSION, CancellationToken cancellationToken)
        => SendAsync<UserConfigurationEnvelope>(HttpMethod.Get, Routes.Configurations, version, zumoApiVersion: zUMO_API_VERSION, cancellationToken: cancellationToken);

    public Task ConfigurationsPUTAsync(string id, string version, string zUMO_API_VERSION, string x_ZUMO_INSTALLATION_ID, UserConfigurationDto body)
        => ConfigurationsPUTAsync(id, version, zUMO_API_VERSION, x_ZUMO_INSTALLATION_ID, body, CancellationToken.None);

    public Task ConfigurationsPUTAsync(string id, string version, string zUMO_API_VERSION, string x_ZUMO_INSTALLATION_ID, UserConfigurationDto body, CancellationToken cancellationToken)
        => SendAsync(HttpMethod.Put, Routes.ConfigurationById, version, id: id, body: body, zumoApiVersion: zUMO_API_VERSION, zumoInstallationId: x_ZUMO_INSTALLATION_ID, cancellationToken: cancellationToken);

    public Task FeaturePopupsGETAsync(string version, string zUMO_API_VERSION)
        => FeaturePopupsGETAsync(version, zUMO_API_VERSION, CancellationToken.None);

    public Task FeaturePopupsGETAsync(string version, string zUMO_API_VERSION, CancellationToken cancellationToken)
        => SendAsync(HttpMethod.Get, Routes.FeaturePopups, version, zumoApiVersion: zUMO_API_VERSION, cancellationToken: cancellationToken);

    public Task FeaturePopupsPOSTAsync(string version, string zUMO_API_VERSION, FeaturePopupDto body)
        => FeaturePopupsPOSTAsync(version, zUMO_API_VERSION, body, CancellationToken.None);

    public Task FeaturePopupsPOSTAsync(string version, string zUMO_API_VERSION, FeaturePopupDto body, CancellationToken cancellationToken)
        => SendAsync(HttpMethod.Post, Routes.FeaturePopups, version, body: body, zumoApiVersion: zUMO_API_VERSION, cancellationToken: cancellationToken);

    public Task<IncidentDtoIncidentsSummary> CurrentUserAsync(string version)
        => CurrentUserAsync(version, CancellationToken.None);

    public Task<IncidentDtoIncidentsSummary> CurrentUserAsync(string version, CancellationToken cancellationToken)
        => SendAsync<IncidentDtoIncidentsSummary>(HttpMethod.Get, Routes.CurrentUserIncidents, version, cancellationToken: cancellationToken);

    public Task AcknowledgeAsync(int? incidentId, string version)
        => AcknowledgeAsync(incidentId, version, CancellationToken.None);

    public Task AcknowledgeAsync(int? incidentId, string version, CancellationToken cancellationToken)
        => SendAsync(HttpMethod.Post, Routes.AcknowledgeIncident, version, query: new() { ["incidentId"] = incidentId }, cancellationToken: cancellationToken);

    public Task CreateOrUpdateDeviceInstallationAsync(string version, DeviceInstallation body)
        => CreateOrUpdateDeviceInstallationAsync(version, body, CancellationToken.None);

    public Task CreateOrUpdateDeviceInstallationAsync(string version, DeviceInstallation body, CancellationToken cancellationToken)
        => SendAsync(HttpMethod.Put, Routes.Installations, version, body: body, cancellationToken: cancellationToken);

    public Task DeleteInstallationAsync(string installationId, string version)
        => DeleteInstallationAsync(installationId, version, CancellationToken.None);

    public Task DeleteInstallationAsync(string installationId, string version, CancellationToken cancellationToken)
        => SendAsync(HttpMethod.Delete, Routes.InstallationById, version, id: installationId, cancellationToken: cancellationToken);

    public Task LogsAsync(string version, LoggerParams body)
        => LogsAsync(version, body, CancellationToken.None);

    public Task LogsAsync(string version, LoggerParams body, CancellationToken cancellationToken)
        => SendAsync(HttpMethod.Post, Routes.Logs, version, body: body, cancellationToken: cancellationToken);

    public Task<bool> MinimumsupportedversionAsync(string userAppVersion, string version)
        => MinimumsupportedversionAsync(userAppVersion, version, CancellationToken.None);

    public Task<bool> MinimumsupportedversionAsync(string userAppVersion, string version, CancellationToken cancellationToken)
        => SendAsync<bool>(HttpMethod.Get, Routes.MinimumSupportedVersion, version, query: new() { ["userAppVersion"] = userAppVersion }, cancellationToken: cancellationToken);

    public Task<MinimumSupportedMobileAppVersionDto> GetSupportedVersionAsync(string userAppVersion, string version)
        => GetSupportedVersionAsync(userAppVersion, version, CancellationToken.None);

    public Task<MinimumSupportedMobileAppVersionDto> GetSupportedVersionAsync(string userAppVersion, string version, CancellationToken cancellationToken)
        => SendAsync<MinimumSupportedMobileAppVersionDto>(HttpMethod.Get, Routes.SupportedVersion, version, query: new() { ["userAppVersion"] = userAppVersion }, cancellationToken: cancellationToken);

    public Task<ICollection<ContactItemDto>> GetMobileNatListAsync(string version)
        => GetMobileNatListAsync(version, CancellationToken.None);

    public Task<ICollection<ContactItemDto>> GetMobileNatListAsync(string version, CancellationToken cancellationToken)
        => SendAsync<ICollection<ContactItemDto>>(HttpMethod.Get, Routes.NatList, version, cancellationToken: cancellationToken);

    public Task<DateTimeOffset> GetNatListMaxLastUpdateAsync(DateTimeOffset? lastRecorded, string version)
        => GetNatListMaxLastUpdateAsync(lastRecorded, version, CancellationToken.None);

    public Task<DateTimeOffset> GetNatListMaxLastUpdateAsync(DateTimeOffset? lastRecorded, string version, CancellationToken cancellationToken)
        => SendAsync<DateTimeOffset>(HttpMethod.Get, Routes.NatListMaxLastUpdate, version, query: new() { ["lastRecorded"] = lastRecorded }, cancellationToken: cancellationToken);

    public Task<ICollection<HotlineItemDto>> GetHotlineItemsAsync(string version)
        => GetHotlineItemsAsync(version, CancellationToken.None);

    public Task<ICollection<HotlineItemDto>> GetHotlineItemsAsync(string version, CancellationToken cancellationToken)
        => SendAsync<ICollection<HotlineItemDto>>(HttpMethod.Get, Routes.HotlineItems, version, cancellationToken: cancellationToken);

    public Task<DateTimeOffset> GetHotlineItemsMaxLastUpdateAsync(DateTimeOffset? lastRecorded, string version)
        => GetHotlineItemsMaxLastUpdateAsync(lastRecorded, version, CancellationToken.None);

    public Task<DateTimeOffset> GetHotlineItemsMaxLastUpdateAsync(DateTimeOffset? lastRecorded, string version, CancellationToken cancellationToken)
        => SendAsync<DateTimeOffset>(HttpMethod.Get, Routes.HotlineItemsMaxLastUpdate, version, query: new() { ["lastRecorded"] = lastRecorded }, cancellationToken: cancellationToken);

    public Task CategoriesAsync(string version, string zUMO_API_VERSION)
        => CategoriesAsync(version, zUMO_API_VERSION, CancellationToken.None);

    public Task CategoriesAsync(string version, string zUMO_API_VERSION, CancellationToken cancellationToken)
        => SendAsync(HttpMethod.Get, Routes.Categories, version, zumoApiVersion: zUMO_API_VERSION, cancellationToken: cancellationToken);

    public Task NotificationsPUTAsync(string id, string version, string zUMO_API_VERSION, NotificationDto body)
        => NotificationsPUTAsync(id, version, zUMO_API_VERSION, body, CancellationToken.None);

    public Task NotificationsPUTAsync(string id, string version, string zUMO_API_VERSION, NotificationDto body, CancellationToken cancellationToken)
        => SendAsync(HttpMethod.Put, Routes.NotificationById, version, id: id, body: body, zumoApiVersion: zUMO_API_VERSION, cancellationToken: cancellationToken);

    public Task NotificationsDELETEAsync(string id, string version, string zUMO_API_VERSION)
        => NotificationsDELETEAsync(id, version, zUMO_API_VERSION, CancellationToken.None);

    public Task NotificationsDELETEAsync(string id, string version, string zUMO_API_VERSION, CancellationToken cancellationToken)
        => SendAsync(HttpMethod.Delete, Routes.NotificationById, version, id: id, zumoApiVersion: zUMO_API_VERSION, cancellationToken: cancellationToken);

    public Task NotificationsGETAsync(string version, string zUMO_API_VERSION)
        => NotificationsGETAsync(version, zUMO_API_VERSION, CancellationToken.None);

    public Task NotificationsGETAsync(string version, string zUMO_API_VERSION, CancellationToken cancellationToken)
        => SendAsync(HttpMethod.Get, Routes.Notifications, version, zumoApiVersion: zUMO_API_VERSION, cancellationToken: cancellationToken);

    public Task<int> UnreadCountAsync(string version)
        => UnreadCountAsync(version, CancellationToken.None);

    public Task<int> UnreadCountAsync(string version, CancellationToken cancellationToken)
        => SendAsync<int>(HttpMethod.Get, Routes.UnreadCount, version, cancellationToken: cancellationToken);

    public Task BulkUpdateAsync(string version, NotificationsBulkOperationParams body)
        => BulkUpdateAsync(version, body, CancellationToken.None);

    public Task BulkUpdateAsync(string version, NotificationsBulkOperationParams body, CancellationToken cancellationToken)
        => SendAsync(HttpMethod.Post, Routes.BulkUpdate, version, body: body, cancellationToken: cancellationToken);

    public Task SubcategoriesAsync(string version, string zUMO_API_VERSION)
        => SubcategoriesAsync(version, zUMO_API_VERSION, CancellationToken.None);

    public Task SubcategoriesAsync(string version, string zUMO_API_VERSION, CancellationToken cancellationToken)
        => SendAsync(HttpMethod.Get, Routes.Subcategories, version, zumoApiVersion: zUMO_API_VERSION, cancellationToken: cancellationToken);

    public Task<OnDeviceLogsConfig> OnDeviceLogsConfigAsync(string version)
        => OnDeviceLogsConfigAsync(version, CancellationToken.None);

    public Task<OnDeviceLogsConfig> OnDeviceLogsConfigAsync(string version, CancellationToken cancellationToken)
        => SendAsync<OnDeviceLogsConfig>(HttpMethod.Get, Routes.OnDeviceLogsConfig, version, cancellationToken: cancellationToken);

    public Task<bool> IsAdminAsync(string version)
        => IsAdminAsync(version, CancellationToken.None);

    public Task<bool> IsAdminAsync(string version, CancellationToken cancellationToken)
        => SendAsync<bool>(HttpMethod.Get, Routes.IsAdmin, version, cancellationToken: cancellationToken);

    public Task<ICollection<PermissionGroup>> PermissionGroupsAsync(string version)
        => PermissionGroupsAsync(version, CancellationToken.None);

    public Task<ICollection<PermissionGroup>> PermissionGroupsAsync(string version, CancellationToken cancellationToken)
        => SendAsync<ICollection<PermissionGroup>>(HttpMethod.Get, Routes.PermissionGroups, version, cancellationToken: cancellationToken);

    public Task<bool> PermittedToReadPilotsDataAsync(string version)
        => PermittedToReadPilotsDataAsync(version, CancellationToken.None);

    public Task<bool> PermittedToReadPilotsDataAsync(string version, CancellationToken cancellationToken)
        => SendAsync<bool>(HttpMethod.Get, Routes.PermittedToReadPilotsData, version, cancellationToken: cancellationToken);

    public Task<bool> IsLevel1AdminAsync(string version)
        => IsLevel1AdminAsync(version, CancellationToken.None);

    public Task<bool> IsLevel1AdminAsync(string version, CancellationToken cancellationToken)
        => SendAsync<bool>(HttpMethod.Get, Routes.IsLevel1Admin, version, cancellationToken: cancellationToken);

    public Task<ICollection<string>> Level1Level2AdminRoleNamesAsync(string version)
        => Level1Level2AdminRoleNamesAsync(version, CancellationToken.None);

    public Task<ICollection<string>> Level1Level2AdminRoleNamesAsync(string version, CancellationToken cancellationToken)
        => SendAsync<ICollection<string>>(HttpMethod.Get, Routes.Level1Level2AdminRoleNames, version, cancellationToken: cancellationToken);

    public Task PushNotificationLogAsync(string version, PushNotificationLogEntryDto body)
        => PushNotificationLogAsync(version, body, CancellationToken.None);

    public Task PushNotificationLogAsync(string version, PushNotificationLogEntryDto body, CancellationToken cancellationToken)
        => SendAsync(HttpMethod.Post, Routes.PushNotificationLog, version, body: body, cancellationToken: cancellationToken);

    public Task<ReleaseNoteDto> AppVersionReleaseNotesAsync(string userAppVersion, string version)
        => AppVersionReleaseNotesAsync(userAppVersion, version, CancellationToken.None);

    public Task<ReleaseNoteDto> AppVersionReleaseNotesAsync(string userAppVersion, string version, CancellationToken cancellationToken)
        => SendAsync<ReleaseNoteDto>(HttpMethod.Get, Routes.ReleaseNotes, version, query: new() { ["userAppVersion"] = userAppVersion }, cancellationToken: cancellationToken);

    public Task<ICollection<ReleaseNoteDto>> AppVersionReleaseNotesAllAsync(string toVersionIncluding, string version)
        => AppVersionReleaseNotesAllAsync(toVersionIncluding, version, CancellationToken.None);

    public Task<ICollection<ReleaseNoteDto>> AppVersionReleaseNotesAllAsync(string toVersionIncluding, string version, CancellationToken cancellationToken)
        => SendAsync<ICollection<ReleaseNoteDto>>(HttpMethod.Get, Routes.ReleaseNotesAll, version, query: new() { ["toVersionIncluding"] = toVersionIncluding }, cancellationToken: cancellationToken);

    public Task<DecsLoginResponseApiResponse> DecsLoginAsync(string version, DecsLoginRequest body)
        => DecsLoginAsync(version, body, CancellationToken.None);

    public Task<DecsLoginResponseApiResponse> DecsLoginAsync(string version, DecsLoginRequest body, CancellationToken cancellationToken)
        => SendAsync<DecsLoginResponseApiResponse>(HttpMethod.Post, Routes.DecsLogin, version, body: body, cancellationToken: cancellationToken);

    public Task<DecryptDecsPasswordResponseApiResponse> DecsDecryptAsync(string version, DecryptDecsPasswordRequest body)
        => DecsDecryptAsync(version, body, CancellationToken.None);

    public Task<DecryptDecsPasswordResponseApiResponse> DecsDecryptAsync(string version, DecryptDecsPasswordRequest body, CancellationToken cancellationToken)
        => SendAsync<DecryptDecsPasswordResponseApiResponse>(HttpMethod.Post, Routes.DecsDecrypt, version, body: body, cancellationToken: cancellationToken);

    public Task SynchronizationAsync(string version, string x_ZUMO_INSTALLATION_ID, SynchronizationRequestDto body)
        => SynchronizationAsync(version, x_ZUMO_INSTALLATION_ID, body, CancellationToken.None);

    public Task SynchronizationAsync(string version, string x_ZUMO_INSTALLATION_ID, SynchronizationRequestDto body, CancellationToken cancellationToken)
        => SendAsync(HttpMethod.Post, Routes.Synchronization, version, body: body, zumoInstallationId: x_ZUMO_INSTALLATION_ID, cancellationToken: cancellationToken);

    public Task DeviceBecameOnlineAsync(string version, DeviceBecameOnlineRequest body)
        => DeviceBecameOnlineAsync(version, body, CancellationToken.None);

    public Task DeviceBecameOnlineAsync(string version, DeviceBecameOnlineRequest body, CancellationToken cancellationToken)
        => SendAsync(HttpMethod.Post, Routes.DeviceBecameOnline, version, body: body, cancellationToken: cancellationToken);

    public Task ApplicationsGETAsync(string version, string zUMO_API_VERSION)
        => ApplicationsGETAsync(version, zUMO_API_VERSION, CancellationToken.None);

    public Task ApplicationsGETAsync(string version, string zUMO_API_VERSION, CancellationToken cancellationToken)
        => SendAsync(HttpMethod.Get, Routes.Applications, version, zumoApiVersion: zUMO_API_VERSION, cancellationToken: cancellationToken);

    public Task ApplicationsPUTAsync(string id, string version, string zUMO_API_VERSION, UserApplicationDto body)
        => ApplicationsPUTAsync(id, version, zUMO_API_VERSION, body, CancellationToken.None);

    public Task ApplicationsPUTAsync(string id, string version, string zUMO_API_VERSION, UserApplicationDto body, CancellationToken cancellationToken)
        => SendAsync(HttpMethod.Put, Routes.ApplicationById, version, id: id, body: body, zumoApiVersion: zUMO_API_VERSION, cancellationToken: cancellationToken);

    public Task ApplicationsorderPOSTAsync(string version, string zUMO_API_VERSION, UserApplicationsOrderDto body)
        => ApplicationsorderPOSTAsync(version, zUMO_API_VERSION, body, CancellationToken.None);

    public Task ApplicationsorderPOSTAsync(string version, string zUMO_API_VERSION, UserApplicationsOrderDto body, CancellationToken cancellationToken)
        => SendAsync(HttpMethod.Post, Routes.ApplicationsOrder, version, body: body, zumoApiVersion: zUMO_API_VERSION, cancellationToken: cancellationToken);

    public Task ApplicationsorderGETAsync(string version, string zUMO_API_VERSION)
        => ApplicationsorderGETAsync(version, zUMO_API_VERSION, CancellationToken.None);

    public Task ApplicationsorderGETAsync(string version, string zUMO_API_VERSION, CancellationToken cancellationToken)
        => SendAsync(HttpMethod.Get, Routes.ApplicationsOrder, version, zumoApiVersion: zUMO_API_VERSION, cancellationToken: cancellationToken);

    public Task ApplicationsorderDELETEAsync(string id, string version, string zUMO_API_VERSION)
        => ApplicationsorderDELETEAsync(id, version, zUMO_API_VERSION, CancellationToken.None);

    public Task ApplicationsorderDELETEAsync(string id, string version, string zUMO_API_VERSION, CancellationToken cancellationToken)
        => SendAsync(HttpMethod.Delete, Routes.ApplicationsOrderById, version, id: id, zumoApiVersion: zUMO_API_VERSION, cancellationToken: cancellationToken);

    public Task ApplicationsorderPUTAsync(string id, string version, string zUMO_API_VERSION, UserApplicationsOrderDto body)
        => ApplicationsorderPUTAsync(id, version, zUMO_API_VERSION, body, CancellationToken.None);

    public Task ApplicationsorderPUTAsync(string id, string version, string zUMO_API_VERSION, UserApplicationsOrderDto body, CancellationToken cancellationToken)
        => SendAsync(HttpMethod.Put, Routes.ApplicationsOrderById, version, id: id, body: body, zumoApiVersion: zUMO_API_VERSION, cancellationToken: cancellationToken);

    public Task<UserProfileDetailsDto> DetailsAsync(string version)
        => DetailsAsync(version, CancellationToken.None);

    public Task<UserProfileDetailsDto> DetailsAsync(string version, CancellationToken cancellationToken)
        => SendAsync<UserProfileDetailsDto>(HttpMethod.Get, Routes.ProfileDetails, version, cancellationToken: cancellationToken);

    public Task<bool> IsBetaUserAsync(string version)
        => IsBetaUserAsync(version, CancellationToken.None);

    public Task<bool> IsBetaUserAsync(string version, CancellationToken cancellationToken)
        => SendAsync<bool>(HttpMethod.Get, Routes.IsBetaUser, version, cancellationToken: cancellationToken);

    public Task SubscriptionsPUTAsync(string id, string version, string zUMO_API_VERSION, UserSubscriptionDto body)
        => SubscriptionsPUTAsync(id, version, zUMO_API_VERSION, body, CancellationToken.None);

    public Task SubscriptionsPUTAsync(string id, string version, string zUMO_API_VERSION, UserSubscriptionDto body, CancellationToken cancellationToken)
        => SendAsync(HttpMethod.Put, Routes.SubscriptionById, version, id: id, body: body, zumoApiVersion: zUMO_API_VERSION, cancellationToken: cancellationToken);

    public Task SubscriptionsDELETEAsync(string id, string version, string zUMO_API_VERSION)
        => SubscriptionsDELETEAsync(id, version, zUMO_API_VERSION, CancellationToken.None);

    public Task SubscriptionsDELETEAsync(string id, string version, string zUMO_API_VERSION, CancellationToken cancellationToken)
        => SendAsync(HttpMethod.Delete, Routes.SubscriptionById, version, id: id, zumoApiVersion: zUMO_API_VERSION, cancellationToken: cancellationToken);

    public Task SubscriptionsPOSTAsync(string version, string zUMO_API_VERSION, UserSubscriptionDto body)
        => SubscriptionsPOSTAsync(version, zUMO_API_VERSION, body, CancellationToken.None);

    public Task SubscriptionsPOSTAsync(string version, string zUMO_API_VERSION, UserSubscriptionDto body, CancellationToken cancellationToken)
        => SendAsync(HttpMethod.Post, Routes.Subscriptions, version, body: body, zumoApiVersion: zUMO_API_VERSION, cancellationToken: cancellationToken);

    public Task SubscriptionsGETAsync(string version, string zUMO_API_VERSION)
        => SubscriptionsGETAsync(version, zUMO_API_VERSION, CancellationToken.None);

    public Task SubscriptionsGETAsync(string version, string zUMO_API_VERSION, CancellationToken cancellationToken)
        => SendAsync(HttpMethod.Get, Routes.Subscriptions, version, zumoApiVersion: zUMO_API_VERSION, cancellationToken: cancellationToken);

}
