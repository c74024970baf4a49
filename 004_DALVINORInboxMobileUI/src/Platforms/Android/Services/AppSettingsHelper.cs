/*
 * Opens system screens from the app: its own settings page, general or biometric-enrollment
 * settings, and a view of a folder exposed through a FileProvider content URI.
 */
namespace DALVINOR.Inbox.Mobile.UI.Platforms.Android.Services;

using global::Android.App;
using global::Android.Content;
using global::Android.Provider;
using Core.Interfaces;
using Java.IO;
using Microsoft.Maui.ApplicationModel;
using Plugin.Fingerprint;

public class AppSettingsHelper : IAppSettingsHelper
{
  public void OpenAppSettings() => AppInfo.Current.ShowSettingsUI();

  public async void OpenPhoneSettings()
  {
    // With a fingerprint available the general settings screen opens; otherwise the biometric
    // enrollment screen opens so the user can register one.
    var SettingsIntent = await CrossFingerprint.Current.IsAvailableAsync() ? new Intent(global::Android.Provider.Settings.ActionSettings) : new Intent(global::Android.Provider.Settings.ActionBiometricEnroll);

    // NewTask is needed because the intent starts from the application context, not an activity.
    SettingsIntent.AddFlags(ActivityFlags.NewTask);
    SettingsIntent.AddFlags(ActivityFlags.NoHistory);

    Platform.AppContext.StartActivity(SettingsIntent);
  }

  public static void OpenExplorerActivity(string folderPath)
  {
    var context = Application.Context;
    var file = new Java.IO.File(folderPath);

    // The authority must match a FileProvider declared by the app, and the folder must lie under
    // one of its configured paths.
    var uriForFile = AndroidX.Core.Content.FileProvider.GetUriForFile(
        context,
        context.PackageName + ".fileprovider",
        file);
    var intent = new Intent(Intent.ActionView);
    intent.SetDataAndType(uriForFile, DocumentsContract.Document.MimeTypeDir);
    intent.SetFlags(ActivityFlags.ClearTop);
    intent.SetFlags(ActivityFlags.NewTask);
    intent.AddFlags(ActivityFlags.GrantReadUriPermission);

    intent.PutExtra("android.provider.extra.INITIAL_URI", uriForFile);

    Platform.AppContext.StartActivity(intent);
  }
}
