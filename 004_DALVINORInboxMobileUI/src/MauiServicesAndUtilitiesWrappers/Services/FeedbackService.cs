/*
 * Holds the feedback navigation-menu item and rewrites its route from refreshed feedback metadata
 * for the current environment and beta setting.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;
using DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks.Models;

namespace DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Services;

public class FeedbackService : IFeedbackService
{
    private readonly IFeedbackMetaDataWrapper _feedbackMetaDataWrapper;
    private readonly IPreferencesService _preferencesService;
    private readonly IConfigurationManager _configurationManager;
    private NavMenuItemData _feedbackItem { get; set; }

    public FeedbackService(IFeedbackMetaDataWrapper feedbackMetaDataWrapper, IPreferencesService preferencesService, IConfigurationManager configurationManager)
    {
        _feedbackMetaDataWrapper = feedbackMetaDataWrapper;
        _preferencesService = preferencesService;
        _configurationManager = configurationManager;
    }

#nullable disable
    /// <summary>
    /// Only an item whose Title equals "Feedback" exactly, case-sensitive, is kept; any other item
    /// is ignored, and a null item or Title throws.
    /// </summary>
    public void SetFeedbackItem(NavMenuItemData feedbackItem)
    {
        if (feedbackItem.Title.Equals("Feedback"))
        {
            _feedbackItem = feedbackItem;
        }
    }

    /// <summary>
    /// Does nothing until SetFeedbackItem has stored an item. The route is written onto that same
    /// item object, so any menu holding the reference sees the new value. If no environment
    /// configuration can be built from preferences, the route is left unchanged.
    /// </summary>
    public void InvalidateFeedbackRoute()
    {
        if (_feedbackItem == null)
        {
            return;
        }
        _feedbackMetaDataWrapper.UpdateMetaData();
        EnvironmentConfiguration environmentConfiguration = EnvironmentConfiguration.CreateEnvironmentConfig(_preferencesService);
        if (environmentConfiguration != null)
        {
            string route = _feedbackMetaDataWrapper.GetFeedbackMetaData(environmentConfiguration.EnvironmentKey, _configurationManager.IsBeta);
            _feedbackItem.Route = route;
        }
    }
#nullable enable
}
