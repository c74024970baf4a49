/*
 * An external link entry like DalvinorItem but without an order, and with its default and current
 * groups stored as plain integers.
 */
namespace DALVINOR.Inbox.Mobile.Core.Models
{
    public class WebsiteExternalLinkDetails
    {
        public string Title { get; set; }
        public string Route { get; set; }
        public string? IconSource { get; set; }
        public bool IsHidden { get; set; }
        public int ItemDefaultGroup { get; set; } //Manageable_App_Item_Group
        public int ItemCurrentGroup { get; set; } //Manageable_App_Item_Group

    }
}
