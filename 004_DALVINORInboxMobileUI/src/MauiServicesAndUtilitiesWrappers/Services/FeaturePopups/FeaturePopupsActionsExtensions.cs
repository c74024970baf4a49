/*
 * Adds every feature-popup action to the dependency container as scoped, so
 * FeaturePopupsActionsService and the actions that depend on CheckIfNotificationListIsEmptyAction
 * can be resolved. Within one scope, the same CheckIfNotificationListIsEmptyAction instance is
 * shared by every type that depends on it.
 */
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Services.FeaturePopups.Actions;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Hosting;

namespace DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Services.FeaturePopups
{
    public static class FeaturePopupsActionsExtensions
    {
        public static MauiAppBuilder ConfigureFeaturePopupsActions(this MauiAppBuilder builder)
        {
            _ = builder.Services.AddScoped<SelectNotificationOnNotificationListAction>();
            _ = builder.Services.AddScoped<UnselectNotificationOnNotificationListAction>();
            _ = builder.Services.AddScoped<ScrollToBottomOfSideMenuAction>();
            _ = builder.Services.AddScoped<WaitUntilNotificationsAreLoadedAction>();
            _ = builder.Services.AddScoped<WaitUntilDashboardInitializedAction>();
            _ = builder.Services.AddScoped<CheckIfNotificationListIsEmptyAction>();

            // Returns the builder so the call can be chained in app start-up.
            return builder;
        }
    }
}
