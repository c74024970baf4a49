/*
 * API settings: the two base URLs are assigned at runtime, and the rest are fixed version,
 * timeout, retry and status values.
 */
namespace DALVINOR.Inbox.Mobile.Infrastructure.Constants;

public static class ApiConfiguration
{
    public static string BASE_URL = default!;
    public static string SERVICE_MONITOR_BASE_URL = default!;
    public const string API_VERSION = "1.0";
    public const int TIMEOUT_MILLISECONDS = 5000;
    public const int WAIT_TIME_MILLISECONDS = 15000;
    public const int RECONNECT_ATTEMPTS = 10;
    public const int TIMEOUT_SECONDS = 20;
    public const int ERROR_STATUS_CODE = 500;
    /// <summary>
    /// 3 * 60 * 1000 gives 180000 milliseconds.
    /// </summary>
    public const int WAIT_STATUS_INDICATORS_TIME_MILLISECONDS = 3 * 60 * 1000; // 3 minutes
}
