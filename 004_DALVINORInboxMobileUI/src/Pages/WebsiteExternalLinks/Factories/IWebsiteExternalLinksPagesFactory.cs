/*
 * Builds typed pages for route URLs, checks for loaded offline pages, and clears a cache.
 */
using Microsoft.Maui.Controls;

namespace DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks.Factories;

public interface IWebsiteExternalLinksPagesFactory
{
    T ConstructPage<T>(string routeUrl) where T : Page;

    bool IsOffLinePageAndAlreadyLoaded(string routeUrl);

    void ClearCache();
}
