
/*
 * A single asynchronous operation that removes the data kept for the current user.
 */
namespace DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;

public interface ICleanupService
{
    Task CleanCurrentUserDataAsync();
}
