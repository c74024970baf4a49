namespace DALVINOR.Inbox.Mobile.UI.CrossAppMessageHandlers;

/// <summary>
/// Interface for cross-app message handlers.
/// </summary>
public interface ICrossAppMessageHandler
{
    /// <summary>
    /// Handles the messages forwarded from other apps.
    /// </summary>
    public Task HandleAsync();
}
