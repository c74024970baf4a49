/*
 * Has no members; receivers react to the message arriving.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;


namespace DALVINOR.Inbox.Mobile.Core.Messages
{
    public class SetInitialZoomForWebViewOnIPadMessage : IWeakReferenceMessage
    {
    }
}
