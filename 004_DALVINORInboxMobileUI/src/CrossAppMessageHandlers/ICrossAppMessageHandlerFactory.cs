namespace DALVINOR.Inbox.Mobile.UI.CrossAppMessageHandlers;

/// <summary>
/// Interface for constructing factories for cross-app message handlers.
/// </summary>
public interface ICrossAppMessageHandlerFactory
{
    /// <summary>
    /// Creates an instance of <see cref="ICrossAppMessageHandler"/> based on the provided message.
    /// </summary>
    ICrossAppMessageHandler Create(string message);
}
