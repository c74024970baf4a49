/*
 * Shared base for the app's view models: it keeps the injected services and loads the user
 * configuration from the local store during construction. It also exposes bindable status and
 * notification state. The configuration methods each write through the user configuration service
 * and then re-read the local store, so after each call UserApplicationConfiguration holds what was
 * stored rather than the object passed in. Notification categories come from a JSON string in
 * preferences when one is cached, otherwise from the data sync client. Derived view models pass
 * their dependencies through the constructor and reach the logger through the protected field or
 * the Logger property.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync;
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync.Models;
using DALVINOR.Inbox.Mobile.Papyrus.Helpers;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.MainPageNavigationWrapper;
using CommunityToolkit.Mvvm.ComponentModel;
using Newtonsoft.Json;

namespace DALVINOR.Inbox.Mobile.UI.ViewModels
{
    public partial class ViewModelBase : ObservableObject
    {
        #region Private Fields
        private readonly IThemeResourceProvider? _themeResourceProvider;
        private readonly IMainPageNavigationWrapper _mainPageNavigationWrapper;
        private readonly IDataSyncClient _dataSyncClient;
        private readonly IPreferencesService _preferencesService;
        private readonly IApplicationLifeCycleState _applicationLifeCycleState;
        private readonly IUserConfigurationService _userConfigurationService;
        protected readonly ILogger _logger;
        private string _razorStatusIndicatorIconSource;
        private string _mauiStatusIndicatorIconSource;
        private bool _hasUnreadNotifications;
        /// <summary>
        /// The toolkit generates a public InboxIconSource property from this field that raises
        /// change notifications; HasUnreadNotifications is what sets it in this class.
        /// </summary>
        [ObservableProperty]
        private string? _inboxIconSource;
        #endregion

        #region Public Properties

        /// <summary>
        /// Filled from the local store by the constructor, so derived constructor bodies can
        /// already read it; replaced after each SetUserAppPreferences or
        /// SaveUserAppPreferencesAsync call.
        /// </summary>
        public UserConfiguration UserApplicationConfiguration { get; set; }
        /// <summary>
        /// Not assigned by any code in this class, including
        /// GetAllNotificationCategoriesFromAppPreferencesAsync, which returns its list instead of
        /// storing it here.
        /// </summary>
        public List<DataSyncNotificationCategoryDto> AllNotificationCategories { get; set; }
        public string RazorStatusIndicatorIconSource
        {
            get { return _razorStatusIndicatorIconSource; }
            set
            {
                if (RazorStatusIndicatorIconSource != value)
                {
                    SetProperty(ref _razorStatusIndicatorIconSource, value);
                    RazorStatusIndicatorIconSource = value;
                }
            }
        }

        public string MauiStatusIndicatorIconSource
        {
            get { return _mauiStatusIndicatorIconSource; }
            set
            {
                if (_mauiStatusIndicatorIconSource != value)
                {
                    SetProperty(ref _mauiStatusIndicatorIconSource, value);
                    MauiStatusIndicatorIconSource = value;
                }
            }
        }

        /// <summary>
        /// The logger, for the view models that log through this name.
        /// </summary>
        protected ILogger Logger => _logger;

        /// <summary>
        /// The icon is recomputed on every set, even when the value is unchanged: true picks the
        /// unread bell image, false the plain bell.
        /// </summary>
        public bool HasUnreadNotifications
        {
            get { return _hasUnreadNotifications; }
            set
            {
                SetProperty(ref _hasUnreadNotifications, value);
                InboxIconSource = value ? "/images/mainnavmenu/bell_unread_icon.svg" : "/images/mainnavmenu/bell_light_icon.svg";
            }
        }
        #endregion
        #region Constructor
        /// <summary>
        /// Only the theme provider is optional. The configuration is loaded last, after the
        /// configuration service field is assigned, because SetUserConfigurationFromPreferences
        /// reads that field.
        /// </summary>
        public ViewModelBase(IMainPageNavigationWrapper mainPageNavigationWrapper, IDataSyncClient dataSyncClient, IPreferencesService preferencesService, IApplicationLifeCycleState applicationLifeCycleState, ILogger logger, IUserConfigurationService userConfigurationService, IThemeResourceProvider? themeResourceProvider = null)
        {
            _themeResourceProvider = themeResourceProvider;
            _mainPageNavigationWrapper = mainPageNavigationWrapper;
            _dataSyncClient = dataSyncClient;
            _preferencesService = preferencesService;
            _applicationLifeCycleState = applicationLifeCycleState;
            _logger = logger;
            _userConfigurationService = userConfigurationService;
            SetUserConfigurationFromPreferences();
        }
        #endregion

        #region Public Methods
        public void SetUserConfigurationFromPreferences()
        {
            UserApplicationConfiguration = _userConfigurationService.GetConfigurationFromLocalStore();
        }

        /// <summary>
        /// Stores the DTO locally, then reads it back so the property holds the stored
        /// UserConfiguration form rather than the DTO.
        /// </summary>
        public void SetUserAppPreferences(DataSyncUserConfigurationDto userConfigurationDto)
        {
            _userConfigurationService.SetConfigurationToLocalStore(userConfigurationDto);
            UserApplicationConfiguration = _userConfigurationService.GetConfigurationFromLocalStore();
        }

        /// <summary>
        /// Same write-then-reload as the DTO overload, for a configuration that is already mapped.
        /// </summary>
        public void SetUserAppPreferences(UserConfiguration userConfiguration)
        {
            _userConfigurationService.SetConfigurationToLocalStore(userConfiguration);
            UserApplicationConfiguration = _userConfigurationService.GetConfigurationFromLocalStore();
        }

        /// <summary>
        /// Sends the in-memory configuration to the remote side, then reloads from the local store;
        /// if the push throws, the reload does not run and the property keeps its current object.
        /// </summary>
        public async Task SaveUserAppPreferencesAsync()
        {
            await _userConfigurationService.PushConfigurationToRemoteAsync(UserApplicationConfiguration);
            UserApplicationConfiguration = _userConfigurationService.GetConfigurationFromLocalStore();
        }

        /// <summary>
        /// Cached categories win: a non-empty string under "allNotificationCategories" is
        /// deserialized with no remote call. An empty or missing entry triggers a remote fetch,
        /// whose result is returned but not written back to preferences here. The method only
        /// awaits in the remote branch.
        /// </summary>
        public async Task<List<DataSyncNotificationCategoryDto>> GetAllNotificationCategoriesFromAppPreferencesAsync()
        {
            List<DataSyncNotificationCategoryDto> allNotificationCategories;
            var allNotificationCategoriesStr = _preferencesService.GetFromDefault<string>("allNotificationCategories", "");
            if (!string.IsNullOrEmpty(allNotificationCategoriesStr))
            {
                allNotificationCategories = JsonConvert.DeserializeObject<List<DataSyncNotificationCategoryDto>>(allNotificationCategoriesStr);
            }
            else
            {
                allNotificationCategories = await _dataSyncClient.GetAllNotificationGategoriesFromRemoteAsync();
            }
            return allNotificationCategories;
        }
        #endregion
    }
}
