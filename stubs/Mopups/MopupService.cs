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
    /// Opens the popup over everything else; it belongs to the application, whose resources it
    /// uses.
    /// </summary>
    public Task PushAsync(PopupPage page, bool animate = true)
    {
        page.Parent = Application.Current;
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

        page.Parent = null;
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

        page.Parent = null;
    }
}
