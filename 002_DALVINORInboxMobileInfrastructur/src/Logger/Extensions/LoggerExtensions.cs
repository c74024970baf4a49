using DALVINOR.Inbox.Mobile.Core.Enums;

namespace DALVINOR.Inbox.Mobile.Infrastructure.Logger.Extensions
{
    /// <summary>
    /// Maps LogLevel to LoggerLevel; any value other than Verbose or Error becomes Information.
    /// </summary>
    public static class LoggerExtensions
    {
        public static LoggerLevel ToLoggerLevel(this LogLevel value)
        {
            return value switch
            {
                LogLevel.Verbose => LoggerLevel.Verbose,
                LogLevel.Error => LoggerLevel.Error,
                _ => LoggerLevel.Information
            };
        }
    }
}
