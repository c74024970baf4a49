using DALVINOR.Inbox.Mobile.Core.Constants;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Infrastructure.Constants;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;

namespace DALVINOR.Inbox.Mobile.Infrastructure.UserProfile;

/// <summary>
/// Reads the signed-in user's profile from the API; failures are logged, not thrown.
/// </summary>
public class UserProfileService : IUserProfileService
{
    private readonly IInboxApiSpecClientService _inboxApiSpecClientService;
    private readonly IPreferencesService _preferencesService;
    private readonly ILogger _logger;

    public UserProfileService(IInboxApiSpecClientService inboxApiSpecClientService, IPreferencesService preferencesService, ILogger logger)
    {
        _inboxApiSpecClientService = inboxApiSpecClientService;
        _preferencesService = preferencesService;
        _logger = logger;
    }

    /// <summary>
    /// Returns null when the profile cannot be read.
    /// </summary>
    public async Task<UserProfileDetailsDto?> GetUserProfileDetailsAsync()
    {
        try
        {
            return await _inboxApiSpecClientService.DetailsAsync(ApiConfiguration.API_VERSION);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error getting user profile details", nameof(GetUserProfileDetailsAsync));
            return null;
        }
    }

    /// <summary>
    /// Stores whether the user is a beta tester under USER_BETA_TESTER_KEY; on failure the stored
    /// value stays.
    /// </summary>
    public async Task IsBetaUserAsync()
    {
        try
        {
            var isBetaUser = await _inboxApiSpecClientService.IsBetaUserAsync(ApiConfiguration.API_VERSION);
            _preferencesService.SetToDefault(PreferencesKeysAndDefaultValues.USER_BETA_TESTER_KEY, isBetaUser);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error checking if the user is a beta tester", nameof(IsBetaUserAsync));
        }
    }
}
