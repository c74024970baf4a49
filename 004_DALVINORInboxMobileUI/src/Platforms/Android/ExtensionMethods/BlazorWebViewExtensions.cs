/*
 * Extension methods that switch pinch zoom on or off for an Android WebView through its zoom
 * settings.
 */
using Android.Webkit;

namespace DALVINOR.Inbox.Mobile.UI.Platforms.Android.ExtensionMethods;

public static class BlazorWebViewExtensions
{
	public static void EnablePinchZoom(this global::Android.Webkit.WebView webView)
	{
		// Built-in pinch zoom stays available, but the on-screen zoom buttons are hidden.
		webView.Settings.DisplayZoomControls = false;
		webView.Settings.BuiltInZoomControls = true;
		webView.Settings.SetSupportZoom(true);
	}

	public static void DisablePinchZoom(this global::Android.Webkit.WebView webView)
	{
		// Only zoom support is turned off, and the built-in zoom control setting is left as it
		// was.
		webView.Settings.SetSupportZoom(false);
	}
}
