/*
 * Lists cross-app message kinds; StoreSabrePassword is its only member.
 */
namespace DALVINOR.Inbox.Mobile.Core.Enums
{
    public enum CrossAppMessageType
    {
        StoreSabrePassword
    }
}
