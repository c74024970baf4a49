/*
 * Handles back and forward clicks for a customized website web view, with the view and its left
 * and right chevron buttons passed to each method.
 */
using DALVINOR.Inbox.Mobile.UI.Controls.CustomizedMauiControls;

namespace DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;

public interface IWebViewNavigationService
{
    void BtnForwardClickHandler(CustomizedWebsitesWebView wvWebApp,
                                   ImageButton chevronLeft,
                                        ImageButton chevronRight);
    Task BtnBackClickHandlerAsync(CustomizedWebsitesWebView wvWebApp,
                                    ImageButton chevronLeft,
                                    ImageButton chevronRight);

    /// <summary>
    /// Unlike the two click handlers, this one also receives the download button along with the
    /// chevrons.
    /// </summary>
    void UpdateBackForwardArrowsColor(CustomizedWebsitesWebView wvWebApp,
                                       ImageButton chevronLeft,
                                      ImageButton chevronRight,
                                      ImageButton downloadButton);
}
