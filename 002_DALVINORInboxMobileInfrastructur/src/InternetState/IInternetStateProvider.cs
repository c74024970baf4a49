/*
 * Tracks online state: callers can force offline, request a re-check, and subscribe to
 * DeviceBecameOnline.
 */
namespace DALVINOR.Inbox.Mobile.Infrastructure.InternetState;

public interface IInternetStateProvider
{
    bool IsOnline { get; }
    Task GoOfflineAsync(string methodName, string? originalString = null);
    Task InvalidateOnlineStateAsync();
    event Action DeviceBecameOnline;
}
