/*
 * An orderable, hideable app item with a title, a route and an optional icon. It tracks both its
 * default group and the group it currently sits in.
 */
using DALVINOR.Inbox.Mobile.Core.Enums;

namespace DALVINOR.Inbox.Mobile.Core.Models
{
    public class DalvinorItem
    {
        public int Order { get; set; }
        public string Title { get; set; }
        public string Route { get; set; }
        public string? IconSource { get; set; }
        public bool IsHidden { get; set; }
        public ManageableAppItemGroup ItemDefaultGroup { get; set; }
        public ManageableAppItemGroup ItemCurrentGroup { get; set; }
    }
}
