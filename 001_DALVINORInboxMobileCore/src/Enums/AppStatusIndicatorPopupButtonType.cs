/*
 * Lists the two popup buttons, each with its display text in a Description.
 */
using System.ComponentModel;


namespace DALVINOR.Inbox.Mobile.Core.Enums
{
    public enum AppStatusIndicatorPopupButtonType
    {
        [Description("View All")]
        ViewAll,
        [Description("Retry")]
        Retry
    }
}
