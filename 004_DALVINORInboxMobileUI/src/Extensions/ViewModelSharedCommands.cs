/*
 * Toggles a category's subcategory visibility and sets its arrow rotation to 90 when opened and
 * 270 when closed.
 */
using DALVINOR.Inbox.Mobile.UI.Models;

namespace DALVINOR.Inbox.Mobile.UI.Extensions;

public class ViewModelSharedCommands
{
    public static void CategoryTapped(NotificationCategory categoryItem)
    {
        categoryItem.IsSubCategoriesVisible = !categoryItem.IsSubCategoriesVisible;
        categoryItem.ArrowRotation = categoryItem.IsSubCategoriesVisible ? 90 : 270;
    }
}
