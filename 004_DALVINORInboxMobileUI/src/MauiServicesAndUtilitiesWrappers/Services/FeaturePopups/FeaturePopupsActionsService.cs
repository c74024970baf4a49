/*
 * Maps string ids to the feature-popup actions that can be injected, building the map once in the
 * constructor. The same CheckIfNotificationListIsEmptyAction instance appears under "5" and "8".
 * Keys are compared as exact strings, so "01" does not match "1", and ids that are not listed have
 * no action.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Services.FeaturePopups.Actions;

namespace DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Services.FeaturePopups
{
    public class FeaturePopupsActionsService : IFeaturePopupsActionsService
    {
        /// <summary>
        /// The dictionary can be changed by anyone who gets it, although the property itself cannot
        /// be reassigned.
        /// </summary>
        public Dictionary<string, IFeaturePopupAction> FeaturePopupsActions { get; }

        public FeaturePopupsActionsService(
            SelectNotificationOnNotificationListAction selectNotificationOnNotificationListAction,
            ScrollToBottomOfSideMenuAction scrollToBottomOfSideMenuAction,
            UnselectNotificationOnNotificationListAction unselectNotificationOnNotificationListAction,
            WaitUntilNotificationsAreLoadedAction waitUntilNotificationsAreLoadedAction,
            CheckIfNotificationListIsEmptyAction checkIfNotificationListIsEmptyAction,
            WaitUntilDashboardInitializedAction waitUntilDashboardInitializedAction
        )
        {
            // Ids 2, 3 and 9 have no entry, so looking them up finds nothing.
            FeaturePopupsActions = new Dictionary<string, IFeaturePopupAction>
            {
                { "1", waitUntilDashboardInitializedAction },
                { "4", waitUntilNotificationsAreLoadedAction },
                { "5", checkIfNotificationListIsEmptyAction },
                { "6", selectNotificationOnNotificationListAction },
                { "7", unselectNotificationOnNotificationListAction },
                { "8", checkIfNotificationListIsEmptyAction },
                { "10", scrollToBottomOfSideMenuAction }
            };
        }
    }
}
