/*
 * Moves user configuration between a remote side and a local store: pull and push are
 * asynchronous, while local reads, writes from either model or data sync DTO, and a reset to
 * defaults are synchronous.
 */
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync.Models;

namespace DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;

public interface IUserConfigurationService
{
    Task PullConfigurationFromRemoteAsync();
    Task PushConfigurationToRemoteAsync(UserConfiguration userConfiguration);
    UserConfiguration GetConfigurationFromLocalStore();
    void SetConfigurationToLocalStore(UserConfiguration userConfiguration);
    void SetConfigurationToLocalStore(DataSyncUserConfigurationDto userConfigurationDto);
    void ResetLocalConfigurationToDefault();
}
