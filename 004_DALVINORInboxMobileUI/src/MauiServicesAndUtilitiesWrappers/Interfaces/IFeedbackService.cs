/*
 * Takes a feedback navigation menu item and offers a call to invalidate the feedback route.
 */
using DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks.Models;

namespace DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;

public interface IFeedbackService
{
    void SetFeedbackItem(NavMenuItemData feedbackItem);
    void InvalidateFeedbackRoute();
}
