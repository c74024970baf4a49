namespace DALVINOR.Inbox.Mobile.UI.Helpers;

/// <summary>
/// A seam over main-thread dispatch. Both overloads take work meant to run on the UI thread.
/// </summary>
public interface IMAUIDevice
{
    /// <summary>
    /// Helper to Run code on main thread only
    /// </summary>
    /// <param name="action">Action to run on Main thread</param>
    Task RunOnMainThreadAsync(Action action);

    /// <summary>
    /// Helper to Run code on main thread only
    /// </summary>
    /// <param name="action">Action to run on Main thread</param>
    Task RunOnMainThreadAsync(Func<Task> action);
}
