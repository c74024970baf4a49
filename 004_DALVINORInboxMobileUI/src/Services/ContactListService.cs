/*
 * Serves contact and hotline lists to the UI. It prefers a local database cache and refreshes that
 * cache from the inbox API when online and either the remote last-update date or the app version
 * differs from what preferences hold. GetContactItemsFromBaseAsync and
 * GetMyDomRepHotlineItemsAsync choose between remote and cache through the NeedsUpdate checks,
 * which in turn run the version check that can drop both tables. A successful remote fetch
 * replaces the cached table wholesale, while a failed one returns an empty list with a message.
 * Results come back as tuples of items and a user-facing message, and the message is empty when
 * data was found.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Infrastructure;
using DALVINOR.Inbox.Mobile.Infrastructure.ContactList.Models;
using DALVINOR.Inbox.Mobile.Infrastructure.InternetState;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.Infrastructure.UserProfile;
using DALVINOR.Inbox.Mobile.UI.Repositories;
using Microsoft.IdentityModel.Tokens;

namespace DALVINOR.Inbox.Mobile.UI.Services;

public class ContactListService : IContactListService
{
    private readonly IInternetStateProvider _internetStateProvider;
    private readonly InboxApiSpecClientService _inboxApiSpecClientService;
    private readonly ILogger _logger;
    private readonly ContactItemRepository _contactItemRepository;
    private readonly HotlineRepository _hotlineRepository;
    private readonly IPreferencesService _preferencesService;
    private readonly IAppVersionWrapper _appVersionWrapper;
    private readonly IUserProfileService _userProfileService;
    /// <summary>
    /// Returned with an empty list whenever a remote fetch throws or comes back null or empty;
    /// choosing whether to show cached data is left to the caller.
    /// </summary>
    private const string REMOTE_ERROR_LOAD_CACHE_MESSAGE = "Error getting contacts. Loading previously saved contacts.";
    /// <summary>
    /// Message used when the cache is read and holds no contacts.
    /// </summary>
    private const string LOCAL_STORAGE_EMPTY = "No internet connection. Try again later.";

    public ContactListService(InboxApiSpecClientService inboxApiSpecClientService, ILogger logger, ContactItemRepository contactItemRepository, HotlineRepository hotlineRepository, IPreferencesService preferencesService, IAppVersionWrapper appVersionWrapper,IInternetStateProvider internetStateProvider,IUserProfileService userProfileService)
    {
        _inboxApiSpecClientService = inboxApiSpecClientService;
        _logger = logger;
        _contactItemRepository = contactItemRepository;
        _hotlineRepository = hotlineRepository;
        _preferencesService = preferencesService;
        _appVersionWrapper = appVersionWrapper;
        _internetStateProvider = internetStateProvider;
        _userProfileService = userProfileService;
    }

    /// <summary>
    /// Fetches the contact list from the API, tags each item with a short base code, replaces the
    /// cached table and returns the items with an empty message.
    /// </summary>
    public async Task<(IEnumerable<ContactItem>, string)> GetNatListAsync()
    {
        try
        {
            var apiResult = await _inboxApiSpecClientService.GetMobileNatListAsync("1.0");

            if (!apiResult.IsNullOrEmpty())
            {
                var formattedResult = apiResult.Select(dto =>
                {
                    var item = new ContactItem(dto);

                    // Items that carry official links get an empty code, which keeps them out of
                    // the base filter in GetContactItemsFromBaseAsync, since that filter drops
                    // empty codes.
                    if (dto.OfficialLinks.Any())
                        item.CategoryAbbreviation = string.Empty;
                    else
                    {
                        // Category is lowercased before matching, so "Dallas/Fort Worth" becomes
                        // "dallas/fort worth" and maps to "DFW"; unknown categories get an empty
                        // code.
                        item.CategoryAbbreviation = dto.Category.ToLower() switch
                        {
                            "boston" => "BOS",
                            "charlotte" => "CLT",
                            "chicago" => "ORD",
                            "dallas/fort worth" => "DFW",
                            "los angeles" => "LAX",
                            "miami" => "MIA",
                            "new york" => "LGA",
                            "philadelphia" => "PHL",
                            "phoenix" => "PHX",
                            "washington" => "DCA",
                            "president" or "vice president" or "secretary-treasurer" => "HQ",
                            _ => string.Empty,
                        };
                    }

                    return item;
                })
                    .ToList();

                // The cache is replaced only once at least one item has arrived, so a null, empty
                // or failed response leaves the previously stored contacts in place.
                await _contactItemRepository.DropTableAndSaveContactItemsAsync(formattedResult);

                return (formattedResult, string.Empty);
            }
            else
            {
                _logger.LogWarning($"The inbox api call is returning as {(apiResult == null ? "null" : "empty")} in GetNatListAsync", nameof(GetNatListAsync));
                return (Array.Empty<ContactItem>(), REMOTE_ERROR_LOAD_CACHE_MESSAGE);
            }
        }
        catch (Exception e)
        {
            _logger.LogError(e, $"Error in {nameof(GetNatListAsync)}", nameof(GetNatListAsync));
            return (Array.Empty<ContactItem>(), REMOTE_ERROR_LOAD_CACHE_MESSAGE);
        }
    }

    public async Task<IEnumerable<ContactItem>> LoadLocalNatListAsync()
    {
         return await _contactItemRepository.GetContactItemsAsync();
    }

    /// <summary>
    /// Same flow as GetNatListAsync for hotline items, with no per-item change beyond the DTO
    /// constructor.
    /// </summary>
    public async Task<(IEnumerable<HotlineItem>, string)> GetHotlineItemsAsync()
    {

        try
        {
            var apiResult = await _inboxApiSpecClientService.GetHotlineItemsAsync("1.0");

            if (!apiResult.IsNullOrEmpty())
            {
                var formattedResult = apiResult.Select(dto => new HotlineItem(dto)).ToList();

                await _hotlineRepository.DropTableAndSaveHotlineItemsAsync(formattedResult);

                return (formattedResult, string.Empty);
            }
            else
            {
                _logger.LogWarning($"The inbox api call is returning as {(apiResult == null ? "null" : "empty")} in GetHotlineItemsAsync", nameof(GetHotlineItemsAsync));

                return (Array.Empty<HotlineItem>(), REMOTE_ERROR_LOAD_CACHE_MESSAGE);
            }
        }
        catch (Exception e)
        {
            _logger.LogError(e, $"Error in {nameof(GetHotlineItemsAsync)}", nameof(GetHotlineItemsAsync));
            return (Array.Empty<HotlineItem>(), REMOTE_ERROR_LOAD_CACHE_MESSAGE);
        }
    }


    public async Task<IEnumerable<HotlineItem>> LoadLocalHotlineItemsAsync()
    {
        return await _hotlineRepository.GetHotlineItemsAsync();
    }

    /// <summary>
    /// Asks the API for the newest update date of the contact list; on any exception it returns the
    /// given date unchanged, so the date comparison in ContactListNeedsUpdateAsync sees no change.
    /// </summary>
    public async Task<DateTime> GetNatListLastUpdateAsync(DateTime dateTime)
    {
        try
        {
            var apiResult = await _inboxApiSpecClientService.GetNatListMaxLastUpdateAsync(dateTime, "1.0");

            return apiResult.DateTime;
        }
        catch (Exception)
        {
            return dateTime;
        }
    }

    public async Task<DateTime> GetHotlineListLastUpdateAsync(DateTime dateTime)
    {
        // On any error the given date is returned, so the caller falls back to the cache.
        try
        {
            var apiResult = await _inboxApiSpecClientService.GetHotlineItemsMaxLastUpdateAsync(dateTime, "1.0");

            return apiResult.DateTime;
        }
        catch (Exception e)
        {
            _logger.LogError(e, $"Error in {nameof(GetHotlineListLastUpdateAsync)}", nameof(GetHotlineListLastUpdateAsync));
            return dateTime;
        }
    }

    /// <summary>
    /// Returns false only when the saved version equals the running one; otherwise it drops both
    /// cached tables and stores the current version, so the next call returns false. On first
    /// launch the saved value defaults to "0.0.0", which differs, so the cache is cleared once.
    /// </summary>
    public async Task<bool> CheckAndHandleAppVersionDiscrepancy(Version savedVersion)
    {
        try
        {
            var currentAppVersionString = _appVersionWrapper.GetCurrentAppVersion();
            // A malformed version string throws here, before anything is dropped, and the method
            // still reports a discrepancy.
            var currentAppVersion = Version.Parse(currentAppVersionString);

            if (savedVersion == currentAppVersion) return false;

            await DropLocalDatabaseAsync();
            _preferencesService.SetToDefault("lastVersionNumberWhenOpened", currentAppVersionString);
        }
        catch (Exception e)
        {
            _logger.LogError(e, $"Error in {nameof(CheckAndHandleAppVersionDiscrepancy)}",nameof(CheckAndHandleAppVersionDiscrepancy));
        }

        return true;// doing this in a try catch. if there's an error, then there's a discrepancy. in case the current app version cannot be read.
    }

    /// <summary>
    /// The hotline table is cleared before the contact table; if the first drop throws, the second
    /// is not reached.
    /// </summary>
    public async Task DropLocalDatabaseAsync()
    {
         await _hotlineRepository.DropTableAsync();
         await _contactItemRepository.DropTableAsync();
    }


    /// <summary>
    /// Resolves the user's base, gets contacts from remote or cache, and keeps those whose code
    /// matches the base.
    /// </summary>
    public async Task<(IEnumerable<ContactItem>, string)> GetContactItemsFromBaseAsync()
    {
        string userBase;
        if (_internetStateProvider.IsOnline)
        {
            var userProfileDetailDto = await _userProfileService.GetUserProfileDetailsAsync();

            // A missing profile or an empty Base falls back to the last stored base without
            // overwriting it; when nothing is stored the base is an empty string.
            if (userProfileDetailDto == null || userProfileDetailDto.Base == string.Empty)
                userBase = _preferencesService.GetFromDefault("userBase", "");
            else
            {
                _preferencesService.SetToDefault("userBase", userProfileDetailDto.Base);
                userBase = userProfileDetailDto.Base;
            }
        }
        else
            userBase = _preferencesService.GetFromDefault("userBase", "");

        (IEnumerable<ContactItem> contactItems, var message) = await GetContactListContactItemsAsync();

        // The match ignores case, so a base of "clt" keeps items coded "CLT"; an empty base
        // matches nothing because empty codes are excluded.
        var result = contactItems.Where(item =>
            item.CategoryAbbreviation.Equals(userBase, StringComparison.InvariantCultureIgnoreCase) &&
            !item.CategoryAbbreviation.IsNullOrEmpty()).ToList();

        // The inner message is passed on only when filtering left nothing, so a non-empty result
        // always comes with an empty message.
        return (result, result.IsNullOrEmpty() ? message : string.Empty);
    }

    /// <summary>
    /// Returns only items titled exactly "Accident Hotline" (case-sensitive), taken from the API
    /// when a refresh is due and from the cache otherwise.
    /// </summary>
    public async Task<(IEnumerable<HotlineItem>, string)> GetMyDomRepHotlineItemsAsync()
    {
        if (_internetStateProvider.IsOnline && await HotlineNeedsUpdateAsync())
        {
            // The message from GetHotlineItemsAsync is discarded, so a failed fetch reports
            // "Hotline not found" rather than falling back to the cache.
            var hotlineItems = (await GetHotlineItemsAsync()).Item1.Where(item => "Accident Hotline" == item.Title).ToList();
            return hotlineItems.IsNullOrEmpty() ?
                (new List<HotlineItem>(), "Hotline not found") :
                (hotlineItems, string.Empty);
        }

        var localHotlineItem = await _hotlineRepository.GetHotlineItemsAsync();
        if(localHotlineItem.IsNullOrEmpty())
            return (Array.Empty<HotlineItem>(), "No data in cache");

        var result = localHotlineItem.Where(item => "Accident Hotline" == item.Title).ToList();
        return result.IsNullOrEmpty() ?
            (new List<HotlineItem>(), "No data in cache") :
            (result, string.Empty);
    }

    private async Task<(IEnumerable<ContactItem>, string)> GetContactListContactItemsAsync()
    {
        // When offline the && short-circuits, so neither the version check nor the remote date
        // query runs and the cache is read directly.
        if (_internetStateProvider.IsOnline && await ContactListNeedsUpdateAsync())
            return await GetNatListAsync();

        var contactItems = await _contactItemRepository.GetContactItemsAsync();

        return contactItems.IsNullOrEmpty() ?
            (new List<ContactItem>(), LOCAL_STORAGE_EMPTY) :
            (contactItems, string.Empty);
    }

    /// <summary>
    /// An update is needed when the app version changed or the remote newest date differs from the
    /// saved one. For example, if the saved date is the zero-tick UTC default and the API reports
    /// any later date, the dates differ and a fetch follows.
    /// </summary>
    private async Task<bool> ContactListNeedsUpdateAsync()
    {
        var savedAppVersion = Version.Parse(_preferencesService.GetFromDefault("lastVersionNumberWhenOpened", "0.0.0"));
        var hasVersionDiscrepancy = await CheckAndHandleAppVersionDiscrepancy(savedAppVersion);

        // Defaults to a zero-tick UTC DateTime when nothing has been stored.
        var savedNatListUpdateDate = _preferencesService.GetFromDefault("lastNatListDate", new DateTime(0, DateTimeKind.Utc));
        var remoteSavedNatListUpdateDate = await GetNatListLastUpdateAsync(savedNatListUpdateDate);

        return savedNatListUpdateDate != remoteSavedNatListUpdateDate.ToUniversalTime() || hasVersionDiscrepancy;
    }

    /// <summary>
    /// Mirrors ContactListNeedsUpdateAsync using the hotline date key; since both run the version
    /// check, whichever runs first after an upgrade performs the drop.
    /// </summary>
    private async Task<bool> HotlineNeedsUpdateAsync()
    {
        var savedAppVersion = Version.Parse(_preferencesService.GetFromDefault("lastVersionNumberWhenOpened", "0.0.0"));
        var hasVersionDiscrepancy = await CheckAndHandleAppVersionDiscrepancy(savedAppVersion);

        var savedHotlineListUpdateDate = _preferencesService.GetFromDefault("lastHotlineDate", new DateTime(0, DateTimeKind.Utc));
        var remoteSavedHotlineListUpdateDate = await GetHotlineListLastUpdateAsync(savedHotlineListUpdateDate);

        var updateDateDiscrepancy = savedHotlineListUpdateDate != remoteSavedHotlineListUpdateDate.ToUniversalTime();

        return updateDateDiscrepancy || hasVersionDiscrepancy;
    }
}
