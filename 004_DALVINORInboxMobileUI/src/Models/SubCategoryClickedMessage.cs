/*
 * Immutable envelope carrying a NotificationSubCategory reference, set once in the constructor.
 */
namespace DALVINOR.Inbox.Mobile.UI.Models
{
    public class SubCategoryClickedMessage
    {
        public NotificationSubCategory SubCategory { get; }

        public SubCategoryClickedMessage(NotificationSubCategory subCategory)
        {
            SubCategory = subCategory;
        }
    }
}
