/*
 * Lists log levels, numbered from Warning at 0 to Verbose at 3.
 */
namespace DALVINOR.Inbox.Mobile.Core.Enums
{
    public enum LoggerLevel
    {
        Warning,
        Error,
        Information,
        Verbose
    }
}
