// Stand-in for Mopups (not served): the popup service and its stack of open popups. Nothing is
// animated on this host; a pushed popup is open until it is popped.
using Mopups.Interfaces;
using Mopups.Pages;

namespace Mopups.Services;

public class MopupService : IPopupNavigation
{
    private readonly List<PopupPage> _stack = new();

    private MopupService()
    {
    }

    public static IPopupNavigation Instance { get; } = new MopupService();

    public IReadOnlyList<PopupPage> PopupStack
    {
        get
        {
            lock (_stack)
            {
                return _stack.ToList();
            }
        }
    }

    /// <summary>
    /// Opens the popup over everything else, as a logical child of the window's page (the
    /// application where there is no window yet): it inherits that page's binding context (the
    /// app's popups bind to MainPage's view model through RelativeSource AncestorType) and uses
    /// the application's resources.
    /// </summary>
    public Task PushAsync(PopupPage page, bool animate = true)
    {
        Element host = Application.Current?.Windows.FirstOrDefault()?.Page;
        if (host != null)
        {
            host.AddLogicalChild(page);
        }
        else
        {
            page.Parent = Application.Current;
        }
        lock (_stack)
        {
            _stack.Add(page);
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Closes the topmost popup.
    /// </summary>
    public Task PopAsync(bool animate = true)
    {
        PopupPage page;
        lock (_stack)
        {
            if (_stack.Count == 0)
            {
                throw new InvalidOperationException("There is no popup to pop.");
            }

            page = _stack[^1];
            _stack.RemoveAt(_stack.Count - 1);
        }

        Detach(page);
        return Task.CompletedTask;
    }

    internal static void Remove(PopupPage page)
    {
        var service = (MopupService)Instance;
        lock (service._stack)
        {
            if (!service._stack.Remove(page))
            {
                return;
            }
        }

        Detach(page);
    }

    private static void Detach(PopupPage page)
    {
        if (page.Parent is Page host)
        {
            host.RemoveLogicalChild(page);
        }
        page.Parent = null;
    }
}
