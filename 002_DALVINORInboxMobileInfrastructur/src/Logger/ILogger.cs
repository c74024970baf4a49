/*
 * Logs at three levels, each with or without an exception, and also sends custom events, uploads
 * the log file and reports the device model.
 */
using System.Runtime.CompilerServices;

namespace DALVINOR.Inbox.Mobile.Infrastructure.Logger;

public interface ILogger
{
    /// <summary>
    /// [CallerMemberName] makes the compiler fill methodName with the calling member's name, so
    /// callers normally leave it out.
    /// </summary>
    void LogError(Exception ex, string message, [CallerMemberName] string methodName = "");
    void LogError(string message, [CallerMemberName] string methodName = "");
    void LogWarning(Exception ex, string message, [CallerMemberName] string methodName = "");
    void LogWarning(string message, [CallerMemberName] string methodName = "");
    void LogInformation(Exception ex, string message, [CallerMemberName] string methodName = "");
    void LogInformation(string message, [CallerMemberName] string methodName = "");
    void LogCustomEventToAppInsights(string eventName, IDictionary<string, string>? properties = null);
    void ReadLogFileAndSendToApi();
    string GetDeviceModel();
}
