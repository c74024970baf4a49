/*
 * Pairs a page number with that page's text.
 */
namespace DALVINOR.Inbox.Mobile.Papyrus.Models
{
    public class PageParseResult
    {
        public int Page { get; set; }

        public string Text { get; set; }
    }
}
