// Stand-in for CommunityToolkit.Maui (not served): the shared types of CommunityToolkit.Maui.Core
// that the project's snackbar, status bar and contact list use.
using Font = Microsoft.Maui.Font;

namespace CommunityToolkit.Maui.Core;

/// <summary>
/// How the status bar draws its icons and text over its colour.
/// </summary>
public enum StatusBarStyle
{
    Default,
    LightContent,
    DarkContent
}

/// <summary>
/// The look of a snackbar and its action button.
/// </summary>
public class SnackbarOptions
{
    public Color BackgroundColor { get; set; }
    public Color TextColor { get; set; }
    public CornerRadius CornerRadius { get; set; }
    public Font Font { get; set; }
    public Color ActionButtonTextColor { get; set; }
    public Font ActionButtonFont { get; set; }
}

/// <summary>
/// A message shown at the bottom of the screen for a while, with an optional action.
/// </summary>
public interface ISnackbar
{
    string Text { get; }
    Action? Action { get; }
    string ActionButtonText { get; }
    TimeSpan Duration { get; }
    SnackbarOptions VisualOptions { get; }

    Task Show(CancellationToken token = default);
}

public class ExpandedChangedEventArgs : EventArgs
{
    public ExpandedChangedEventArgs(bool isExpanded) => IsExpanded = isExpanded;

    public bool IsExpanded { get; }
}
