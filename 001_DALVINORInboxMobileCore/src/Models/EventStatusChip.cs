/*
 * Display data for a status chip: a name, a description, a text color and a background color, all
 * optional.
 */
namespace DALVINOR.Inbox.Mobile.Core.Models
{
    public class EventStatusChip
    {
        public string? Name { get; set; }
        public string? Description { get; set; }
        public string? Color { get; set; }
        public string? BackgroundColor { get; set; }
    }    
}
