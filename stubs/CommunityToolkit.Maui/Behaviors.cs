// Stand-in for CommunityToolkit.Maui (not served): the behaviors the project's pages and XAML
// attach, with the properties they set.
using CommunityToolkit.Maui.Core.Platform;

namespace CommunityToolkit.Maui.Behaviors;

/// <summary>
/// Gives the status bar its colour while attached to a page.
/// </summary>
public class StatusBarBehavior : Behavior<Page>
{
    public static readonly BindableProperty StatusBarColorProperty =
        BindableProperty.Create(nameof(StatusBarColor), typeof(Color), typeof(StatusBarBehavior), Colors.Black, propertyChanged: OnStatusBarColorChanged);

    private Page? _page;

    public Color StatusBarColor
    {
        get => (Color)GetValue(StatusBarColorProperty);
        set => SetValue(StatusBarColorProperty, value);
    }

    protected override void OnAttachedTo(Page bindable)
    {
        base.OnAttachedTo(bindable);
        _page = bindable;
        StatusBar.SetColor(StatusBarColor);
    }

    protected override void OnDetachingFrom(Page bindable)
    {
        _page = null;
        base.OnDetachingFrom(bindable);
    }

    private static void OnStatusBarColorChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (((StatusBarBehavior)bindable)._page is not null)
        {
            StatusBar.SetColor((Color)newValue);
        }
    }
}

/// <summary>
/// Tints an icon with one colour. The tint is drawn by the device; this host keeps the colour.
/// </summary>
public class IconTintColorBehavior : Behavior<View>
{
    public static readonly BindableProperty TintColorProperty =
        BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(IconTintColorBehavior));

    public Color? TintColor
    {
        get => (Color?)GetValue(TintColorProperty);
        set => SetValue(TintColorProperty, value);
    }
}

/// <summary>
/// While the view is pressed it takes the pressed opacity and scale, and gets its own back when
/// released.
/// </summary>
public class TouchBehavior : Behavior<View>
{
    public static readonly BindableProperty DefaultAnimationDurationProperty =
        BindableProperty.Create(nameof(DefaultAnimationDuration), typeof(int), typeof(TouchBehavior), 0);

    public static readonly BindableProperty DefaultAnimationEasingProperty =
        BindableProperty.Create(nameof(DefaultAnimationEasing), typeof(Easing), typeof(TouchBehavior), Easing.Linear);

    public static readonly BindableProperty PressedOpacityProperty =
        BindableProperty.Create(nameof(PressedOpacity), typeof(double), typeof(TouchBehavior), 1d);

    public static readonly BindableProperty PressedScaleProperty =
        BindableProperty.Create(nameof(PressedScale), typeof(double), typeof(TouchBehavior), 1d);

    /// <summary>
    /// The stub only fades and scales the view while a pointer is down, sensed by this pointer
    /// gesture recognizer; the toolkit's TouchBehavior also runs a command on tap and handles long
    /// presses, which this stub leaves out.
    /// </summary>
    private readonly PointerGestureRecognizer _pointer = new();
    private View? _view;
    private double _opacity;
    private double _scale;
    private bool _isPressed;

    public TouchBehavior()
    {
        _pointer.PointerPressed += OnPressed;
        _pointer.PointerReleased += OnReleased;
        _pointer.PointerExited += OnReleased;
    }

    public int DefaultAnimationDuration
    {
        get => (int)GetValue(DefaultAnimationDurationProperty);
        set => SetValue(DefaultAnimationDurationProperty, value);
    }

    public Easing DefaultAnimationEasing
    {
        get => (Easing)GetValue(DefaultAnimationEasingProperty);
        set => SetValue(DefaultAnimationEasingProperty, value);
    }

    public double PressedOpacity
    {
        get => (double)GetValue(PressedOpacityProperty);
        set => SetValue(PressedOpacityProperty, value);
    }

    public double PressedScale
    {
        get => (double)GetValue(PressedScaleProperty);
        set => SetValue(PressedScaleProperty, value);
    }

    protected override void OnAttachedTo(View bindable)
    {
        base.OnAttachedTo(bindable);
        _view = bindable;
        bindable.GestureRecognizers.Add(_pointer);
    }

    protected override void OnDetachingFrom(View bindable)
    {
        bindable.GestureRecognizers.Remove(_pointer);
        _view = null;
        base.OnDetachingFrom(bindable);
    }

    private async void OnPressed(object? sender, PointerEventArgs e)
    {
        if (_view is null || _isPressed)
        {
            return;
        }

        _isPressed = true;
        _opacity = _view.Opacity;
        _scale = _view.Scale;
        await AnimateAsync(_view, PressedOpacity, PressedScale);
    }

    private async void OnReleased(object? sender, PointerEventArgs e)
    {
        if (_view is null || !_isPressed)
        {
            return;
        }

        _isPressed = false;
        await AnimateAsync(_view, _opacity, _scale);
    }

    private Task AnimateAsync(View view, double opacity, double scale)
    {
        // Without a platform view there is nothing to animate: the values are set at once.
        if (view.Handler is null)
        {
            view.Opacity = opacity;
            view.Scale = scale;
            return Task.CompletedTask;
        }

        var length = (uint)Math.Max(DefaultAnimationDuration, 0);
        return Task.WhenAll(
            view.FadeToAsync(opacity, length, DefaultAnimationEasing),
            view.ScaleToAsync(scale, length, DefaultAnimationEasing));
    }
}
