/*
 * Fetches release notes for one app version, or all notes up to toVersionIncluding.
 */
namespace DALVINOR.Inbox.Mobile.Infrastructure.ReleaseNotes;
public interface IReleaseNotesService
{
    Task<ReleaseNoteDto?> AppVersionReleaseNotesAsync(string userAppVersion);

    Task<ICollection<ReleaseNoteDto>> AppVersionReleaseNotesAllAsync(string toVersionIncluding);
}
