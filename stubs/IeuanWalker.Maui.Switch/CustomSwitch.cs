// Stand-in for IeuanWalker.Maui.Switch (not served): the switch with a knob that the project's
// popup pages use, written from their XAML and handlers. A tap toggles it; a pan drags the knob
// and toggles it when let go past half way.
using System.Windows.Input;
using IeuanWalker.Maui.Switch.Events;
using Microsoft.Maui.Controls.Shapes;

namespace IeuanWalker.Maui.Switch;

/// <summary>
/// How far the knob travels: to the switch's boundary, or until its centre is on the boundary.
/// </summary>
public enum KnobLimit
{
    Boundary,
    Centre
}

/// <summary>
/// A track (this border) with a knob that sits at the start when off and at the end when on.
/// </summary>
public class CustomSwitch : Border
{
    public static readonly BindableProperty IsToggledProperty =
        BindableProperty.Create(nameof(IsToggled), typeof(bool), typeof(CustomSwitch), false, BindingMode.TwoWay, propertyChanged: OnIsToggledChanged);

    public static readonly BindableProperty ToggledCommandProperty =
        BindableProperty.Create(nameof(ToggledCommand), typeof(ICommand), typeof(CustomSwitch));

    public static readonly BindableProperty KnobBackgroundColorProperty =
        BindableProperty.Create(nameof(KnobBackgroundColor), typeof(Color), typeof(CustomSwitch), Colors.White, propertyChanged: OnKnobChanged);

    public static readonly BindableProperty KnobStrokeProperty =
        BindableProperty.Create(nameof(KnobStroke), typeof(Brush), typeof(CustomSwitch), propertyChanged: OnKnobChanged);

    public static readonly BindableProperty KnobStrokeThicknessProperty =
        BindableProperty.Create(nameof(KnobStrokeThickness), typeof(double), typeof(CustomSwitch), 0d, propertyChanged: OnKnobChanged);

    public static readonly BindableProperty KnobStrokeShapeProperty =
        BindableProperty.Create(nameof(KnobStrokeShape), typeof(IShape), typeof(CustomSwitch), propertyChanged: OnKnobChanged);

    public static readonly BindableProperty KnobWidthProperty =
        BindableProperty.Create(nameof(KnobWidth), typeof(double), typeof(CustomSwitch), -1d, propertyChanged: OnKnobChanged);

    public static readonly BindableProperty KnobHeightProperty =
        BindableProperty.Create(nameof(KnobHeight), typeof(double), typeof(CustomSwitch), -1d, propertyChanged: OnKnobChanged);

    public static readonly BindableProperty HorizontalKnobMarginProperty =
        BindableProperty.Create(nameof(HorizontalKnobMargin), typeof(double), typeof(CustomSwitch), 0d, propertyChanged: OnKnobChanged);

    public static readonly BindableProperty KnobLimitProperty =
        BindableProperty.Create(nameof(KnobLimit), typeof(KnobLimit), typeof(CustomSwitch), KnobLimit.Boundary, propertyChanged: OnKnobChanged);

    private readonly Border _knob = new() { HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center };

    /// <summary>
    /// How far (0-100) the current pan has dragged the knob toward the other state.
    /// </summary>
    private double _panPercentage;

    public CustomSwitch()
    {
        Content = _knob;
        UpdateKnob();
        SizeChanged += (_, _) => UpdateKnob();

        var tap = new TapGestureRecognizer();
        tap.Tapped += (_, _) => IsToggled = !IsToggled;
        GestureRecognizers.Add(tap);

        var pan = new PanGestureRecognizer();
        pan.PanUpdated += OnPanUpdated;
        GestureRecognizers.Add(pan);
    }

    public event EventHandler<ToggledEventArgs> Toggled;

    /// <summary>
    /// Raised as the knob moves: IsToggled is the state it moves from, Percentage (0-100) how far
    /// it has gone toward the other state. A settled knob gives 0.
    /// </summary>
    public event Action<CustomSwitch, SwitchPanUpdatedEventArgs> SwitchPanUpdate;

    public bool IsToggled
    {
        get => (bool)GetValue(IsToggledProperty);
        set => SetValue(IsToggledProperty, value);
    }

    public ICommand ToggledCommand
    {
        get => (ICommand)GetValue(ToggledCommandProperty);
        set => SetValue(ToggledCommandProperty, value);
    }

