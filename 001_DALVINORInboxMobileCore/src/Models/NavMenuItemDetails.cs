/*
 * A navigation entry with an optional title and route, plus a flag for back-click navigation.
 */
namespace DALVINOR.Inbox.Mobile.Core.Models
{
    public class NavMenuItemDetails
    {
        public string? Title { get; set; }
        public string? Route { get; set; }
        public bool NavigateToBlazorPageOnBackClick { get; set; }
    }
}
