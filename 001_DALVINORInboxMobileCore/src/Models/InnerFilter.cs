/*
 * A filter option with a label and an icon, both defaulting to empty, and an untyped value.
 */
namespace DALVINOR.Inbox.Mobile.Core.Models
{
    public class InnerFilter
    {
        public string Text { get; set; } = string.Empty;

        public string Icon { get; set; } = string.Empty;
        public object? Value { get; set; }
    }
}
