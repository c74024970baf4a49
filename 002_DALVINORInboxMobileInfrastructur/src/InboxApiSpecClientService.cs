using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Infrastructure.ApiClientCustomization;
using DALVINOR.Inbox.Mobile.Infrastructure.Constants;
using DALVINOR.Inbox.Mobile.Infrastructure.Helpers;
using DALVINOR.Inbox.Mobile.Infrastructure.Localization;

namespace DALVINOR.Inbox.Mobile.Infrastructure;

[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.20.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v12.0.0.0))")]
public enum DateFilter
{
    [System.Runtime.Serialization.EnumMember(Value = "AnyTime")]
    AnyTime = 0,

    [System.Runtime.Serialization.EnumMember(Value = "Today")]
    Today = 1,

    [System.Runtime.Serialization.EnumMember(Value = "ThisWeek")]
    ThisWeek = 2,

    [System.Runtime.Serialization.EnumMember(Value = "ThisMonth")]
    ThisMonth = 3,

    [System.Runtime.Serialization.EnumMember(Value = "Last6Months")]
    Last6Months = 4,
}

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
