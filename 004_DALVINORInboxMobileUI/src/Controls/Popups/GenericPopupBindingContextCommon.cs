/*
 * The same text fields as GenericPopupBindingContext, without a view model, for
 * GenericPopupCommon.
 */
namespace DALVINOR.Inbox.Mobile.UI.Controls.Popups;

public class GenericPopupBindingContextCommon
{
    public string TitleText { get; set; }
    public string BodyText { get; set; }
    public string Button1Text { get; set; }
    public string Button2Text { get; set; }
}
