/*
 * Draws a checkbox itself on a graphics canvas instead of using a native control. A tap flips
 * IsChecked, and the IsChecked change callback then raises CheckedChanged, runs
 * CheckedChangedCommand, updates the visual state and plays a shrink-and-restore scale animation
 * with a redraw between the two halves. Color changes only request a redraw. Draw centers an
 * 18-unit square inside the requested size and strokes its outline. When checked, it also fills
 * the square and a check shape placed by fractions of that square.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using System.Windows.Input;

namespace DALVINOR.Inbox.Mobile.Papyrus.Controls
{
    public class DALVINORCheckBox : GraphicsView, IDrawable
    {
        private const float DEFAULT_SIZE = 18f;
        private const float DEFAULT_OUTLINE_WIDTH = 2f;
        private const float DEFAULT_CORNER_RADIUS = 2f;

        private readonly TapGestureRecognizer _tapGesture = new TapGestureRecognizer();
        /// <summary>
        /// The control is its own drawable, so Draw below renders it. The tap recognizer is the
        /// only place where user input toggles the value.
        /// </summary>
        public DALVINORCheckBox()
        {
            Drawable = this;
            _tapGesture.Tapped += OnTapped;
            GestureRecognizers.Add(_tapGesture);
        }
        /// <summary>
        /// The binding is two-way by default, so a tap that flips IsChecked writes back to a bound
        /// source. The callback runs only when the value actually changes, so setting the same
        /// value again raises nothing.
        /// </summary>
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(
            nameof(IsChecked),
            typeof(bool),
            typeof(DALVINORCheckBox),
            false,
            BindingMode.TwoWay,
            propertyChanged: OnCheckedChanged);
        public static readonly BindableProperty CheckedChangedCommandProperty = BindableProperty.Create(
        nameof(CheckedChangedCommand),
        typeof(ICommand),
        typeof(DALVINORCheckBox),
        default(ICommand),
        BindingMode.OneWay);
        public bool HasCheckAnimation
        {
            get => (bool)GetValue(HasCheckAnimationProperty);
            set => SetValue(HasCheckAnimationProperty, value);
        }
        public static readonly BindableProperty CheckColorProperty = BindableProperty.Create(
            nameof(CheckColor),
            typeof(Color),
            typeof(DALVINORCheckBox),
            Colors.Black,
            BindingMode.OneWay,
            propertyChanged: OnColorsChanged);
        public Color OutlineColor
        {
            get => (Color)GetValue(OutlineColorProperty);
            set => SetValue(OutlineColorProperty, value);
        }

        public Color FillColor
        {
            get => (Color)GetValue(FillColorProperty);
            set => SetValue(FillColorProperty, value);
        }
     
        public Color CheckColor
        {
            get => (Color)GetValue(CheckColorProperty);
            set => SetValue(CheckColorProperty, value);
        }

        public static readonly BindableProperty FillColorProperty = BindableProperty.Create(
        nameof(FillColor),
        typeof(Color),
        typeof(DALVINORCheckBox),
        Colors.Blue,
        BindingMode.OneWay,
        propertyChanged: OnColorsChanged);

        public static readonly BindableProperty OutlineColorProperty = BindableProperty.Create(
        nameof(OutlineColor),
        typeof(Color),
        typeof(DALVINORCheckBox),
        Colors.Black,
        BindingMode.OneWay,
        propertyChanged: OnColorsChanged);

        public static readonly BindableProperty HasCheckAnimationProperty = BindableProperty.Create(
        nameof(HasCheckAnimation),
        typeof(bool),
        typeof(DALVINORCheckBox),
        true,
        BindingMode.OneWay);

        public static readonly BindableProperty TappedCommandProperty = BindableProperty.Create(
        nameof(TappedCommand),
        typeof(ICommand),
        typeof(DALVINORCheckBox),
        default(ICommand),
        BindingMode.OneWay);

        public event EventHandler<CheckedChangedEventArgs> CheckedChanged;
        public ICommand CheckedChangedCommand
        {
            get => (ICommand)GetValue(CheckedChangedCommandProperty);
            set => SetValue(CheckedChangedCommandProperty, value);
        }

        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }
        public ICommand TappedCommand
        {
            get => (ICommand)GetValue(TappedCommandProperty);
            set => SetValue(TappedCommandProperty, value);
        }
        /// <summary>
        /// The event and command run before the animation starts. Handlers see the new value while
        /// the old drawing is still on screen, because the redraw waits for the first half of the
        /// animation.
        /// </summary>
        protected static async void OnCheckedChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is DALVINORCheckBox checkBox)
            {
                checkBox.CheckedChanged?.Invoke(checkBox, new CheckedChangedEventArgs((bool)newValue));
                checkBox.CheckedChangedCommand?.Execute(newValue); // Execute CheckedChangedCommand
                checkBox.ChangeVisualState();
                // Before the control is loaded this does nothing, not even a redraw; the first
                // draw after loading reads IsChecked directly.
                await checkBox.ToggleAnimationAsync();
            }
        }
        private static void OnColorsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is DALVINORCheckBox checkBox)
            {
                checkBox.Invalidate();
            }
        }

        private void OnTapped(object sender, EventArgs e)
        {
            // Setting IsChecked goes through OnCheckedChanged first, so CheckedChanged and
            // CheckedChangedCommand run before TappedCommand. TappedCommand receives the already
            // flipped value: tapping an unchecked box passes true to both commands.
            IsChecked = !IsChecked;
            TappedCommand?.Execute(IsChecked); // Execute TappedCommand
        }

        private async Task ToggleAnimationAsync()
        {
            if (!IsLoaded)
            {
                return;
            }

            await PreAnimateAsync();
            // The new state is drawn while the control is shrunk to 0.7, and it then grows back to
            // 1, each step taking 80 ms. With HasCheckAnimation false, both awaits finish at once
            // and only the redraw remains.
            Invalidate();
            await PostAnimateAsync();
        }

        private async Task PreAnimateAsync()
        {
            if (HasCheckAnimation)
            {
                await this.ScaleTo(0.7, length: 80);
            }
        }

        private async Task PostAnimateAsync()
        {
            if (HasCheckAnimation)
            {
                await this.ScaleTo(1, length: 80, Easing.CubicInOut);
            }
        }

        protected override void ChangeVisualState()
        {
            // The "IsChecked" state is used only while enabled; a disabled or unchecked control
            // falls back to the base states.
            if (IsEnabled && IsChecked)
            {
                VisualStateManager.GoToState(this, "IsChecked");
            }
            else
            {
                base.ChangeVisualState();
            }
        }

        public void Draw(ICanvas canvas, RectF dirtyRect)
        {
            // Negative half-differences shrink the rect to an 18x18 square centered in the
            // control. With WidthRequest and HeightRequest of 30, each side moves in by (30-18)/2
            // = 6. This uses the requested size, not the laid-out size.
            dirtyRect = dirtyRect.Inflate((float)(WidthRequest - DEFAULT_SIZE) / -2f, (float)(HeightRequest - DEFAULT_SIZE) / -2f);

            DrawOutline(canvas, dirtyRect);

            if (IsChecked)
            {
                DrawCheck(canvas, dirtyRect);
            }
        }

        private void DrawCheck(ICanvas canvas, RectF dirtyRect)
        {
            // The fill covers the whole square and is drawn after the outline, so a checked box
            // shows the fill over the inset outline.
            canvas.FillColor = FillColor;
            canvas.StrokeLineJoin = LineJoin.Round;
            canvas.FillRoundedRectangle(dirtyRect, DEFAULT_CORNER_RADIUS);
            // The check is a closed six-point polygon filled in CheckColor, with each point given
            // as a fraction of the square. In an 18-unit square the first point sits at about
            // (7.0, 13.4) from the square's top-left.
            using (var path = new PathF())
            {
                path.MoveTo(GetXPoint(0.388f, dirtyRect), GetYPoint(0.744f, dirtyRect));
                path.LineTo(GetXPoint(0.166f, dirtyRect), GetYPoint(0.522f, dirtyRect));
                path.LineTo(GetXPoint(0.244f, dirtyRect), GetYPoint(0.444f, dirtyRect));
                path.LineTo(GetXPoint(0.388f, dirtyRect), GetYPoint(0.588f, dirtyRect));
                path.LineTo(GetXPoint(0.755f, dirtyRect), GetYPoint(0.222f, dirtyRect));
                path.LineTo(GetXPoint(0.833f, dirtyRect), GetYPoint(0.3f, dirtyRect));
                path.LineTo(GetXPoint(0.388f, dirtyRect), GetYPoint(0.744f, dirtyRect));

                canvas.FillColor = CheckColor;
                canvas.StrokeLineCap = LineCap.Butt;
                canvas.FillPath(path);
            }
        }

        private static float GetXPoint(float ratio, RectF rect)
        {
            // Maps a 0-to-1 ratio to an absolute x inside rect, so the shape scales with the
            // square and follows its offset.
            return (ratio * rect.Width) + rect.Left;
        }

        private static float GetYPoint(float ratio, RectF rect)
        {
            return (ratio * rect.Height) + rect.Top;
        }

        private void DrawOutline(ICanvas canvas, RectF dirtyRect)
        {
            canvas.StrokeColor = OutlineColor;
            canvas.StrokeSize = DEFAULT_OUTLINE_WIDTH;
            canvas.Antialias = true;
            // The outline rect is inset by the stroke width on each side, so an 18x18 square
            // becomes 14x14. The 2-unit stroke, centered on that edge, stays inside the square.
            canvas.DrawRoundedRectangle(dirtyRect.Inflate(-DEFAULT_OUTLINE_WIDTH, -DEFAULT_OUTLINE_WIDTH), DEFAULT_CORNER_RADIUS);
        }
    }
}
