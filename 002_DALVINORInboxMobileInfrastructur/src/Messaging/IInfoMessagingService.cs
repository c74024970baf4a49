/*
 * Raises three user notices: failure, success, and that a reset is needed.
 */
namespace DALVINOR.Inbox.Mobile.Infrastructure.Messaging;

public interface IInfoMessagingService
{
    void NotifyAboutFailure();
    void NotifyAboutSuccess();
    void NotifyAboutResetNeeded();
}
