/*
 * Fetches release notes from the API client, either for one app version or for every version up to
 * and including a given one. Both methods log an ApiException by its status code and then rethrow
 * it unchanged, so callers still see the failure.
 */
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;

namespace DALVINOR.Inbox.Mobile.Infrastructure.ReleaseNotes;

public class ReleaseNotesService : IReleaseNotesService
{
    private readonly IInboxApiSpecClientService _inboxApiSpecClientServiceWrapper;
    private readonly ILogger _logger;
       

    public ReleaseNotesService(IInboxApiSpecClientService inboxApiSpecClientServiceWrapper, ILogger logger)
    {
        _inboxApiSpecClientServiceWrapper = inboxApiSpecClientServiceWrapper;
        _logger = logger;
    }

    public async Task<ReleaseNoteDto> AppVersionReleaseNotesAsync(string userAppVersion)
    {
        try
        {
            return await _inboxApiSpecClientServiceWrapper.AppVersionReleaseNotesAsync(userAppVersion, "1.0");
        }
        catch (ApiException ex)
        {

            // For example, a 503 is logged as an error, while a 404 is logged as a warning.
            if (ex.StatusCode >= 500) {
                _logger.LogError(ex, "Error while retrieving release notes.", nameof(AppVersionReleaseNotesAsync));
            }
            else {
                _logger.LogWarning(ex, "Error while retrieving release notes.",nameof(AppVersionReleaseNotesAsync));
            }
            // The bare throw keeps the original stack trace, so callers must handle the exception
            // themselves.
            throw;
        }
    }

    public async Task<ICollection<ReleaseNoteDto>> AppVersionReleaseNotesAllAsync(string toVersionIncluding)
    {
        try
        {
            return await _inboxApiSpecClientServiceWrapper.AppVersionReleaseNotesAllAsync(toVersionIncluding, "1.0");
        }
        catch (ApiException ex)
        {
            // This uses the same status split and rethrow as the single-version method.
            if (ex.StatusCode >= 500) {
                _logger.LogError(ex, "Error while retrieving release notes", nameof(AppVersionReleaseNotesAllAsync));
            }
            else {
                _logger.LogWarning(ex, "Error while retrieving release notes", nameof(AppVersionReleaseNotesAllAsync));
            }
            throw;
        }
    }
}
