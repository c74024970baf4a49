/*
 * Sets the status bar style of a content page from a given color.
 */
namespace DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;

public interface IStatusBarService
{
    void SetStatusBarStyle(ContentPage page, Color color);
}
