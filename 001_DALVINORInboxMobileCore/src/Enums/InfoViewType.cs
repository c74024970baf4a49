namespace DALVINOR.Inbox.Mobile.Core.Enums
{
	/// <summary>
	/// Available info view type.
	/// </summary>
	public enum InfoViewType
	{
		/// <summary>
		/// Zero is the explicit "no view" value, which is also the default for an uninitialized
		/// field.
		/// </summary>
		None = 0,
		SomethingWentWrong,
		ResetNotifications,
		Success
	}
}
