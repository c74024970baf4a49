/*
 * Sends success and reset notices as ResponseMessage objects tagged with an InfoViewType, through
 * the weak-reference messenger wrapper, so subscribers decide how to present them.
 */
using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Infrastructure.Messaging;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.WeakReferenceMessengerWrapper;

namespace DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Services;

public class InfoMessagingService : IInfoMessagingService
{
    private readonly IWeakReferenceMessengerWrapper _weakReferenceMessengerWrapper;

    public InfoMessagingService(IWeakReferenceMessengerWrapper weakReferenceMessengerWrapper)
    {
        this._weakReferenceMessengerWrapper = weakReferenceMessengerWrapper;
    }

    public void NotifyAboutFailure()
    {
    }

    public void NotifyAboutSuccess()
    {
        _weakReferenceMessengerWrapper.SendMessage(new ResponseMessage(InfoViewType.Success));
    }

    public void NotifyAboutResetNeeded()
    {
        // Uses the ResetNotifications view type rather than Success, so receivers can tell the two
        // notices apart.
        _weakReferenceMessengerWrapper.SendMessage(new ResponseMessage(InfoViewType.ResetNotifications));
    }
}