    public Color KnobBackgroundColor
    {
        get => (Color)GetValue(KnobBackgroundColorProperty);
        set => SetValue(KnobBackgroundColorProperty, value);
    }

    public Brush KnobStroke
    {
        get => (Brush)GetValue(KnobStrokeProperty);
        set => SetValue(KnobStrokeProperty, value);
    }

    public double KnobStrokeThickness
    {
        get => (double)GetValue(KnobStrokeThicknessProperty);
        set => SetValue(KnobStrokeThicknessProperty, value);
    }

    public IShape KnobStrokeShape
    {
        get => (IShape)GetValue(KnobStrokeShapeProperty);
        set => SetValue(KnobStrokeShapeProperty, value);
    }

    public double KnobWidth
    {
        get => (double)GetValue(KnobWidthProperty);
        set => SetValue(KnobWidthProperty, value);
    }

    public double KnobHeight
    {
        get => (double)GetValue(KnobHeightProperty);
        set => SetValue(KnobHeightProperty, value);
    }

    public double HorizontalKnobMargin
    {
        get => (double)GetValue(HorizontalKnobMarginProperty);
        set => SetValue(HorizontalKnobMarginProperty, value);
    }

    public KnobLimit KnobLimit
    {
        get => (KnobLimit)GetValue(KnobLimitProperty);
        set => SetValue(KnobLimitProperty, value);
    }

    private double KnobStart => KnobLimit == KnobLimit.Centre ? -Math.Max(KnobWidth, 0) / 2 : 0;

    private double KnobTravel
    {
        get
        {
            var width = Width > 0 ? Width : WidthRequest;
            var travel = width - 2 * HorizontalKnobMargin;
            return KnobLimit == KnobLimit.Centre ? travel : travel - Math.Max(KnobWidth, 0);
        }
    }

    private static void OnIsToggledChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var customSwitch = (CustomSwitch)bindable;
        var isToggled = (bool)newValue;

        customSwitch.UpdateKnob();
        customSwitch.SwitchPanUpdate?.Invoke(customSwitch, new SwitchPanUpdatedEventArgs(isToggled, 0));
        customSwitch.Toggled?.Invoke(customSwitch, new ToggledEventArgs(isToggled));
        if (customSwitch.ToggledCommand?.CanExecute(null) == true)
        {
            customSwitch.ToggledCommand.Execute(null);
        }
    }

    private static void OnKnobChanged(BindableObject bindable, object oldValue, object newValue) =>
        ((CustomSwitch)bindable).UpdateKnob();

    /// <summary>
    /// Puts the knob's look and its place for the current state.
    /// </summary>
    private void UpdateKnob()
    {
        _knob.BackgroundColor = KnobBackgroundColor;
        _knob.Stroke = KnobStroke;
        _knob.StrokeThickness = KnobStrokeThickness;
        _knob.StrokeShape = KnobStrokeShape;
        _knob.WidthRequest = KnobWidth;
        _knob.HeightRequest = KnobHeight;
        _knob.Margin = new Thickness(HorizontalKnobMargin, 0);
        _knob.TranslationX = KnobStart + (IsToggled ? Math.Max(KnobTravel, 0) : 0);
    }

    private void OnPanUpdated(object? sender, PanUpdatedEventArgs e)
    {
        switch (e.StatusType)
        {
            case GestureStatus.Running:
                var travel = Math.Max(KnobTravel, 0);
                // Toward the other state: right when off, left when on.
                var moved = IsToggled ? -e.TotalX : e.TotalX;
                _panPercentage = travel > 0 ? Math.Clamp(moved / travel * 100, 0, 100) : 0;
                var offset = travel * _panPercentage / 100;
                _knob.TranslationX = KnobStart + (IsToggled ? travel - offset : offset);
                SwitchPanUpdate?.Invoke(this, new SwitchPanUpdatedEventArgs(IsToggled, _panPercentage));
                break;

            case GestureStatus.Completed:
            case GestureStatus.Canceled:
                var toggle = e.StatusType == GestureStatus.Completed && _panPercentage >= 50;
                _panPercentage = 0;
                if (toggle)
                {
                    IsToggled = !IsToggled;
                }
                else
                {
                    UpdateKnob();
                    SwitchPanUpdate?.Invoke(this, new SwitchPanUpdatedEventArgs(IsToggled, 0));
                }

                break;
        }
    }
}
