/*
 * Handles the flyout page's menu and browser-toolbar events: it opens the apps-managing page,
 * shows the flyout, moves the web view back and forward, recolors the arrow icons, cancels
 * navigations, tints the status bar on resize and shows two native popups. Web view history moves
 * are delegated to a navigation service, which gets the web view and both chevron icons. The view
 * model's IsLoading flag brackets the apps-page work.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.UI.Controls.CustomizedMauiControls;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.MainPageNavigationWrapper;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using CommunityToolkit.Maui.Core.Platform;


namespace DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks;

public partial class WebsitesPage : FlyoutPage
{
    private async void ManageAppsClicked(object sender, EventArgs e)
    {
        // Closes the flyout menu before the new page is opened.
        this.IsPresented = false;
        try
        {
            _viewModel.IsLoading = true;
            // The list is cleared on a worker thread, and the page push is queued to the main
            // thread. BeginInvokeOnMainThread returns without waiting, so IsLoading can turn false
            // before the page has opened.
            await Task.Run(() =>
            {
                _viewModel.ManageableAppItems.Clear();

                {
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await _mainPageNavigation.OpenPageAsync(new AppsManaging.AppsManagingPage(_viewModel, _mainPageNavigation));
                    });
                }
            });
            _viewModel.IsLoading = false;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error occured when try open modal popup inside maui page", nameof(ManageAppsClicked));
        }
    }

    private void ButtonMenuClicked(object sender, EventArgs e)
    {
        this.IsPresented = true;
    }

    private async void btnBack_Clicked(object sender, EventArgs e)
    {
        // Delegates only when the web view has history to go back to.
        if (WvWebApp.CanGoBack)
        {
            await _webViewNavigationService.BtnBackClickHandlerAsync(
                WvWebApp,
                ChevronLeft,
                ChevronRight
            );
        }
    }

    private void btnForward_Clicked(object sender, EventArgs e)
    {
        if (WvWebApp.CanGoForward)
        {
            _webViewNavigationService.BtnForwardClickHandler(
                WvWebApp,
                ChevronLeft,
                ChevronRight
            );
        }
    }

    private void UpdateBackForwardArrowsColor()
    {
        // With no handler the web view has no native view yet, so both chevrons get the false
        // color and the download button is left as it is.
        if (WvWebApp.Handler is not null)
        {
            _webViewNavigationService.UpdateBackForwardArrowsColor(
            WvWebApp,
            ChevronLeft,
            ChevronRight,
            DownloadButton);
        }
        else
        {
            _viewModel.UpdateNavigationIconColor(false, ChevronRight);
            _viewModel.UpdateNavigationIconColor(false, ChevronLeft);
        }
    }

    private void PreventNavigation(WebNavigatingEventArgs e)
    {
        // Clears the loading flag so a cancelled navigation doesn't leave the loading state on.
        _viewModel.IsLoading = false;
        e.Cancel = true;
    }

    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);

        UpdatePageTopMargin();
    }

    private void UpdatePageTopMargin()
    {
        // Runs after every size allocation, such as a rotation, and queues the status-bar tint on
        // the UI dispatcher.
        Dispatcher.Dispatch(() =>
        {
            StatusBar.SetColor(_viewModel.BrowserNavBarBackground);
        });
    }

    private async void BtnOpenIncidentDetails_Clicked(object sender, EventArgs e)
    {
        await _nativePopupService.ShowAppStatusInfo();
    }

    private async void BtnOpenMyDomicileRep_Clicked(object sender, EventArgs e)
    {
        await _nativePopupService.ShowMyDomicileRep();
    }
}
