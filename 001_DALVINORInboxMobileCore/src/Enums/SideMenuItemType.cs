namespace DALVINOR.Inbox.Mobile.Core.Enums
{
	/// <summary>
	/// Specifies the type of the navigation side menu item.
	/// </summary>
	public enum SideMenuItemType
	{
		/// <summary>
		/// Zero is the explicit default for an item whose type was never set.
		/// </summary>
		None = 0,
		MenuItem,
		MenuSectionTitle,
		MenuSectionSeparator,
		ManageableAppItem
	}
}
