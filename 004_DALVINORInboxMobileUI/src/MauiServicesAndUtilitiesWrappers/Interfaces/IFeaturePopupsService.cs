using DALVINOR.Inbox.Mobile.Core.Models.FeaturePopup;
using DALVINOR.Inbox.Mobile.UI.ViewModels;

namespace DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;

/// <summary>
/// Manages the feature popups that are displayed in the mobile app.
/// </summary>
public interface IFeaturePopupsService
{
    /// <summary>
    /// FeaturePopupsViewModel instance.
    /// </summary>
    public FeaturePopupsViewModel FeaturePopupsViewModel { get; set; }

    /// <summary>
    /// Shows the given feature popup.
    /// </summary>
    public Task ShowFeaturePopup(FeaturePopup featurePopup);
}
