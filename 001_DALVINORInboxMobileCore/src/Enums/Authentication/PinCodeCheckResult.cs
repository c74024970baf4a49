namespace DALVINOR.Inbox.Mobile.Core.Enums.Authentication
{
    /// <summary>
    /// Lists available PIN code authentication results
    /// </summary>
    public enum PinCodeCheckResult
    {
        /// <summary>
        /// Logout is 0, so an uninitialized result reads as Logout.
        /// </summary>
        Logout,
        LoginSuccess,
        LoginFailure
    }
}
