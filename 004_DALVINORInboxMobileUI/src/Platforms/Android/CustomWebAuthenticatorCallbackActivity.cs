/*
 * Declares an exported Android activity built on MSAL's BrowserTabActivity that receives the
 * browser redirect after sign-in; NoHistory keeps it off the back stack and SingleTop reuses a
 * running instance.
 */
namespace DALVINOR.Inbox.Mobile.UI.Platforms.Android;

using global::Android.App;
using global::Android.OS;
using global::Android.Content.PM;
using Microsoft.Identity.Client;

/// <summary>
/// https://docs.microsoft.com/en-us/azure/active-directory/develop/customize-browser-sso-ios-android#invoke-the-authentication-broker-or-system-browser-with-maui-b2clogin
/// </summary>
[Activity(NoHistory = true, LaunchMode = LaunchMode.SingleTop, Exported = true)]
internal class CustomWebAuthenticatorCallbackActivity : BrowserTabActivity
{
  private const string DATA_HOST = "auth";
}
