/*
 * Fetches the user's profile details, possibly null, and runs a beta-user check.
 */
namespace DALVINOR.Inbox.Mobile.Infrastructure.UserProfile;

public interface IUserProfileService
{
    Task<UserProfileDetailsDto?> GetUserProfileDetailsAsync();

    Task IsBetaUserAsync();
}
