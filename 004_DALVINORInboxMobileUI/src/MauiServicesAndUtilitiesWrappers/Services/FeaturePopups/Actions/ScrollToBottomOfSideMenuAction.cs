/*
 * A feature-popup action whose check is a side effect: it asks the side menu, through the
 * messenger, to scroll to its bottom and always reports true.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Messages;
using CommunityToolkit.Mvvm.Messaging;

namespace DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Services.FeaturePopups.Actions
{
    public class ScrollToBottomOfSideMenuAction : IFeaturePopupAction
    {
        public Task<bool> CanExecute()
        {
            // The send is synchronous and returns no result, so the action cannot tell whether any
            // receiver scrolled.
            WeakReferenceMessenger.Default.Send(new ScrollToBottomOfSideMenuMessage());

            return Task.FromResult(true);
        }
    }
}
