using System.Runtime.CompilerServices;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.Papyrus.Exceptions;

namespace DALVINOR.Inbox.Mobile.Papyrus;

/// <summary>
/// Boilerplate class and methods to log exceptions
/// </summary>
public static class LoggerExtentions
{
    /// <summary>
    /// Logs exception as Error
    /// This method logs all exceptions (including exception when user cancels a task)
    /// </summary>
    public static void LogException(this ILogger logger, Exception exception, [CallerMemberName] string? caller = null) =>
        logger.LogError(exception, "Something went wrong calling " + (caller ?? "Unknown"), nameof(LogException));

    /// <summary>
    /// Logs exception as Error
    /// This method logs all exceptions (excludes exception that's due to user cancelling a task)
    /// </summary>
    public static void LogExceptCancelledException(this ILogger logger, Exception exception, [CallerMemberName] string? caller = null)
    {
        // FileDownloadException is skipped along with cancellations, so aborted downloads are
        // never logged here. TaskCanceledException derives from OperationCanceledException, so
        // listing it adds no extra case.
        if (exception is FileDownloadException or OperationCanceledException or TaskCanceledException)
        {
            return;
        }

        // A null caller is logged as "Unknown". The method name is passed as a message argument,
        // but the message has no placeholder for it.
        logger.LogError(exception, "Something went wrong calling " + (caller ?? "Unknown"), nameof(LogExceptCancelledException));
    }
}
