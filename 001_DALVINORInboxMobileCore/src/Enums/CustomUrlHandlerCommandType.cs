/*
 * Lists custom URL command kinds; None, as 0, is the default.
 */
namespace DALVINOR.Inbox.Mobile.Core.Enums
{
    public enum CustomUrlHandlerCommandType
    {
        None,
        SplitCommand,
        ReplaceCommand
    }
}
