using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.UI.Pages.Feedback;

namespace DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.MainPageNavigationWrapper;

/// <summary>
/// Modal navigation on the application's main page. Every method does nothing when there is no
/// application or main page.
/// </summary>
public class MainPageNavigationWrapper : IMainPageNavigationWrapper
{
    private readonly ILogger _logger;

    public MainPageNavigationWrapper(ILogger logger)
    {
        _logger = logger;
    }

    /// <summary>
    ///  Method to open modal page from main page.
    /// </summary>
    /// <param name="page">Page that must be opened</param>
    public async Task OpenPageAsync(Page page)
    {
        try
        {
            // With no main page, the push is skipped without logging.
            if (Application.Current != null && Application.Current.MainPage!= null)
            {
                await Application.Current.MainPage.Navigation.PushModalAsync(page);
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error while opening modal page", nameof(OpenPageAsync));
        }
    }

    /// <summary>
    /// Method to close first modal page from Navigation stack.
    /// </summary>
    /// <param name="animated">Switch modal animation on/off</param>
    public async Task ClosePageAsync(bool animated = true)
    {
        // Errors here are logged, as in OpenPageAsync.
        try
        {
            if (NavigationStackHasModalPages() && Application.Current != null && Application.Current.MainPage != null)
            {
                var stack = Application.Current.MainPage.Navigation.ModalStack.ToList();
                // A FeedbackPage on top closes the whole modal stack, not just itself. The count
                // is taken first because each pop shrinks the stack. For example, three modals
                // with feedback on top means three pops.
                if (stack.Last() is FeedbackPage)
                {
                    var modalStackCount = stack.Count;
                    for (int i = 0; i < modalStackCount; i++)
                    {
                        await Application.Current.MainPage.Navigation.PopModalAsync(animated);
                    }
                    return;
                }
                await Application.Current.MainPage.Navigation.PopModalAsync(animated);
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error while closing modal page", nameof(ClosePageAsync));
        }
    }

    /// <summary>
    /// Method to check is there any modal pages in NavigationStack
    /// </summary>
    public bool NavigationStackHasModalPages()
    {
        return Application.Current != null && Application.Current.MainPage != null && Application.Current.MainPage.Navigation.ModalStack.Any();
    }

    /// <summary>
    /// Method to get current device theme.
    /// 0 - Unspecified.
    /// 1- Light/White theme.
    /// 2 - Dark/Black theme.
    /// </summary>
    public AppTheme GetCurrentDeviceTheme()
    {
        // With no application, this returns Unspecified.
        if (Application.Current != null)
        {
            return Application.Current.RequestedTheme;
        }
        return AppTheme.Unspecified;
    }

    /// <summary>
    /// Closes all modal pages that are currently in the navigation stack until there are no more modal pages.
    /// </summary>
    public async Task CloseAllModalPagesAsync()
    {
        // Each pass removes one modal, or all of them when a FeedbackPage is on top.
        while (NavigationStackHasModalPages())
        {
            var countBefore = Application.Current?.MainPage?.Navigation.ModalStack.Count ?? 0;
            await ClosePageAsync(animated: true);
            var countAfter = Application.Current?.MainPage?.Navigation.ModalStack.Count ?? 0;
            if (countAfter >= countBefore)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Retrieves the merged resource dictionaries of the current Application's instance.
    /// </summary>
    public ICollection<ResourceDictionary> GetCurrentRecourceDictionalry()
    {
        // This is null when there is no application or it has no resources.
        return Application.Current?.Resources?.MergedDictionaries;

    }
}
