/*
 * Android entry handler that, once the base handler has connected, hides the entry's outline by
 * giving its background a transparent tint, then focuses the entry after a one-second delay.
 */
using Android.Content.Res;
using Android.Text.Method;
using AndroidX.AppCompat.Widget;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Handlers;
using System;
using System.Threading.Tasks;

namespace DALVINOR.Inbox.Mobile.UI.Platforms.Android.Handlers
{
	public class PinCodeEntryHandler : EntryHandler
	{
		private const int APPEARING_DELAY = 1000;

		protected override void ConnectHandler(AppCompatEditText platformView)
		{
			base.ConnectHandler(platformView);

			RemoveEntryOutline(platformView);
			FocusEntry();
		}

		private void RemoveEntryOutline(AppCompatEditText platformView)
		{
			platformView.BackgroundTintList = ColorStateList.ValueOf(Colors.Transparent.ToAndroid());
		}

		private void FocusEntry()
		{
			try
			{
				// The delay's continuation does not run on the UI thread, so the focus call is
				// posted back to the main thread, and the entry receives focus about 1000 ms after
				// connecting.
				Task.Delay(APPEARING_DELAY).ContinueWith((_) =>
				{
					MainThread.BeginInvokeOnMainThread(() =>
					{
						VirtualView.Focus();
					});
				});
			}
			catch (Exception)
			{
			}
		}
	}
}
