// Stand-in for CommunityToolkit.Maui (not served): Snackbar. What is shown is kept in Shown, in
// order, for a run to read; tapping the action is calling Action.
using CommunityToolkit.Maui.Core;

namespace CommunityToolkit.Maui.Alerts;

public class Snackbar : ISnackbar
{
    private static readonly List<ISnackbar> _shown = new();

    /// <summary>
    /// Every snackbar shown so far, the latest last.
    /// </summary>
    public static IReadOnlyList<ISnackbar> Shown
    {
        get
        {
            lock (_shown)
            {
                return _shown.ToList();
            }
        }
    }

    public string Text { get; init; }
    public Action? Action { get; init; }
    public string ActionButtonText { get; init; }
    public TimeSpan Duration { get; init; }
    public SnackbarOptions VisualOptions { get; init; }

    public static ISnackbar Make(string message, Action? action = null, string actionButtonText = "OK",
        TimeSpan? duration = null, SnackbarOptions? visualOptions = null) => new Snackbar
    {
        Text = message,
        Action = action,
        ActionButtonText = actionButtonText,
        Duration = duration ?? TimeSpan.FromSeconds(3),
        VisualOptions = visualOptions ?? new SnackbarOptions()
    };

    public Task Show(CancellationToken token = default)
    {
        token.ThrowIfCancellationRequested();
        lock (_shown)
        {
            _shown.Add(this);
        }

        return Task.CompletedTask;
    }
}
