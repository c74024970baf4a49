using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using Mopups.Pages;
using Mopups.Services;

namespace DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.PopupWrapper;

/// <summary>
/// Popup errors are logged and swallowed, so a caller never sees a failed push or pop.
/// </summary>
public class PopupWrapper : IPopupWrapper
{
    private readonly ILogger _logger;

    public PopupWrapper(ILogger logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// Closes the current popup page in the mopup service.
    /// </summary>
    public async Task ClosePopupAsync()
    {
        try
        {
            await MopupService.Instance.PopAsync();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error while closing popup", nameof(ClosePopupAsync));
        }
    }

    /// <summary>
    /// Opens a mopup page in the mopup service.
    /// </summary>
    /// <param name="page">The popup page to be displayed.</param>
    public async Task OpenPopupAsync(PopupPage page)
    {
        try
        {
            // The popup is pushed onto the Mopups stack, above any page or modal.
            await MopupService.Instance.PushAsync(page);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error while opening popup", nameof(OpenPopupAsync));
        }
    }
}
