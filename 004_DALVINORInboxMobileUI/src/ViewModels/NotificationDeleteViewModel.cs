/*
 * Drives a delete-confirmation dialog for notifications. The list overload of
 * OpenDeleteConfirmation stores the pending notifications, fills the dialog's count-based title
 * and description, and sets the shown flag. DeleteConfirmedAsync sends the pending set to the data
 * sync client and then empties it. CloseDeleteConfirmation empties the set and hides the dialog.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync;
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync.Models;
using DALVINOR.Inbox.Mobile.UI.Constants;
using Labels = DALVINOR.Inbox.Mobile.UI.Constants.Labels;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.MainPageNavigationWrapper;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DALVINOR.Inbox.Mobile.UI.ViewModels;

public partial class NotificationDeleteViewModel : ViewModelBase
{
    [ObservableProperty]
    bool _isDeleteConfirmationDialogueShown;

    [ObservableProperty]
    string _deleteButtonText = "Delete";

    [ObservableProperty]
    string _deleteConfirmTitle;

    [ObservableProperty]
    string _deleteConfirmDescription;

    readonly IDataSyncClient _dataSyncClient;

    /// <summary>
    /// Pending notifications for the open dialog; reset to an empty list rather than null after a
    /// delete or a close.
    /// </summary>
    IEnumerable<DataSyncNotificationDto> _notificationsToDelete = new List<DataSyncNotificationDto>();

    public NotificationDeleteViewModel(
        IMainPageNavigationWrapper mainPageNavigationWrapper,
        IDataSyncClient dataSyncClient,
        IPreferencesService preferencesService,
        IApplicationLifeCycleState applicationLifeCycleState,
        ILogger logger,
        IUserConfigurationService userConfigurationService)
        : base(mainPageNavigationWrapper, dataSyncClient, preferencesService, applicationLifeCycleState, logger, userConfigurationService)
    {
        _dataSyncClient = dataSyncClient;
    }
    public void OpenDeleteConfirmation(IEnumerable<DataSyncNotificationDto> notificationsToDelete)
    {
        _notificationsToDelete = notificationsToDelete;
        OpenDeleteConfirmation(notificationsToDelete.Count());
    }

    /// <summary>
    /// Sets only the dialog text and flag and leaves the pending set unchanged, so callers using
    /// this overload supply the items through SetNotificationsToDelete.
    /// </summary>
    public void OpenDeleteConfirmation(int count)
    {
        DeleteConfirmTitle = Labels.Notifications.DeleteConfirmationTitle(count);
        DeleteConfirmDescription = Labels.Notifications.DeleteConfirmationDescription(count);
        IsDeleteConfirmationDialogueShown = true;
    }

    public void SetNotificationsToDelete(IEnumerable<DataSyncNotificationDto> notificationsToDelete)
    {
        // A null or empty argument is ignored, so the previously pending set stays in place.
        if (notificationsToDelete != null && notificationsToDelete.Any())
        {
            _notificationsToDelete = notificationsToDelete;
        }
    }

    public void CloseDeleteConfirmation()
    {
        _notificationsToDelete = new List<DataSyncNotificationDto>();
        HideConfirmation();
    }

    public async Task DeleteConfirmedAsync()
    {
        await DeleteDatasyncNotificationsAsync(_notificationsToDelete);
        // Cleared after the awaited delete, so a second confirm sends an empty list, which takes
        // the multi-item branch below.
        _notificationsToDelete = new List<DataSyncNotificationDto>();
    }

    public void HideConfirmation()
    {
        IsDeleteConfirmationDialogueShown = false;
    }

    public async Task DeleteDatasyncNotificationsAsync(IEnumerable<DataSyncNotificationDto> notificationsToDelete)
    {
        // A single notification is fetched again by its Id and the fetched copy is deleted. Any
        // other count, including zero, passes the given items straight to
        // DeleteNotificationsAsync.
        if (notificationsToDelete.Count() == 1)
        {
            var notification = await _dataSyncClient.GetNotificationByIdAsync(notificationsToDelete.First()?.Id);
            await _dataSyncClient.DeleteNotificationsAsync(new List<DataSyncNotificationDto> { notification });
        }
        else
        {
            await _dataSyncClient.DeleteNotificationsAsync(notificationsToDelete);
        }
    }
}
