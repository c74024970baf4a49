// Stand-in for IeuanWalker.Maui.Switch (not served): what a knob move tells its handlers.
namespace IeuanWalker.Maui.Switch.Events;

public class SwitchPanUpdatedEventArgs : EventArgs
{
    public SwitchPanUpdatedEventArgs(bool isToggled, double percentage)
    {
        IsToggled = isToggled;
        Percentage = percentage;
    }

    /// <summary>
    /// The state the knob moves from.
    /// </summary>
    public bool IsToggled { get; }

    /// <summary>
    /// How far (0-100) the knob has gone toward the other state.
    /// </summary>
    public double Percentage { get; }
}
