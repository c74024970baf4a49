namespace DALVINOR.Inbox.Mobile.Core.Enums.Authentication
{
    /// <summary>
    /// Lists all the available delay options for verifying PIN code authentication
    /// </summary>
    public enum AuthenticationCheckDelay
    {
        /// <summary>
        /// The numeric values equal the minutes, so casting to int yields the delay directly. Do
        /// not renumber these members.
        /// </summary>
        FiveMinutes = 5,
        SevenMinutes = 7,
        TenMinutes = 10
    }
}
