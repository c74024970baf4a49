using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Infrastructure;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync;
using DALVINOR.Inbox.Mobile.Infrastructure.ReleaseNotes;
using DALVINOR.Inbox.Mobile.UI.Controls;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.MainPageNavigationWrapper;
using Ganss.Xss;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace DALVINOR.Inbox.Mobile.UI.ViewModels;

/// <summary>
/// View model for the release-notes screens. Every fetch failure is swallowed and turned into an
/// empty result, so the screen shows no notes instead of an error.
/// </summary>
public class ReleaseNotesViewModel : ViewModelBase
{
    private readonly IReleaseNotesService _releaseNotesService;
    private readonly IAppVersionWrapper _appVersionWrapper;
    private readonly HtmlSanitizer _htmlSanitizer;

    /// <summary>
    ///     Initializes a new instance of the <see cref="ReleaseNotesViewModel" /> class.
    /// </summary>
    /// <param name="mainPageNavigationWrapper">The main page navigation wrapper.</param>
    /// <param name="inboxApiSpecClientService">The inbox API spec client service.</param>
    /// <param name="dataSyncClient">The data synchronize client.</param>
    /// <param name="preferencesService">The preferences service.</param>
    /// <param name="applicationLifeCycleState">Application life cycle state.</param>
    /// <param name="logger">The logger.</param>
    /// <param name="appVersionWrapper">The application version wrapper.</param>
    /// <param name="userConfigurationService">The user configuration service.</param>
    public ReleaseNotesViewModel(IMainPageNavigationWrapper mainPageNavigationWrapper,
        IReleaseNotesService inboxApiSpecClientService, IDataSyncClient dataSyncClient,
        IPreferencesService preferencesService, IApplicationLifeCycleState applicationLifeCycleState, ILogger logger,
        IAppVersionWrapper appVersionWrapper, IUserConfigurationService userConfigurationService)
        : base(mainPageNavigationWrapper, dataSyncClient, preferencesService, applicationLifeCycleState, logger,
            userConfigurationService)
    {
        _releaseNotesService = inboxApiSpecClientService;
        _appVersionWrapper = appVersionWrapper;
        // One sanitizer instance is reused for every note, including inside the render fragments
        // built below.
        _htmlSanitizer = new HtmlSanitizer();
    }

    /// <summary>
    ///     Gets the features list for the current and lower app versions asynchronous.
    /// </summary>
    /// <returns>Async <see cref="List{ExpansionPanelItem}"/>.</returns>
    public async Task<List<ExpansionPanelItem>> GetFeaturesListForTheCurrentAndLowerAppVersionsAsync()
    {
        IEnumerable<ReleaseNoteDto> releaseNoteDto;

        try
        {
            releaseNoteDto = await _releaseNotesService.AppVersionReleaseNotesAllAsync(_appVersionWrapper.GetCurrentAppVersion());
        }
        catch
        {
            // Any failure yields an empty list, so callers cannot tell "no notes" apart from
            // "fetch failed".
            return new List<ExpansionPanelItem>();
        }


        // Items keep the order the service returns; nothing here sorts by version.
        return releaseNoteDto.Select(releaseNote => new ExpansionPanelItem
        {
            Text = "About version " + releaseNote.Version,
            ExpandableContent = (RenderTreeBuilder builder) =>
            {
                // Sequence numbers 0 and 1 must stay constant literals so Blazor's render-tree
                // diffing can match frames between renders.
                builder.OpenComponent<FeaturesList>(0);
                // Sanitizing runs every time the fragment renders, not once when the list is
                // built.
                builder.AddAttribute(1, nameof(FeaturesList.Features), _htmlSanitizer.Sanitize(releaseNote.Note));
                builder.CloseComponent();
            }
        }).ToList();
    }

    /// <summary>
    ///     Gets the features list for the current app version asynchronous.
    /// </summary>
    /// <returns>Async <see cref="string" />.</returns>
    public async Task<string> GetFeaturesListForTheCurrentAppVersionAsync()
    {
        ReleaseNoteDto? releaseNoteDto;

        try
        {
            releaseNoteDto =
                await _releaseNotesService.AppVersionReleaseNotesAsync(_appVersionWrapper.GetCurrentAppVersion());
        }
        catch
        {
            return string.Empty;
        }

        // A null DTO or a null Note becomes an empty string, which sanitizes to empty.
        return _htmlSanitizer.Sanitize(releaseNoteDto?.Note ?? string.Empty);
    }

    /// <summary>
    ///     Compare current local version with latest version from Inbox API, if latest version is higher, return true.
    /// </summary>
    /// <param name="storedAppVersion">The stored application version.</param>
    /// <returns>True if new features available, otherwise false.</returns>
    public virtual async Task<bool> CheckIfNewFeaturesAvailableAsync(string storedAppVersion)
    {
        IEnumerable<string> versionList;

        try
        {
            versionList = (await _releaseNotesService.AppVersionReleaseNotesAllAsync(_appVersionWrapper.GetCurrentAppVersion()))
                .Select(r => r.Version);
        }
        catch
        {
            return false;
        }

        // The first returned version is taken as the latest, so this relies on the service listing
        // the newest first. An empty list falls back to "0.0.0".
        var latestVersion = versionList.FirstOrDefault() ?? "0.0.0";

        // Version.TryParse needs two to four numeric parts. For example, "2.10.0" parses but
        // "2.10.0-beta" does not.
        if (Version.TryParse(storedAppVersion, out var storedVersion) &&
            Version.TryParse(latestVersion, out var latest))
        {
            // This is a numeric comparison: a stored "2.9.0" is lower than a latest "2.10.0", so
            // new features are reported.
            return storedVersion < latest;
        }

        // Used when either string fails to parse. An ordinal compare goes character by character,
        // so "2.9" against "2.10" compares '9' with '1' and returns false here.
        return string.CompareOrdinal(storedAppVersion, latestVersion) < 0;
    }
}
