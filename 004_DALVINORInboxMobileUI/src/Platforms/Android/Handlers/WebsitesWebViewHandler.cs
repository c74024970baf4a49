/*
 * Sets up the Android WebView for website pages. Multiple windows are disabled and file access
 * options are set before the base handler connects. On detach, the native view is torn down unless
 * its current URL maps to a route for which ApplicationRoutes.IsOffLineModeApplication returns
 * true.
 */
using DALVINOR.Inbox.Mobile.UI.Helpers;
using Android.Views;
using Microsoft.Maui.Handlers;
using Android.Webkit;
using DALVINOR.Inbox.Mobile.UI.Constants;

namespace DALVINOR.Inbox.Mobile.UI.Platforms.Android.Handlers
{
	public class WebsitesWebViewHandler : WebViewHandler
	{
		protected override void ConnectHandler(global::Android.Webkit.WebView platformView)
		{
			platformView.Settings.SetSupportMultipleWindows(false);
			ModifyDetach(platformView);

			platformView.Settings.AllowUniversalAccessFromFileURLs = false;
			platformView.Settings.AllowFileAccess = true;
			platformView.Settings.AllowFileAccessFromFileURLs = true;

			base.ConnectHandler(platformView);
		}

		private void ModifyDetach(WebView platformView)
		{
			platformView.ViewDetachedFromWindow += (object sender, View.ViewDetachedFromWindowEventArgs args) =>
			{
				var thisWebView = (WebView)args.DetachedView;

				// Offline-mode pages keep their WebView, history and cache. Any other page is
				// cleared, paused and destroyed.
				if (!ApplicationRoutes.IsOffLineModeApplication(ApplicationRoutes.GetNameByRoute(thisWebView.Url)))
				{
					thisWebView.ClearHistory();
					thisWebView.ClearCache(false);
					thisWebView.OnPause();
					thisWebView.RemoveAllViews();
					thisWebView.Destroy();
				}
			};
		}
	}
}
