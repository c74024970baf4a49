// Stand-in for CommunityToolkit.Maui (not served): Popup, ShowPopupAsync and Expander, written
// from the project's popups and contact list.
using CommunityToolkit.Maui.Core;

namespace CommunityToolkit.Maui.Views;

/// <summary>
/// Content shown over a page until it is closed. The task that ShowPopupAsync returned completes
/// with the result given to Close. The popups open on this host are listed in OpenPopups.
/// </summary>
public class Popup : ContentView
{
    public static readonly BindableProperty ColorProperty =
        BindableProperty.Create(nameof(Color), typeof(Color), typeof(Popup), Colors.White);

    public static readonly BindableProperty SizeProperty =
        BindableProperty.Create(nameof(Size), typeof(Size), typeof(Popup), default(Size), propertyChanged: OnSizeChanged);

    public static readonly BindableProperty CanBeDismissedByTappingOutsideOfPopupProperty =
        BindableProperty.Create(nameof(CanBeDismissedByTappingOutsideOfPopup), typeof(bool), typeof(Popup), true);

    private static readonly List<Popup> _openPopups = new();

    private TaskCompletionSource<object?> _result;

    /// <summary>
    /// The popups shown and not yet closed, the topmost last.
    /// </summary>
    public static IReadOnlyList<Popup> OpenPopups
    {
        get
        {
            lock (_openPopups)
            {
                return _openPopups.ToList();
            }
        }
    }

    /// <summary>
    /// The colour behind the popup's content.
    /// </summary>
    public Color Color
    {
        get => (Color)GetValue(ColorProperty);
        set => SetValue(ColorProperty, value);
    }

    /// <summary>
    /// The size the popup asks for; a side of -1 is left to the content.
    /// </summary>
    public Size Size
    {
        get => (Size)GetValue(SizeProperty);
        set => SetValue(SizeProperty, value);
    }

    public bool CanBeDismissedByTappingOutsideOfPopup
    {
        get => (bool)GetValue(CanBeDismissedByTappingOutsideOfPopupProperty);
        set => SetValue(CanBeDismissedByTappingOutsideOfPopupProperty, value);
    }

    /// <summary>
    /// Closes the popup; the task of ShowPopupAsync completes with the result.
    /// </summary>
    public void Close(object? result = null)
    {
        lock (_openPopups)
        {
            _openPopups.Remove(this);
        }

        Parent = null;
        _result?.TrySetResult(result);
    }

    /// <summary>
    /// A tap outside the popup: closes it with no result where the popup allows it.
    /// </summary>
    public void TapOutside()
    {
        if (CanBeDismissedByTappingOutsideOfPopup)
        {
            Close();
        }
    }

    internal Task<object?> Open(Page page)
    {
        _result = new TaskCompletionSource<object?>();

        // Under the page, the popup finds the page's window, resources and ancestors.
        Parent = page;
        lock (_openPopups)
        {
            _openPopups.Add(this);
        }

        return _result.Task;
    }

    private static void OnSizeChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var popup = (Popup)bindable;
        var size = (Size)newValue;
        popup.WidthRequest = size.Width;
        popup.HeightRequest = size.Height;
    }
}

public static class PopupExtensions
{
    /// <summary>
    /// Shows the popup over the page; the task completes when the popup is closed, with the
    /// result given to Close (null when dismissed).
    /// </summary>
    public static Task<object?> ShowPopupAsync(this Page page, Popup popup) => popup.Open(page);
}

/// <summary>
/// A header that shows or hides its content when tapped.
/// </summary>
public class Expander : ContentView
{
    public static readonly BindableProperty HeaderProperty =
        BindableProperty.Create(nameof(Header), typeof(View), typeof(Expander), propertyChanged: OnHeaderChanged);

    public static new readonly BindableProperty ContentProperty =
        BindableProperty.Create(nameof(Content), typeof(View), typeof(Expander), propertyChanged: OnContentChanged);

    public static readonly BindableProperty IsExpandedProperty =
        BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(Expander), false, BindingMode.TwoWay, propertyChanged: OnIsExpandedChanged);

    private readonly VerticalStackLayout _layout = new();
    private readonly TapGestureRecognizer _headerTap = new();

    public Expander()
    {
        _headerTap.Tapped += (_, _) => IsExpanded = !IsExpanded;
        base.Content = _layout;
    }

    public event EventHandler<ExpandedChangedEventArgs> ExpandedChanged;

    public View Header
    {
        get => (View)GetValue(HeaderProperty);
        set => SetValue(HeaderProperty, value);
    }

    public new View Content
    {
        get => (View)GetValue(ContentProperty);
        set => SetValue(ContentProperty, value);
    }

    public bool IsExpanded
    {
        get => (bool)GetValue(IsExpandedProperty);
        set => SetValue(IsExpandedProperty, value);
    }

    private static void OnHeaderChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var expander = (Expander)bindable;
        if (oldValue is View oldHeader)
        {
            oldHeader.GestureRecognizers.Remove(expander._headerTap);
            expander._layout.Remove(oldHeader);
        }

        if (newValue is View header)
        {
            header.GestureRecognizers.Add(expander._headerTap);
            expander._layout.Insert(0, header);
        }
    }

    private static void OnContentChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var expander = (Expander)bindable;
        if (oldValue is View oldContent)
        {
            expander._layout.Remove(oldContent);
        }

        if (newValue is View content)
        {
            content.IsVisible = expander.IsExpanded;
            expander._layout.Add(content);
        }
    }

    private static void OnIsExpandedChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var expander = (Expander)bindable;
        var isExpanded = (bool)newValue;
        if (expander.Content is { } content)
        {
            content.IsVisible = isExpanded;
        }

        expander.ExpandedChanged?.Invoke(expander, new ExpandedChangedEventArgs(isExpanded));
    }
}
