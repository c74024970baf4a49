// Stand-in for CommunityToolkit.Maui (not served): the status bar and the soft keyboard, the
// device side of CommunityToolkit.Maui.Core.Platform. The status bar keeps the colour and style
// last set, for a run to read.
using CommunityToolkit.Maui.Core;

namespace CommunityToolkit.Maui.Core.Platform;

public static class StatusBar
{
    public static Color? Color { get; private set; }

    public static StatusBarStyle Style { get; private set; }

    public static void SetColor(Color? color) => Color = color;

    public static void SetStyle(StatusBarStyle style) => Style = style;
}

public static class KeyboardExtensions
{
    /// <summary>
    /// On this host the soft keyboard is up while a text input has focus: hiding it leaves the
    /// focus where it is and tells whether the keyboard was up for this input.
    /// </summary>
    public static Task<bool> HideKeyboardAsync(this ITextInput targetView, CancellationToken token = default)
    {
        token.ThrowIfCancellationRequested();
        return Task.FromResult(targetView is VisualElement { IsFocused: true });
    }
}
