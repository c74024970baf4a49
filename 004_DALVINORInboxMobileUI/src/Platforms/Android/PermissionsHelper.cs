/*
 * Asks the user for write access to external storage through the current activity, doing nothing
 * when no activity is available or access is already granted.
 */
namespace DALVINOR.Inbox.Mobile.UI.Platforms.Android;

using global::Android.App;
using global::Android.Content.PM;
using AndroidX.Core.Content;
using AndroidX.Core.App;
using Microsoft.Maui.ApplicationModel;
using static AndroidX.Core.App.ActivityCompat;

public static class PermissionsHelper
{
  public static void RequestWriteExternalStoragePermission()
  {
    var activity = Platform.CurrentActivity;

    if (activity is null)
    {
      return;
    }

    if (ContextCompat.CheckSelfPermission(activity, global::Android.Manifest.Permission.WriteExternalStorage) == Permission.Granted)
    {
      return;
    }

    // Request code 1 identifies this request when the activity receives the permission result.
    RequestPermissions(activity, new string[] { global::Android.Manifest.Permission.WriteExternalStorage }, 1);
  }
}
