/*
 * Lets a view model handle a back navigation request, answering with a bool.
 */
namespace DALVINOR.Inbox.Mobile.Papyrus.ViewModels;

public interface IOverrideNavigationBack
{
    bool NavigateBackRequest();
}
