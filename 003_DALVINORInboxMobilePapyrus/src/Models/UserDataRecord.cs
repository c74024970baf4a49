namespace DALVINOR.Inbox.Mobile.Papyrus.Models;

/// <summary>
/// Contains data relevant to the current user.
/// </summary>
public class UserDataRecord
{
    /// <summary>
    /// The user id of the last user that has signed in to this device.
    /// Useful to determine if data needs to be wiped on first login of a new user.
    /// </summary>
    public string LastUserId { get; set; }
}
