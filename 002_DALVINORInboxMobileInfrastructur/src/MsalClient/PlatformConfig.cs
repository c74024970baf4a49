/*
 * Holds one process-wide ParentWindow object, reachable only through Instance because the
 * constructor is private.
 */
namespace DALVINOR.Inbox.Mobile.Infrastructure.MsalClient
{
    public class PlatformConfig
    {
        public object ParentWindow { get; set; }

        #region Singleton Pattern

        PlatformConfig() { }
        public static PlatformConfig Instance { get; } = new PlatformConfig();

        #endregion
    }
}
