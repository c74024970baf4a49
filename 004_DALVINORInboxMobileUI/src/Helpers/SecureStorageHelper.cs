/*
 * For a logged-in user, waits until a session id can be read from secure storage.
 */
#nullable disable
using DALVINOR.Inbox.Mobile.Core.Interfaces;

namespace DALVINOR.Inbox.Mobile.UI.Helpers;

public class SecureStorageHelper
{
    private readonly IPreferencesService _preferencesService;

    public SecureStorageHelper()
    {

    }
    
    public SecureStorageHelper(IPreferencesService preferencesService)
    {
        _preferencesService = preferencesService;
    }

    /// <summary>
    /// Returns at once when the isLoggedIn preference is false or missing. Otherwise it reads the
    /// session key, and while the value is null, empty or whitespace it waits 200 ms and reads
    /// again. The task therefore completes only once a non-blank value appears. The parameterless
    /// constructor leaves _preferencesService null, so this method needs the other constructor.
    /// </summary>
    public async Task EnsureSecureStorageAvailability()
    {
        var isLoggedIn = _preferencesService.GetFromDefault("isLoggedIn", false);
        if (isLoggedIn)
        {
            var secureStorageSessionId = await SecureStorage.Default.GetAsync("DALVINOR_SessionId_63F6F97C-A628-4916-B284-DCB5C11802E9");
            if (string.IsNullOrWhiteSpace(secureStorageSessionId))
            {
                var doDelay = true;
                while (doDelay)
                {
                    await Task.Delay(200);
                    secureStorageSessionId = await SecureStorage.Default.GetAsync("DALVINOR_SessionId_63F6F97C-A628-4916-B284-DCB5C11802E9");
                    doDelay = string.IsNullOrWhiteSpace(secureStorageSessionId);
                }
            }
        }
    }
}
