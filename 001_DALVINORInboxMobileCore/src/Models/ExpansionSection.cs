/*
 * A titled group of expansion panel items; both the title and the list may be null.
 */
namespace DALVINOR.Inbox.Mobile.Core.Models
{
    public class ExpansionSection
    {
        public string? Title { get; set; }
        public List<ExpansionPanelItem>? ExpansionItems { get; set; }
    }
}
