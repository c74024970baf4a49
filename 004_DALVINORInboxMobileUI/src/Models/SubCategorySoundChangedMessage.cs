/*
 * Immutable envelope holding the same NotificationSubCategory instance passed in, not a copy.
 */
namespace DALVINOR.Inbox.Mobile.UI.Models
{
    public class SubCategorySoundChangedMessage
    {
        public NotificationSubCategory SubCategory { get; }

        public SubCategorySoundChangedMessage(NotificationSubCategory subCategory)
        {
            SubCategory = subCategory;
        }
    }
}
