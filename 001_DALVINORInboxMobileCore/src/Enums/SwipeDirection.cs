namespace DALVINOR.Inbox.Mobile.Core.Enums
{
	/// <summary>
	/// List of available swipe directions.
	/// </summary>
	public enum SwipeDirection
	{ 
		/// <summary>
		/// Swipe direction is unknown.
		/// </summary>
		None,
		/// <summary>
		/// Swipe to the right.
		/// </summary>
		LeftToRight,
		/// <summary>
		/// Swipe to the left.
		/// </summary>
		RightToLeft,
		/// <summary>
		/// Swipe to the bottom.
		/// </summary>
		TopToBottom,
		/// <summary>
		/// Swipe to the top.
		/// </summary>
		BottomToTop
	}
}
