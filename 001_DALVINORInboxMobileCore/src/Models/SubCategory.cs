/*
 * The same shape as Category: a string id, a name and a checked state.
 */
namespace DALVINOR.Inbox.Mobile.Core.Models
{
    public class SubCategory
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public bool IsChecked { get; set; }
    }
}
