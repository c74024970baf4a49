/*
 * Declares one call that returns a navigation bar as an IControl.
 */
namespace DALVINOR.Inbox.Mobile.Core.Interfaces
{
    public interface IControlsService
    {
        IControl GetNavigationBar();
    }
}
