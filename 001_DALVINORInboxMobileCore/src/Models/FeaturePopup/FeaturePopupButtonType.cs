/*
 * Lists feature popup buttons; Finish shows as "Got it" through its Description.
 */
using System.ComponentModel;


namespace DALVINOR.Inbox.Mobile.Core.Models.FeaturePopup
{
    public enum FeaturePopupButtonType
    {
        [Description("Next")]
        Next,
        [Description("Got it")]
        Finish
    }
}
