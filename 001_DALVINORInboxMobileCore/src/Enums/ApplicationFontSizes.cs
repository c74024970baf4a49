namespace DALVINOR.Inbox.Mobile.Core.Enums
{
    /// <summary>
    /// Available application text font sizes
    /// </summary>
    public enum ApplicationFontSizes
    {
        /// <summary>
        /// The order fixes the numeric values; Medium is 1, as used in the default configuration
        /// JSON.
        /// </summary>
        Small,
        Medium,
        Large
    }
}
