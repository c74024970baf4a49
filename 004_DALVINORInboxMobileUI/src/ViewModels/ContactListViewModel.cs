/*
 * Shows the organisation's contact directory and hotline list. The lists come from the remote
 * service when online and from a local SQLite cache otherwise. PrepareContactListAsync decides
 * whether to fetch by comparing stored version and last-update dates with the server's values. It
 * then fills HotlineItems and ContactExpanders, either from the fetched lists or through
 * LoadAndHandleLocalContactsListAsync. AddContactItemsToContactExpander groups contact items into
 * titled expanders. Relay commands let the view dial a number, compose an email, open a link in a
 * modal page, or retry the load.
 */
using Android.Webkit;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Tokens;
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.AspNetCore.Components.Forms;
using System.Threading.Tasks;
using DALVINOR.Inbox.Mobile.UI.Services;
using DALVINOR.Inbox.Mobile.Infrastructure.InternetState;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Infrastructure.ContactList.Models;
using DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks.Factories;
using DALVINOR.Inbox.Mobile.UI.Converters;
using DALVINOR.Inbox.Mobile.UI.Models;
using SQLite;
using DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks;
using log4net.Core;
using Microsoft.Datasync.Client.Offline;
using DALVINOR.Inbox.Mobile.UI.Helpers;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;

namespace DALVINOR.Inbox.Mobile.UI.ViewModels
{
    public partial class ContactListViewModel : ViewModelBase
    {
        private IContactListService _contactListService;
        private IInternetStateProvider _internetState;
        private IWebsiteExternalLinksPagesFactory _pagesFactory;
        private INativePopupService _nativePopupService;

        private readonly IPreferencesService? _preferencesService;
        /// <summary>
        /// Becomes true only after both lists have been put on screen successfully. Until then, any
        /// online call refetches from the server even when the stored dates match.
        /// </summary>
        private bool _hasLoadedContactAndHotlineItems = false;

        public UserAppConfiguration UserConfiguration => UserAppConfiguration.Default;

        /// <summary>
        /// The view binds to this collection. It is cleared and refilled in place rather than
        /// replaced, so bindings keep the same instance.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<ContactExpander> _contactExpanders;

        [ObservableProperty]
        private List<HotlineItem> _hotlineItems;

        /// <summary>
        /// Serves as a reentrancy guard for PrepareContactListAsync as well as a busy indicator.
        /// </summary>
        [ObservableProperty]
        private bool _isBusy;

        /// <summary>
        /// Set when a load fails and the user should be offered a manual retry through OnTryAgain.
        /// </summary>
        [ObservableProperty]
        private bool _tryAgainIsVisible;


        public ContactListViewModel(
            IContactListService contactListService,
            IInternetStateProvider internetState,
            IWebsiteExternalLinksPagesFactory pagesFactory,
            INativePopupService nativePopupService,
            IPreferencesService preferencesService,
            Infrastructure.Logger.ILogger logger,
            Papyrus.Helpers.IThemeResourceProvider themeResourceProvider,
            PlatformSpecificServices.MainPageNavigationWrapper.IMainPageNavigationWrapper mainPageNavigationWrapper,
            Infrastructure.OfflineDataSync.IDataSyncClient dataSyncClient,
            IApplicationLifeCycleState applicationLifeCycleState,
            IUserConfigurationService userConfigurationService) :
            base(mainPageNavigationWrapper,
                dataSyncClient,
                preferencesService,
                applicationLifeCycleState,
                logger,
                userConfigurationService,
                themeResourceProvider)
        {
            _contactListService = contactListService;
            _internetState = internetState;
            _pagesFactory = pagesFactory;
            _nativePopupService = nativePopupService;
            _preferencesService = preferencesService;

            // Both collections start empty rather than null. This lets the IsNullOrEmpty checks in
            // the catch blocks reflect whether anything has been shown yet.
            _contactExpanders = new();
            _hotlineItems = new();
        }

        /// <summary>
        /// Does nothing on devices without dialer support, so the command is silent there.
        /// </summary>
        [RelayCommand]
        void DialPhoneNumber(string phoneNumber)
        {
            if (PhoneDialer.IsSupported)
                PhoneDialer.Open(phoneNumber);
        }

        /// <summary>
        /// Opens a plain-text draft addressed to the single given address, and only when the
        /// platform can compose email.
        /// </summary>
        [RelayCommand]
        async Task OpenDefaultEmailApp(string mailTo)
        {
            if (Email.Default.IsComposeSupported)
            {
                var message = new EmailMessage
                {
                    BodyFormat = EmailBodyFormat.PlainText,
                    To = new List<string> { mailTo }
                };

                await Email.Default.ComposeAsync(message);
            }
        }

        /// <summary>
        /// Builds the external links page for the given link through the factory and pushes it
        /// modally on the current main page.
        /// </summary>
        [RelayCommand]
        async Task NavigateToLink(string link)
        {
            await (Application.Current?.MainPage?.Navigation.PushModalAsync(_pagesFactory.ConstructPage<ExternalLinksPage>(link)))!;
        }

