/*
 * Shows a confirmation popup that either dismisses itself or sends the app to the RES password
 * page. Background tap, back tap and cancel all share one path that raises the close event and
 * then closes the popup. Agreeing instead stores the return route on the shared layout view model,
 * broadcasts a navigation message and closes without raising the event.
 */
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.PopupWrapper;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using CommunityToolkit.Mvvm.Messaging;
using Mopups.Pages;

namespace DALVINOR.Inbox.Mobile.UI.Pages.RES
{
    public partial class MAUIConfirmationPopupRESPasswordSetup : PopupPage
    {
        /// <summary>
        /// Raised only on the dismiss paths, never on agree, and always before the popup closes.
        /// </summary>
        public event Action? OnCloseRESConfirmationPopup;

        private readonly IPopupWrapper _popupWrapper;
        private readonly MainLayoutViewModel _viewModel;
        private readonly string _backNavigationRoute;

        public MAUIConfirmationPopupRESPasswordSetup(IPopupWrapper popupWrapper, MainLayoutViewModel viewModel, string backNavigationRoute)
        {
            InitializeComponent();

            _popupWrapper = popupWrapper;
            _viewModel = viewModel;
            _backNavigationRoute = backNavigationRoute;

            // The popup's colours and sizes bind to the layout view model as their ancestor's context.
            BindingContext = viewModel;
        }

        private async void SetupRESPasswordPopupPage_BackgroundClicked(object sender, EventArgs e)
        {
            await NotifyAndClosePopupAsync();
        }

        private async void GoBackTapped(object sender, EventArgs e)
        {
            await NotifyAndClosePopupAsync();
        }

        private async void SetupRESPasswordPopupPage_CancelClicked(object sender, EventArgs e)
        {
            await NotifyAndClosePopupAsync();
        }

        private async Task NotifyAndClosePopupAsync()
        {
            // Subscribers run before the close is awaited, so they see the popup still open.
            OnCloseRESConfirmationPopup?.Invoke();

            await _popupWrapper.ClosePopupAsync();
        }

        private async void SetupRESPasswordPopupPage_AgreeClicked(object sender, EventArgs e)
        {
            // These are set before the message is sent, so recipients handling it already find the
            // return route and back flag in place.
            _viewModel.SabreRelatedAppRoute = _backNavigationRoute;
            _viewModel.NavigateToMauiPageOnBackClick = true;

            WeakReferenceMessenger.Default.Send(new NavigationRouteMessage(new NavMenuItemDetails()
            {
                Route = "/res",
                Title = "RES password",
                NavigateToBlazorPageOnBackClick = false
            }));

            await _popupWrapper.ClosePopupAsync();
        }
    }
}
