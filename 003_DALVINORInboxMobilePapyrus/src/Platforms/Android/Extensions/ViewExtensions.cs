/*
 * Tests whether a touch lands on an Android view. It compares the event's raw coordinates with the
 * view's location in its window plus its width and height, and a touch on an edge counts as
 * inside.
 */
using Android.Graphics;
using Android.Views;
using Android.Widget;
using DALVINOR.Inbox.Mobile.Papyrus.Helpers;

namespace DALVINOR.Inbox.Mobile.Papyrus.Platforms.Android.Extensions;

public static class ViewExtensions
{
	public static bool DidTouchInside(this global::Android.Views.View view, MotionEvent e)
	{
		var rawX = e.RawX;
		var rawY = e.RawY;

		var location = new int[2];
		view.GetLocationInWindow(location);
		var containerX = location[0];
		var containerY = location[1];

		return rawX >= containerX
			   && rawX <= containerX + view.Width
			   && rawY >= containerY
			   && rawY <= containerY + view.Height;
	}
}
