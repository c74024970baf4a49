/*
 * Pulls logger settings remotely, reads them locally, applies them to the file logger, and clears
 * its log.
 */
namespace DALVINOR.Inbox.Mobile.Infrastructure.UserApplications;

public interface IFileLoggerConfigurationService
{
    Task PullLoggerConfigurationFromRemoteAsync();
    ValueTask<OnDeviceLogsConfig> GetLoggerConfigurationFromLocalStoreAsync();
    Task<bool> ConfigureFileLoggerAsync();
    void ClearLogFile();
}
