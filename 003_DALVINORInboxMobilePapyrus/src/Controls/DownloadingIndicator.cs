/*
 * Draws a circular download indicator on a GraphicsView that serves as its own drawable. It shows
 * a filled cloud when a document needs updating, and an outlined ring with an animated progress
 * arc and a square centre mark while it updates. Bindable property changes go through
 * RequestRedraw, which animates the shared animationAngle field toward the angle for the current
 * Percentage and invalidates the view so that Draw runs again. A tap runs the bound TappedCommand
 * through the tap recognizer and also plays a short shrink-and-grow scale animation.
 */
using DALVINOR.Inbox.Mobile.Papyrus.Extensions;
using DALVINOR.Inbox.Mobile.Papyrus.Models;
using System.Windows.Input;

namespace DALVINOR.Inbox.Mobile.Papyrus.Controls;

public class DownloadingIndicator : GraphicsView, IDrawable
{
    /// <summary>
    /// Name the progress animation is registered under, so RequestRedraw can cancel a running
    /// animation before it starts the next one.
    /// </summary>
    private const string AnimationKey = nameof(AnimationKey);
    private const float CircleThickness = 2.0f;
    /// <summary>
    /// Current end angle of the progress arc in degrees. Draw reads it and the animation moves it.
    /// Its starting value of 90 equals the arc's start angle, so the arc starts empty.
    /// </summary>
    private float animationAngle = 90;
    private TapGestureRecognizer gestureRecognizer = null!;

    public static readonly BindableProperty PercentageProperty =
            BindableProperty.Create(nameof(Percentage),
        typeof(double),
        typeof(DownloadingIndicator), 0.0);

    public static readonly BindableProperty DocumentStateProperty =
        BindableProperty.Create(nameof(DocumentState),
        typeof(DocumentState),
        typeof(DownloadingIndicator), DocumentState.Ready);

    public static readonly BindableProperty TappedCommandProperty =
        BindableProperty.Create(nameof(TappedCommand),
        typeof(ICommand),
        typeof(DownloadingIndicator));

    public static readonly BindableProperty PrimaryColorProperty =
        BindableProperty.Create(nameof(PrimaryColor),
        typeof(Color),
        typeof(DownloadingIndicator), Colors.BlueViolet);

    public static readonly BindableProperty SecondaryColorProperty =
        BindableProperty.Create(nameof(SecondaryColor),
        typeof(Color),
        typeof(DownloadingIndicator), Colors.Gray);

    public double Percentage
    {
        get => (double)GetValue(PercentageProperty);
        set => SetValue(PercentageProperty, value);
    }

    public DocumentState DocumentState
    {
        get => (DocumentState)GetValue(DocumentStateProperty);
        set => SetValue(DocumentStateProperty, value);
    }

    public ICommand? TappedCommand
    {
        get => (ICommand?)GetValue(TappedCommandProperty);
        set => SetValue(TappedCommandProperty, value);
    }

    public Color PrimaryColor
    {
        get => (Color)GetValue(PrimaryColorProperty);
        set => SetValue(PrimaryColorProperty, value);
    }

    public Color SecondaryColor
    {
        get => (Color)GetValue(SecondaryColorProperty);
        set => SetValue(SecondaryColorProperty, value);
    }

    public DownloadingIndicator()
    {
        this.gestureRecognizer = new TapGestureRecognizer();
        GestureRecognizers.Add(gestureRecognizer);
        gestureRecognizer.Tapped += GestureRecognizer_Tapped;

        // The control draws itself, so every Invalidate call ends up in this class's Draw.
        Drawable = this;
    }

    protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);

        if (string.Equals(propertyName, PrimaryColorProperty.PropertyName))
            RequestRedraw();

        if (string.Equals(propertyName, SecondaryColorProperty.PropertyName))
            RequestRedraw();

        if (string.Equals(propertyName, PercentageProperty.PropertyName))
            RequestRedraw();

        if (string.Equals(propertyName, DocumentStateProperty.PropertyName))
            RequestRedraw();

        // The recognizer runs this command on each tap, while the Tapped handler itself only
        // animates.
        if (string.Equals(propertyName, TappedCommandProperty.PropertyName))
            this.gestureRecognizer.Command = TappedCommand;
    }

    /// <summary>
    /// This is async void because it is an event handler. The two scale steps run one after the
    /// other: the control shrinks to 70% over 80 ms with no easing, then grows back to full size
    /// over 80 ms with CubicInOut.
    /// </summary>
    private async void GestureRecognizer_Tapped(object? sender, TappedEventArgs e)
    {
        await PreAnimateAsync();
        await PostAnimateAsync();
    }

    public void Draw(ICanvas canvas, RectF dirtyRect)
    {
        canvas.Antialias = true;

        // Only these two states paint anything. For any other state, including the default Ready,
        // the canvas is left blank.
        switch (DocumentState)
        {
            case DocumentState.RequiresUpdate:
                DrawCloudIcon(canvas, dirtyRect);
                break;

            case DocumentState.Updating:
                // Draw circle outline
                canvas.FillColor = SecondaryColor;
                canvas.StrokeColor = SecondaryColor;
                canvas.StrokeSize = CircleThickness;
                canvas.DrawCircle(dirtyRect.Center, (dirtyRect.Width / 2) - CircleThickness);

                // Draw progress circle part
                canvas.FillColor = PrimaryColor;
                canvas.StrokeColor = PrimaryColor;
                // The arc rectangle is shrunk by the stroke width on each side, so the arc lies on
                // the outline circle of radius Width/2 - 2. The arc runs clockwise from 90 degrees
                // to animationAngle.
                canvas.DrawArc(dirtyRect.Inflate(-CircleThickness, -CircleThickness), 90, animationAngle, true, animationAngle >= 360);

                // Draw rectangle stop button
                canvas.FillRectangle(dirtyRect.CropToSize(dirtyRect.Width / 4.0));
                break;
        }
    }

    private void DrawCloudIcon(ICanvas canvas, RectF dirtyRect)
    {
        canvas.FillColor = PrimaryColor;

        //cloud coordinates size is 22 width x 16 height
        var drawingRect = dirtyRect.CropToSize(Math.Round(dirtyRect.Width * 0.91666), Math.Round(dirtyRect.Height * 0.66666));

        using var path = new PathF();
        string svgCloudPath = "M 5,5 16 C 3,98333 16 2,6875 15,475 1,6125 14,425 C 0,5375 13,375 0 12,0916 0 10,575 C 0 9,27498 0,391667 8,11664 1,175 7,09998 C 1,95833 6,08331 2,98333 5,43331 4,25 5,14998 C 4,53333 3,94998 5,24167 2,80831 6,375 1,72498 C 7,50833 0,641642 8,71667 0,0999756 10 0,0999756 C 10,55 0,0999756 11,0208 0,295809 11,4125 0,687476 C 11,8042 1,07914 12 1,54998 12 2,09998 V 8,14998 L 12,9 7,27498 C 13,0833 7,09164 13,3125 6,99998 13,5875 6,99998 C 13,8625 6,99998 14,1 7,09998 14,3 7,29998 C 14,4833 7,48331 14,575 7,71664 14,575 7,99998 C 14,575 8,28331 14,4833 8,51664 14,3 8,69998 L 11,7 11,3 C 11,6 11,4 11,4917 11,4708 11,375 11,5125 C 11,2583 11,5541 11,1333 11,575 11 11,575 C 10,8667 11,575 10,7417 11,5541 10,625 11,5125 C 10,5083 11,4708 10,4 11,4 10,3 11,3 L 7,7 8,69998 C 7,51667 8,51664 7,42083 8,28748 7,4125 8,01248 C 7,40417 7,73748 7,5 7,49998 7,7 7,29998 C 7,88333 7,11664 8,1125 7,02081 8,3875 7,01248 C 8,6625 7,00414 8,9 7,09164 9,1 7,27498 L 10 8,14998 V 2,09998 C 8,73333 2,33331 7,75 2,94581 7,05 3,93748 C 6,35 4,92914 6 5,94998 6 6,99998 H 5,5 C 4,53333 6,99998 3,70833 7,34164 3,025 8,02498 C 2,34167 8,70831 2 9,53331 2 10,5 C 2 11,4666 2,34167 12,2916 3,025 12,975 C 3,70833 13,6583 4,53333 14 5,5 14 H 17,5 C 18,2 14 18,7917 13,7583 19,275 13,275 C 19,7583 12,7916 20 12,2 20 11,5 C 20 10,8 19,7583 10,2083 19,275 9,72498 C 18,7917 9,24164 18,2 8,99998 17,5 8,99998 H 16 V 6,99998 C 16 6,19998 15,8167 5,45414 15,45 4,76248 C 15,0833 4,07081 14,6 3,48331 14 2,99998 V 0,674976 C 15,2333 1,25831 16,2083 2,12081 16,925 3,26248 C 17,6417 4,40414 18 5,64998 18 6,99998 C 19,15 7,13331 20,1042 7,62914 20,8625 8,48748 C 21,6208 9,34581 22 10,35 22 11,5 C 22 12,75 21,5625 13,8125 20,6875 14,6875 C 19,8125 15,5625 18,75 16 17,5 16 H 5,5 Z";

        // ParseSvg receives the cropped target rectangle together with the 22 by 16 design size of
        // the path data.
        path.ParseSvg(drawingRect, svgCloudPath, new SizeF(22.0f, 16.0f));
        canvas.FillPath(path);
    }

    private void RequestRedraw()
    {
        // Cancels any animation still running, so a new target angle never competes with an older
        // one.
        this.AbortAnimation(AnimationKey);

        if (DocumentState == DocumentState.Updating)
        {
            // Specify the total degrees to draw starting at the 12 o'clock
            // position.
            double endAngle = -((Percentage * 3.6) - 90);

            // Animate
            this.Animate(AnimationKey, new Action<double>((x) =>
            {
                animationAngle = (float)x;
                this.Invalidate();
            }), animationAngle, endAngle, length: 250, easing: null);
        }

        // Also redraws immediately, which refreshes the canvas for states that have no animation,
        // such as a switch to RequiresUpdate.
        this.Invalidate();
    }

    private async Task PreAnimateAsync()
    {
        await this.ScaleTo(0.7, length: 80, null);
    }

    private async Task PostAnimateAsync()
    {
        await this.ScaleTo(1, length: 80, Easing.CubicInOut);
    }
}
