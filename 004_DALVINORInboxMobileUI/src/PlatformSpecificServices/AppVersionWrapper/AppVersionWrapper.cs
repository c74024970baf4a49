/*
 * Returns the running app's version string from MAUI AppInfo through IAppVersionWrapper.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;

namespace DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.AppVersionWrapper;

public class AppVersionWrapper : IAppVersionWrapper
{
    public string GetCurrentAppVersion()
    {
        return AppInfo.VersionString;
    }
}
