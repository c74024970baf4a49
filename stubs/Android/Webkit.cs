// Stand-in for the Android host (Mono.Android's Android.Webkit): the cookie store that the web
// views share, kept on the device across starts, and a web view that keeps its settings and its
// back/forward history. No page is fetched or drawn, so history entries have no title.
using Android.Content;

namespace Android.Webkit;

public interface IValueCallback
{
    void OnReceiveValue(Java.Lang.Object value);
}

/// <summary>
/// The cookies of all web views, by domain, as Android's CookieManager keeps them.
/// </summary>
public sealed class CookieManager : Java.Lang.Object
{
    private readonly AndroidDevice _device;

    internal CookieManager(AndroidDevice device)
    {
        _device = device;
    }

    public static CookieManager Instance => AndroidHost.Device.CookieManager;

    /// <summary>
    /// Sets one cookie in the Set-Cookie form ("name=value; Domain=...; Path=..."); it belongs
    /// to its Domain attribute, or else to the URL's host.
    /// </summary>
    public void SetCookie(string url, string value)
    {
        var parts = value.Split(';', StringSplitOptions.TrimEntries);
        var pair = parts[0].Split('=', 2);
        var domain = parts.Skip(1)
            .Select(part => part.Split('=', 2))
            .Where(attribute => attribute.Length == 2 && attribute[0].Equals("Domain", StringComparison.OrdinalIgnoreCase))
            .Select(attribute => attribute[1].TrimStart('.'))
            .FirstOrDefault() ?? new System.Uri(url).Host;

        lock (_device.State)
        {
            if (!_device.State.Cookies.TryGetValue(domain, out var cookies))
            {
                _device.State.Cookies[domain] = cookies = new Dictionary<string, string>();
            }

            cookies[pair[0]] = pair.Length > 1 ? pair[1] : string.Empty;
            _device.Save();
        }
    }

    /// <summary>
    /// The cookies sent to the URL, in the Cookie header form ("a=1; b=2"), or null when
    /// there are none.
    /// </summary>
    public string GetCookie(string url)
    {
        var host = new System.Uri(url).Host;
        lock (_device.State)
        {
            var cookies = _device.State.Cookies
                .Where(domain => host == domain.Key || host.EndsWith("." + domain.Key, StringComparison.Ordinal))
                .SelectMany(domain => domain.Value)
                .Select(cookie => $"{cookie.Key}={cookie.Value}")
                .ToList();
            return cookies.Count == 0 ? null : string.Join("; ", cookies);
        }
    }

    /// <summary>
    /// Removes every cookie; the callback hears on the UI thread whether any was removed.
    /// </summary>
    public void RemoveAllCookies(IValueCallback callback)
    {
        var removed = RemoveAll();
        if (callback != null)
        {
            Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(
                () => callback.OnReceiveValue(new Java.Lang.Boolean(removed)));
        }
    }

    public void RemoveAllCookie() => RemoveAll();

    private bool RemoveAll()
    {
        lock (_device.State)
        {
            var removed = _device.State.Cookies.Count > 0;
            _device.State.Cookies.Clear();
            _device.Save();
            return removed;
        }
    }
}

public sealed class WebSettings : Java.Lang.Object
{
    private bool _supportZoom = true;

    public bool BuiltInZoomControls { get; set; }

    public bool DisplayZoomControls { get; set; } = true;

    public void SetSupportZoom(bool support) => _supportZoom = support;

    public bool SupportZoom() => _supportZoom;
}

public sealed class WebHistoryItem : Java.Lang.Object
{
    internal WebHistoryItem(string url)
    {
        Url = url;
    }

    public string Url { get; }

    public string Title { get; internal set; }
}

public sealed class WebBackForwardList : Java.Lang.Object
{
    private readonly IReadOnlyList<WebHistoryItem> _items;

    internal WebBackForwardList(IReadOnlyList<WebHistoryItem> items, int currentIndex)
    {
        _items = items;
        CurrentIndex = currentIndex;
    }

    public int CurrentIndex { get; }

    public int Size => _items.Count;

    public WebHistoryItem CurrentItem => GetItemAtIndex(CurrentIndex);

    public WebHistoryItem GetItemAtIndex(int index) => index >= 0 && index < _items.Count ? _items[index] : null;
}

public class WebView : Android.Views.ViewGroup
{
    private readonly List<WebHistoryItem> _history = new();
    private int _index = -1;

    public WebView(Context context) : base(context)
    {
    }

    public WebSettings Settings { get; } = new();

    public string Url => _index >= 0 ? _history[_index].Url : null;

    /// <summary>
    /// Goes to the URL: entries ahead of the current one are dropped, as in a browser.
    /// </summary>
    public void LoadUrl(string url)
    {
        _history.RemoveRange(_index + 1, _history.Count - _index - 1);
        _history.Add(new WebHistoryItem(url));
        _index = _history.Count - 1;
    }

    public bool CanGoBack() => _index > 0;

    public bool CanGoForward() => _index < _history.Count - 1;

    public void GoBack()
    {
        if (CanGoBack())
        {
            _index--;
        }
    }

    public void GoForward()
    {
        if (CanGoForward())
        {
            _index++;
        }
    }

    public WebBackForwardList CopyBackForwardList() => new(_history.ToList(), _index);
}
