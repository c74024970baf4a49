/*
 * An Entry for Android that draws its own border, padding, height and cursor colour on the native
 * view. The first instance appends one action to the shared EntryHandler mapper. That action
 * styles each TextInput from its bindable properties, then subscribes it once to touch messages
 * and to its own property changes, which restyle the connected native view. Sizes in
 * device-independent units are multiplied by the display density to get pixels.
 */
using Android.Views;
using AndroidX.AppCompat.Widget;
using DALVINOR.Inbox.Mobile.Papyrus.Platforms.Android.Extensions;
using CommunityToolkit.Maui.Core.Platform;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Handlers;

using Color = Microsoft.Maui.Graphics.Color;
using Gravity = Android.Views.GravityFlags;
using ColorExtensions = Microsoft.Maui.Controls.Compatibility.Platform.Android.ColorExtensions;

namespace DALVINOR.Inbox.Mobile.Papyrus.Controls;

public class TextInput : Entry
{
    #region Bindable Properties
    public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(TextInput), defaultBindingMode: BindingMode.TwoWay);

    /// <summary>
    /// Border width 2 and radius 5 are device-independent units, scaled by density when drawn.
    /// </summary>
    public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create(nameof(BorderWidth), typeof(int), typeof(TextInput), 2, BindingMode.TwoWay);

    public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(TextInput), Colors.Gray, BindingMode.TwoWay);

    public static readonly BindableProperty BorderRadiusProperty = BindableProperty.Create(nameof(BorderRadius), typeof(int), typeof(TextInput), 5, BindingMode.TwoWay);

    public static readonly BindableProperty CursorColorProperty = BindableProperty.Create(nameof(CursorColor), typeof(Color), typeof(TextInput), Colors.Gray, BindingMode.TwoWay);
    #endregion

    /// <summary>
    /// Read once at construction; for example, density 2.75 turns BorderWidth 2 into a (int)5.5 = 5
    /// pixel stroke.
    /// </summary>
    private readonly double _density = DeviceDisplay.MainDisplayInfo.Density;
    private bool _isSubscribed = false;
    /// <summary>
    /// The mapping below is appended once and serves every TextInput.
    /// </summary>
    private static bool _isMapped = false;

    public TextInput()
    {
        // Every constructor call reaches UpdateHandler, but only the first call appends the
        // mapping.
        UpdateHandler();
    }

    internal void UpdateHandler()
    {
        // AppendToMapping changes the global EntryHandler mapper, so the action runs for every
        // Entry. It is appended once, and the type check narrows the styling to TextInput views,
        // each styled from its own properties.
        if (_isMapped)
            return;
        _isMapped = true;
        // Appended actions run after the mapper's existing Entry mapping, so the drawable set by
        // SetBorder replaces the native background.
        EntryHandler.Mapper.AppendToMapping("TextInput", (handler, view) =>
        {
            if (view is TextInput element)
            {
                // Each setter reads the element's current property values, so values set before
                // the handler connected are applied here.
                element.SetHeight(handler);
                element.SetBorder(handler);
                element.SetPadding(handler);
                element.SetCursorColor(handler);

                // The flag keeps each input from registering for touch messages, and from adding
                // its change handler, more than once when the mapping runs repeatedly.
                if (!element._isSubscribed)
                {
                    // The messenger holds the input weakly, so a collected input stops receiving
                    // messages without unregistering.
                    WeakReferenceMessenger.Default.Register<MotionEvent>(element, element.OnTouched);
                    element._isSubscribed = true;

                    // The handler styles whichever native view the input is connected to.
                    element.PropertyChanged += (s, e) =>
                    {
                        // Changes made while the input is disconnected are dropped here; the
                        // mapping pass on the next connection applies the current values.
                        if (element.Handler is not IEntryHandler current)
                            return;

                        if (e.PropertyName == nameof(HeightRequest))
                            element.SetHeight(current);

                        // BackgroundColor is grouped with the border because one GradientDrawable
                        // carries both fill and stroke, so a change to any of these rebuilds it.
                        if (e.PropertyName == nameof(BorderWidth) ||
                            e.PropertyName == nameof(BorderColor) ||
                            e.PropertyName == nameof(BorderRadius) ||
                            e.PropertyName == nameof(BackgroundColor))
                            element.SetBorder(current);

                        if (e.PropertyName == nameof(Padding))
                            element.SetPadding(current);

                        if (e.PropertyName == nameof(CursorColor))
                            element.SetCursorColor(current);
                    };
                }
            }
        });
    }

    private void SetPadding (IEntryHandler handler)
    {
        // Requires an AppCompatEditText native view. Example: Left 10 at density 2.625 gives
        // (int)26.25 = 26 pixels.
        var nPadding = this.Padding;
        (handler.PlatformView as AndroidX.AppCompat.Widget.AppCompatEditText)!.SetPadding(
            (int)(nPadding.Left * _density),
            (int)(nPadding.Top * _density),
            (int)(nPadding.Right * _density),
            (int)(nPadding.Bottom * _density));
    }

    private void SetBorder (IEntryHandler handler)
    {
        // A fresh drawable is built on each call, filled from BackgroundColor or transparent when
        // that is null; BorderRadius 5 at density 3 gives 15-pixel corners.
        var nBackground = new Android.Graphics.Drawables.GradientDrawable();

        nBackground.SetCornerRadius((float)(BorderRadius * _density));
        nBackground.SetColor(ColorExtensions.ToAndroid(base.BackgroundColor ?? Colors.Transparent));
        nBackground.SetStroke((int)(BorderWidth * _density), ColorExtensions.ToAndroid(BorderColor ?? Colors.Transparent));

        (handler.PlatformView as Android.Views.View)!.Background = nBackground;
    }

    /// <summary>
    /// Height follows HeightRequest scaled to pixels; without a request (the default of -1) the
    /// native height stays.
    /// </summary>
    private void SetHeight(IEntryHandler handler)
    {
        // Example: HeightRequest 40 at density 2.5 makes the TextView 100 pixels tall.
        if (base.HeightRequest < 0)
            return;
        (handler.PlatformView as Android.Widget.TextView)!.SetHeight((int)(base.HeightRequest * _density));
    }

    /// <summary>
    /// Tints the view's existing cursor drawable in place; TextCursorDrawable is available from
    /// Android API 29.
    /// </summary>
    private void SetCursorColor (IEntryHandler handler)
    {
        (handler.PlatformView as Android.Widget.TextView)!.TextCursorDrawable!.SetTint(ColorExtensions.ToAndroid(CursorColor));
    }

    /// <summary>
    /// Every subscribed input receives each MotionEvent sent on the default messenger and tests it
    /// against its own view.
    /// </summary>
    private async void OnTouched (object sender, MotionEvent args)
    {
        // A disconnected input (no Handler) and views that are not AppCompatEditText are
        // skipped.
        if ((Handler?.PlatformView as AppCompatEditText is {} plView)
            && !plView.DidTouchInside(args))
        {
            // Runs only when DidTouchInside returns false for the event.
            await this.HideKeyboardAsync(CancellationToken.None);
        }
    }

    /// <summary>
    /// Setting a wrapper raises PropertyChanged with its name, which the mapped handler matches
    /// with nameof.
    /// </summary>
    public Thickness Padding
    {
        set => SetValue(TextInput.PaddingProperty, value);
        get => (Thickness)GetValue(TextInput.PaddingProperty);
    }
    public int BorderWidth
    {
        set => SetValue(TextInput.BorderWidthProperty, value);
        get => (int)GetValue(TextInput.BorderWidthProperty);
    }
    public Color BorderColor
    {
        set => SetValue(TextInput.BorderColorProperty, value);
        get => (Color)GetValue(TextInput.BorderColorProperty);
    }
    public int BorderRadius
    {
        set => SetValue(TextInput.BorderRadiusProperty, value);
        get => (int)GetValue(TextInput.BorderRadiusProperty);
    }
    public Color CursorColor
    {
        set => SetValue(TextInput.CursorColorProperty, value);
        get => (Color)GetValue(TextInput.CursorColorProperty);
    }
}
