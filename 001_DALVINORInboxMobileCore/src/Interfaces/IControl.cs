namespace DALVINOR.Inbox.Mobile.Core.Interfaces
{
    /// <summary>
    /// Marks a view control that services hand out without naming the UI framework.
    /// </summary>
    public interface IControl
    {
    }
}