        /// <summary>
        /// Bound to the retry button and simply reruns the full preparation.
        /// </summary>
        [RelayCommand]
        private async Task OnTryAgain()
        {
            await PrepareContactListAsync();
        }

        public async Task PrepareContactListAsync()
        {
            // Cleared before the busy check, so even a call that returns early hides the retry
            // button.
            TryAgainIsVisible = false;

            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                // Missing preferences fall back to version 0.0.0 and DateTime ticks 0 in UTC. On
                // first launch any real server date differs from these, which forces a fetch.
                var appVersion = Version.Parse(_preferencesService!.GetFromDefault("lastVersionNumberWhenOpened", "0.0.0"));
                var savedNatListUpdateDate = _preferencesService!.GetFromDefault("lastNatListDate", new DateTime(0, DateTimeKind.Utc));
                var savedHotlineListUpdateDate = _preferencesService!.GetFromDefault("lastHotlineDate", new DateTime(0, DateTimeKind.Utc));

                bool hasVersionDiscrepancy = false;
                bool needsNatListUpdate = false;
                bool needsHotlineListUpdate = false;

                // Start with the saved dates so that, when offline, the values written back after
                // a fetch would equal what was already stored.
                var latestNatListUpdateTimestamp = savedNatListUpdateDate;
                var latestHotlineListUpdateTimestamp = savedHotlineListUpdateDate;

                if (_internetState.IsOnline)
                {
                    // First check the app's version and check for a version discrepancy between the one stored locally and the one received from the server.
                    hasVersionDiscrepancy = await _contactListService.CheckAndHandleAppVersionDiscrepancy(appVersion);

                    // For NAT List and the Hotline List, only retrieve when necessary. Query last update dates stored in the server first
                    // to compare against the store in the device.
                    latestNatListUpdateTimestamp = await _contactListService.GetNatListLastUpdateAsync(savedNatListUpdateDate);
                    // The server value is converted to UTC before comparing, because the saved
                    // default is a UTC value. For example, a saved tick-0 date against a server
                    // date of any later day makes needsNatListUpdate true.
                    needsNatListUpdate = savedNatListUpdateDate != latestNatListUpdateTimestamp.ToUniversalTime();

                    latestHotlineListUpdateTimestamp = await _contactListService.GetHotlineListLastUpdateAsync(savedHotlineListUpdateDate);
                    needsHotlineListUpdate = savedHotlineListUpdateDate != latestHotlineListUpdateTimestamp.ToUniversalTime();
                }

                // Fetch when online and nothing is shown yet, or when the version differs, or when
                // either list changed. All three change flags stay false while offline, so offline
                // the remote fetch only happens here if nothing else has set them.
                if ((_internetState.IsOnline && !_hasLoadedContactAndHotlineItems) || hasVersionDiscrepancy || needsNatListUpdate || needsHotlineListUpdate)
                {
                    // First try to retrieve the NAT List from the remote server.
                    var (newNatList, natListRetrievalError) = await _contactListService.GetNatListAsync();
                    // Both lists are requested before any error is inspected, so a failure in one
                    // does not skip the other request.
                    var (newHotlineList, hotlineItemRetrievalErr) = await _contactListService.GetHotlineItemsAsync();

                    // Immediately check for errors. If error exists, pop up notification.
                    if (!string.IsNullOrEmpty(natListRetrievalError) || !string.IsNullOrEmpty(hotlineItemRetrievalErr))
                    {
                        // If both calls report the same message it is shown once; otherwise the
                        // two are concatenated, and a null side contributes nothing.
                        if (natListRetrievalError == hotlineItemRetrievalErr)
                            await _nativePopupService.ShowBasicPopup(natListRetrievalError);
                        else
                            await _nativePopupService.ShowBasicPopup(hotlineItemRetrievalErr + natListRetrievalError);

                        // On a retrieval error, fall back to the cached copies instead of showing
                        // partial server data.
                        await LoadAndHandleLocalContactsListAsync();
                    }
                    else
                    {
                        HotlineItems = newHotlineList.ToList();
                        
                        // The saved dates are written only after both lists are displayed. A
                        // failure anywhere earlier leaves the old dates, so the next call fetches
                        // again.
                        AddContactItemsToContactExpander(newNatList);  
                        
                        _hasLoadedContactAndHotlineItems = true;

                        _preferencesService!.SetToDefault("lastNatListDate", latestNatListUpdateTimestamp);
                        _preferencesService!.SetToDefault("lastHotlineDate", latestHotlineListUpdateTimestamp);
                    }
                }
                else if (!_hasLoadedContactAndHotlineItems)
                {
                    // Offline with nothing shown yet: use whatever the cache holds.
                    await LoadAndHandleLocalContactsListAsync();
                }
            }
            catch (SQLiteException sqLiteException)
            {
                // When offline, a SQLite failure is reported as a connectivity problem.
                if (!_internetState.IsOnline)
                {
                    await _nativePopupService.ShowBasicPopup("No internet connection. Try again later.");
                }
                else
                {
                    await _nativePopupService.ShowBasicPopup("Error loading cache. Try again.");
                    
                    // When online, the local database is dropped after a cache error.
                    await _contactListService.DropLocalDatabaseAsync();
                }
                TryAgainIsVisible = true;
                Logger.LogError(sqLiteException, "SQLite error in PrepareContactListAsync", nameof(PrepareContactListAsync));
            }
            catch (Infrastructure.ApiException apiException)
            {
                await _nativePopupService.ShowBasicPopup("Server error occured. Loading local cache.");
                Logger.LogError(apiException, "APi error in PrepareContactListAsync", nameof(PrepareContactListAsync));

                // Retry is offered only if nothing was displayed before the server error. The
                // cache load below may still change this.
                TryAgainIsVisible = ContactExpanders.IsNullOrEmpty() && HotlineItems.IsNullOrEmpty();

                // An exception thrown here is caught and logged, and retry is offered.
                try
                {
                    // A failure while reading the cache must not escape the outer catch, so it is
                    // caught here and always makes retry visible.
                    await LoadAndHandleLocalContactsListAsync();
                }
                catch (Exception cacheException)
                {
                    TryAgainIsVisible = true;
                    Logger.LogError(cacheException, "Error loading local cache in PrepareContactListAsync", nameof(PrepareContactListAsync));
                }
            }
            catch (Exception ex)
            {
                // Any other error keeps current data on screen and offers retry only when both
                // lists are empty.
                TryAgainIsVisible = ContactExpanders.IsNullOrEmpty() && HotlineItems.IsNullOrEmpty();

                Logger.LogError(ex, "Unknown error preparing contact list", nameof(PrepareContactListAsync));
            }
            finally
            {
                // Runs on every path, including early exits from the catch blocks, so a later call
                // is never blocked.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Reads both cached lists, warns when either or both are empty, and updates the screen
        /// only when both have data. A half-filled cache therefore never replaces what is shown,
        /// and the loaded flag stays false so the next online call refetches.
        /// </summary>
        private async Task LoadAndHandleLocalContactsListAsync()
        {
            var localNatList = await _contactListService.LoadLocalNatListAsync();
            var localHotlineItems = (await _contactListService.LoadLocalHotlineItemsAsync()).ToList();

            var localNatItemsList = localNatList.ToList();

            // Both empty produces one message, exactly one empty produces another, and neither
            // list is applied in either case.
            if (localNatItemsList.IsNullOrEmpty() && localHotlineItems.IsNullOrEmpty())
                await _nativePopupService.ShowBasicPopup("No local data has been saved. Try again later.");
            else if (localNatItemsList.IsNullOrEmpty() || localHotlineItems.IsNullOrEmpty())
                await _nativePopupService.ShowBasicPopup("Local cache for contacts may not be complete. Try again later.");
            else
            {
                HotlineItems = localHotlineItems;
                AddContactItemsToContactExpander(localNatItemsList);
                _hasLoadedContactAndHotlineItems = true;
            }
        }

        /*
         *  This function will process the contact items, organize them, and then add them to the contact expander collection.
         */
        private void AddContactItemsToContactExpander(IEnumerable<ContactItem> contactItems)
        {
            // Cleared first so a refill never duplicates expanders from an earlier load.
            ContactExpanders.Clear();

            // Materialised once because the loop and each Where below enumerate it repeatedly.
            var contactItemsList = contactItems.ToList();

            foreach (var contactItem in contactItemsList)
            {
                // Items with GroupId 1 all go under one fixed "NATIONAL HQ" expander whatever
                // their Category, and every other item is grouped by Category. For example,
                // [A(g1), B(X), C(g1), D(Y)] gives "NATIONAL HQ"[A, C], "X"[B], "Y"[D], in order
                // of first appearance.
                if (contactItem.GroupId == 1)
                {
                    // The first GroupId 1 item builds the whole group, and later ones find the
                    // title already present and are skipped.
                    if (!ContactExpanders.Any(contactExpander => contactExpander.Title == "NATIONAL HQ"))
                    {
                        var itemsMatchingCondition = contactItemsList.Where(item => item.GroupId == 1).ToList();

                        ContactExpanders.Add(new ContactExpander(itemsMatchingCondition, "NATIONAL HQ"));
                    }
                }
                else
                {
                    var check = ContactExpanders.Any(contactExpander => contactExpander.Title == contactItem.Category);

                    if (!check)
                    {
                        // This filter matches on Category alone, so it collects every item sharing
                        // that category, in list order.
                        var itemsMatchingCondition = contactItemsList.Where(item => item.Category == contactItem.Category).ToList();

                        ContactExpanders.Add(new ContactExpander(itemsMatchingCondition, contactItem.Category));
                    }

                 
                }
            }
        }
    }
}
