/*
 * Tells whether the logged-in user differs from the one recorded last time, using a user-data
 * table kept at no more than one row. A missing row or a different user id clears the table,
 * stores the current user, and marks a new session whose initial screen is not yet shown. The same
 * user marks a continuing session. Both flags stay false until Init runs.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Papyrus.Models;
using DALVINOR.Inbox.Mobile.Papyrus.Repositories.Database;

namespace DALVINOR.Inbox.Mobile.Papyrus.Services;

public class UserSessionService
{
    private readonly IPreferencesService _preferencesService;
    private readonly UserDataDatabase _userDataDatabase;

    public bool IsNewSession { get; set; }

    public bool IsInitialScreenShown { get; set; }

    public UserSessionService(
        IPreferencesService preferencesService,
        UserDataDatabase userDataDatabase)
    {
        _preferencesService = preferencesService;
        _userDataDatabase = userDataDatabase;
    }

    public async Task Init()
    {
        var record = (await _userDataDatabase.List()).FirstOrDefault();
        var currentUser = _preferencesService.LoggedInUserId;

        if (record is null || record.LastUserId != currentUser)
        {
            await _userDataDatabase.Clear();
            await _userDataDatabase.Create(new UserDataRecord {LastUserId = currentUser});
            IsInitialScreenShown = false;
            IsNewSession = true;
            return;
        }

        IsInitialScreenShown = true;
        IsNewSession = false;
    }
}
