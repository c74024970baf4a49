/*
 * Adapts the native Android WebView behind a MAUI WebView. When the handler connects, it hooks two
 * events before the base handler runs. Every scroll change is published as a
 * WebViewScrolledMessage through the default weak-reference messenger. When the view leaves its
 * window, it is torn down. File access options are set before base.ConnectHandler.
 */
using Microsoft.Maui.Handlers;
using Android.Webkit;
using Android.Views;
using CommunityToolkit.Mvvm.Messaging;
using DALVINOR.Inbox.Mobile.Core.Messages;
using System;
using DALVINOR.Inbox.Mobile.UI.Constants;

namespace DALVINOR.Inbox.Mobile.UI.Platforms.Android.Handlers
{
	public class ExternalLinksWebViewHandler : WebViewHandler
	{
		private const int THRESHOLD_OF_SHORT_SCROLL = 100;
		private const int THRESHOLD_OF_PAGE_TOP = 20;

		protected override void ConnectHandler(WebView platformView)
		{
			ModifyScroll(platformView);
			ModifyDetach(platformView);

			platformView.Settings.AllowUniversalAccessFromFileURLs = false;
			platformView.Settings.AllowFileAccess = true;
			platformView.Settings.AllowFileAccessFromFileURLs = true;
			base.ConnectHandler(platformView);
		}

		private void ModifyScroll(WebView platformView)
		{
			platformView.ScrollChange += (object sender, View.ScrollChangeEventArgs args) => {
				// Example: a scroll from 150 to 10 moves 140 pixels, so it is not short, but it
				// counts as reaching the top because 10 <= 20 and the view moved upward.
				var webViewScrolledMessage = new WebViewScrolledMessage
				{
					OldScrollY = args.OldScrollY,
					ScrollY = args.ScrollY,
					IsShortScroll = Math.Abs(args.OldScrollY - args.ScrollY) <= THRESHOLD_OF_SHORT_SCROLL,
					IsScrolledToTopOfPage = args.ScrollY <= THRESHOLD_OF_PAGE_TOP && args.OldScrollY > args.ScrollY
				};

				WeakReferenceMessenger.Default.Send(webViewScrolledMessage);
			};
		}

		private void ModifyDetach(WebView platformView)
		{
			platformView.ViewDetachedFromWindow += (object sender, View.ViewDetachedFromWindowEventArgs args) =>
			{
				var thisWebView = (WebView)args.DetachedView;

				// History and cache are cleared, then the view is paused, emptied of child views
				// and destroyed, so this native view is not usable after it detaches.
				thisWebView.ClearHistory();
				thisWebView.ClearCache(false);
				thisWebView.OnPause();
				thisWebView.RemoveAllViews();
				thisWebView.Destroy();
			};
		}
	}
}
