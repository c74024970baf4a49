/*
 * Sets a per-user data sync database path and removes the logged-in user's database.
 */
namespace DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;

public interface IDataSyncInitializer
{
    Task InitializeDataSyncDbPath(string userId);
    Task RemoveLoggedInUserDb();
}
