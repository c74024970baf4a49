namespace DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;

/// <summary>
/// User details are set from the access token string alone.
/// </summary>
public interface IUserInfoService
{
    /// <summary>
    /// Sets user information.
    /// </summary>
    void SetUserDetails(string accessToken);
}
