/*
 * Wraps main page navigation: opening and closing pages, checking and closing modal pages, plus
 * reading the device theme and resource dictionaries.
 */
using Microsoft.Maui.ApplicationModel;

namespace DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.MainPageNavigationWrapper;

public interface IMainPageNavigationWrapper
{
    Task OpenPageAsync(Page page);
    Task ClosePageAsync(bool animated = true);
    bool NavigationStackHasModalPages();
    AppTheme GetCurrentDeviceTheme();
    Task CloseAllModalPagesAsync();

    ICollection<ResourceDictionary> GetCurrentRecourceDictionalry();
}
