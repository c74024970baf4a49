/*
 * Carries one read-only checked flag, fixed once by the primary constructor.
 */
namespace DALVINOR.Inbox.Mobile.UI.Models;

public class AllCategoriesClickedMessage(bool isChecked)
{
	public bool IsChecked { get; } = isChecked;
}
