using DALVINOR.Inbox.Mobile.Core;
using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Infrastructure;
using DALVINOR.Inbox.Mobile.Infrastructure.AppInsightsSettings;
using DALVINOR.Inbox.Mobile.Infrastructure.Authorization;
using DALVINOR.Inbox.Mobile.Infrastructure.InternetState;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync;
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync.Models;
using DALVINOR.Inbox.Mobile.Infrastructure.UserApplications;
using DALVINOR.Inbox.Mobile.Papyrus.Helpers;
using DALVINOR.Inbox.Mobile.Papyrus.Services;
using DALVINOR.Inbox.Mobile.Papyrus.ViewModels;
using DALVINOR.Inbox.Mobile.UI.Constants;
using DALVINOR.Inbox.Mobile.UI.Helpers;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Utilities;
using DALVINOR.Inbox.Mobile.UI.Models;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.MainPageNavigationWrapper;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.WeakReferenceMessengerWrapper;
using DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks.Factories;
using DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks.Models;
using DALVINOR.Inbox.Mobile.UI.Services;
using DALVINOR.Inbox.Mobile.UI.Services.StatusIndicator;

using System.Collections.ObjectModel;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;

using Mopups.Services;

using MudBlazor;

using Color = Microsoft.Maui.Graphics.Color;

namespace DALVINOR.Inbox.Mobile.UI.ViewModels;

/// <summary>
/// Provides view model for main layout page.
/// The class is partial because each [ObservableProperty] field gets a generated public
/// property that raises change notifications. That property is named without the underscore and
/// starts with an upper-case letter. Assign through the property, not the field, or bindings
/// never hear of the change.
/// </summary>
public partial class MainLayoutViewModel : ViewModelBase, IDisposable
{
    /// <summary>
    /// Field IsFlyoutPresented.
    /// </summary>
    [ObservableProperty]
    private bool _isFlyoutPresented;

    /// <summary>
    /// Field navigateToPushDetails.
    /// </summary>
    [ObservableProperty]
    private bool _navigateToPushDetails;

    /// <summary>
    /// Field _isBackNavigationOnHistoryIgnored.
    /// </summary>
    [ObservableProperty]
    private bool _isBackNavigationOnHistoryIgnored;

    /// <summary>
    /// Field _isLoading.
    /// </summary>
    [ObservableProperty]
    private bool _isLoading;

    /// <summary>
    /// Field _isNavigatedFromWizard.
    /// </summary>
    [ObservableProperty]
    private bool _isNavigatedFromWizard;

    /// <summary>
    /// Field _isSavingData.
    /// </summary>
    [ObservableProperty]
    private bool _isSavingData;

    /// <summary>
    /// Field _isInformationalCardModalOpened.
    /// </summary>
    [ObservableProperty]
    private bool _isInformationalCardModalOpened;

    /// <summary>
    /// Field _isWebViewKeepNavigatingBack. Setting a flag to the value it already holds raises no
    /// notification.
    /// </summary>
    [ObservableProperty]
    private bool _isWebViewKeepNavigatingBack;

    /// <summary>
    /// Field _isAndroidBackButtonPressed.
    /// </summary>
    [ObservableProperty]
    private bool _isAndroidBackButtonPressed;

    /// <summary>
    /// Field _isWebViewKeepNavigatingForward.
    /// </summary>
    [ObservableProperty]
    private bool _isWebViewKeepNavigatingForward;

    /// <summary>
    /// Field _sabreRelatedAppRoute.
    /// </summary>
    [ObservableProperty]
    private string _sabreRelatedAppRoute;

    /// <summary>
    /// Field _isSabrePasswordSaved.
    /// </summary>
    [ObservableProperty]
    private bool _isSabrePasswordSaved;

    /// <summary>
    /// Field _isRESPasswordSaved.
    /// </summary>
    [ObservableProperty]
    private bool _isRESPasswordSaved;

    /// <summary>
    /// Field _navigateToMauiPageOnBackClick.
    /// </summary>
    [ObservableProperty]
    private bool _navigateToMauiPageOnBackClick;

    /// <summary>
    /// Field _allowedToShowDeviceSettings.
    /// </summary>
    [ObservableProperty]
    private bool _allowedToShowDeviceSettings;

    /// <summary>
    /// Field _isStatusIncedentTimeVisibility.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsCommonIncidentVisible))]
    private bool _isStatusIncedentTimeVisibility;

    /// <summary>
    /// Field _popupBtnSoundSource.
    /// </summary>
    [ObservableProperty]
    private string _popupBtnSoundSource;

    /// <summary>
    /// Field _popupSubCategoryBtnSoundSource.
    /// </summary>
    [ObservableProperty]
    private string _popupSubCategoryBtnSoundSource;

    /// <summary>
    /// Field _popupSubCategorySoundName.
    /// </summary>
    [ObservableProperty]
    private string _popupSubCategorySoundName;

    /// <summary>
    /// Field _shevronRightIconSource.
    /// </summary>
    [ObservableProperty]
    private string _shevronRightIconSource;

    /// <summary>
    /// Field _isNotificationsAllowed.
    /// </summary>
    [ObservableProperty]
    private bool _isNotificationsAllowed;

    /// <summary>
    /// Field _isCategoryPopup.
    /// </summary>
    [ObservableProperty]
    private bool _isCategoryPopup;

    /// <summary>
    /// Field _isImportant.
    /// </summary>
    [ObservableProperty]
    private bool _isImportant;

    /// <summary>
    /// Field _menuItemSelectedBackground.
    /// </summary>
    [ObservableProperty]
    private Color _menuItemSelectedBackground;

    /// <summary>
    /// Field _menuItemTextColor.
    /// </summary>
    [ObservableProperty]
    private Color _menuItemTextColor;

    /// <summary>
    /// Field _menuItemsTitleColor.
    /// </summary>
    [ObservableProperty]
    private Color _menuItemsTitleColor;

    /// <summary>
    /// Field _browserSplashBackground.
    /// </summary>
    [ObservableProperty]
    private Color _browserSplashBackground;

    /// <summary>
    /// Field _browserNavBarBackground.
    /// </summary>
    [ObservableProperty]
    private Color _browserNavBarBackground;

    /// <summary>
    /// Field _menuSectionBorderColor.
    /// </summary>
    [ObservableProperty]
    private Color _menuSectionBorderColor;

    /// <summary>
    /// Field _chevronsNavBarBackground.
    /// </summary>
    [ObservableProperty]
    private Color _chevronsNavBarBackground;

    /// <summary>
    /// Field _navBarHeight.
    /// </summary>
    [ObservableProperty]
    private double _navBarHeight;

    /// <summary>
    /// Field _sideMenuIconSize.
    /// </summary>
    [ObservableProperty]
    private double _sideMenuIconSize;

    /// <summary>
    /// Field _sideMenuItemFontSize.
    /// </summary>
    [ObservableProperty]
    private double _sideMenuItemFontSize;

    /// <summary>
    /// Field _popupSwitchWidth.
    /// </summary>
    [ObservableProperty]
    private double _popupSwitchWidth;

    /// <summary>
    /// Field _popupInfoTitleFontSize.
    /// </summary>
    [ObservableProperty]
    private double _popupInfoTitleFontSize;

    /// <summary>
    /// Field _offLineAlertTextFontSize.
    /// </summary>
    [ObservableProperty]
    private double _offLineAlertTextFontSize;

    /// <summary>
    /// Field _smallTextSize.
    /// </summary>
    [ObservableProperty]
    private double _smallTextSize;

    /// <summary>
    /// Field TinyTextSize.
    /// </summary>
    [ObservableProperty]
    private double _tinyTextSize;

    /// <summary>
    /// Field _popupNotificationsSwitchColor.
    /// </summary>
    [ObservableProperty]
    private Color _popupNotificationsSwitchColor;

    /// <summary>
    /// Field _popupNotificationsSwitchThumbColor.
    /// </summary>
    [ObservableProperty]
    private Color _popupNotificationsSwitchThumbColor;

    /// <summary>
    /// Field _popupImportantSwitchColor.
    /// </summary>
    [ObservableProperty]
    private Color _popupImportantSwitchColor;

    /// <summary>
    /// Field _popupImportantSwitchThumbColor.
    /// </summary>
    [ObservableProperty]
    private Color _popupImportantSwitchThumbColor;

    /// <summary>
    /// Field _itemBeingDragged.
    /// </summary>
    [ObservableProperty]
    private ManageableAppItemData _itemBeingDragged;

    /// <summary>
    /// Field _activeTheme. Only reassigning ActiveTheme notifies listeners. Changing members of the
    /// MudTheme it already holds raises nothing.
    /// </summary>
    [ObservableProperty]
    private MudTheme _activeTheme;

    /// <summary>
    /// Field _externalLinksNavBarBackground.
    /// </summary>
    [ObservableProperty]
    private Color _externalLinksNavBarBackground;

    /// <summary>
    /// Field _appsMenuTitle.
    /// </summary>
    [ObservableProperty]
    private string _appsMenuTitle;

    /// <summary>
    /// Field _manageAppsButtonTitle.
    /// </summary>
    [ObservableProperty]
    private string _manageAppsButtonTitle;

    /// <summary>
    /// Field _personalMenuTitle.
    /// </summary>
    [ObservableProperty]
    private string _personalMenuTitle;

    /// <summary>
    /// Field _sideMenuTitle.
    /// </summary>
    [ObservableProperty]
    private string _sideMenuTitle;

    /// <summary>
    /// Field _websiteExternalLinksTitle.
    /// </summary>
    [ObservableProperty]
    private string _websiteExternalLinksTitle;

    /// <summary>
    /// Field _dalvinorLogoIcon.
    /// </summary>
    [ObservableProperty]
    private string _dalvinorLogoIcon;

    /// <summary>
    /// Field _menuIcon.
    /// </summary>
    [ObservableProperty]
    private string _menuIcon;

    /// <summary>
    /// Field _menuCloseIcon.
    /// </summary>
    [ObservableProperty]
    private string _menuCloseIcon;

    /// <summary>
    /// Field _editIcon.
    /// </summary>
    [ObservableProperty]
    private string _editIcon;

    /// <summary>
    /// Field _shevronLeftIcon.
    /// </summary>
    [ObservableProperty]
    private string _shevronLeftIcon;

    /// <summary>
    /// Field _offlineAlertMessage.
    /// </summary>
    [ObservableProperty]
    private string _offlineAlertMessage;

    /// <summary>
    /// Field _statusIndicatorIcon.
    /// </summary>
    [ObservableProperty]
    private string _statusIndicatorIcon;

    /// <summary>
    /// Field _isWebsiteNavbarBackground.
    /// </summary>
    [ObservableProperty]
    private bool _isWebsiteNavbarBackground;

    /// <summary>
    /// Field _dalvinorLogoIconSource.
    /// </summary>
    [ObservableProperty]
    private string _dalvinorLogoIconSource;

    /// <summary>
    /// Field _dalvinorLogoIconSourceMAUI.
    /// </summary>
    [ObservableProperty]
    private string _dalvinorLogoIconSourceMAUI;

    /// <summary>
    /// Field _dalvinorLogoSplashIconSourceMAUI.
    /// </summary>
    [ObservableProperty]
    private string _dalvinorLogoSplashIconSourceMAUI;

    /// <summary>
    /// Field _manageableAppItems.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<ManageableAppItemData> _manageableAppItems = new ObservableCollection<ManageableAppItemData>();

    /// <summary>
    /// Field _userApplications.
    /// </summary>
    private static List<UserApplicationsDtoV2> _userApplications = new List<UserApplicationsDtoV2>();

    /// <summary>
    /// Field _currentPageName.
    /// </summary>
    private string _currentPageName;

    /// <summary>
    /// IsInternetAvailable.
    /// </summary>
    private bool _isInternetAvailable;

    /// <summary>
    /// Field _themeResourceProvider.
    /// </summary>
    private readonly IThemeResourceProvider _themeResourceProvider;

    /// <summary>
    /// Field _appInsightsSettingsService.
    /// </summary>
    private readonly IAppInsightsSettingsService _appInsightsSettingsService;

    /// <summary>
    /// Field _papyrusService.
    /// </summary>
    private readonly IPapyrusService _papyrusService;

    /// <summary>
    /// Field _nativeSnackbarService.
    /// </summary>
    private readonly INativeSnackbarService _nativeSnackbarService;

    /// <summary>
    /// Field _userAccountService.
    /// </summary>
    private readonly IUserAccountService _userAccountService;

    /// <summary>
    /// Field _preferencesService.
    /// </summary>
    private readonly IPreferencesService _preferencesService;

    /// <summary>
    /// Field _internetState.
    /// </summary>
    private readonly IInternetStateProvider _internetState;

    /// <summary>
    /// Field _authorizationService.
    /// </summary>
    private readonly IAuthorizationService _authorizationService;

    /// <summary>
    /// Field _dataSyncInitializer.
    /// </summary>
    private readonly IDataSyncInitializer _dataSyncInitializer;

    /// <summary>
    /// Field _pushNotificationRegistrationService.
    /// </summary>
    private readonly IPushNotificationRegistrationService _pushNotificationRegistrationService;

    /// <summary>
    /// Field _dataSyncClient.
    /// </summary>
    private readonly IDataSyncClient _dataSyncClient;

    /// <summary>
    /// Field _configurationManager.
    /// </summary>
    private readonly IConfigurationManager _configurationManager;

    /// <summary>
    /// Field _weakReferenceMessengerWrapper.
    /// </summary>
    private readonly IWeakReferenceMessengerWrapper _weakReferenceMessengerWrapper;

    /// <summary>
    /// Field _notificationsService.
    /// </summary>
    private readonly INotificationsService _notificationsService;

    /// <summary>
    /// Field _mainPageNavigation.
    /// </summary>
    private readonly IMainPageNavigationWrapper _mainPageNavigation;

    /// <summary>
    /// Field _device.
    /// </summary>
    private readonly IMAUIDevice _device;

    /// <summary>
    /// Field _contactListService.
    /// </summary>
    private readonly IContactListService _contactListService;

    /// <summary>
    /// Field _statusIndicatorServive.
    /// </summary>
    private readonly IStatusIndicatorServive _statusIndicatorServive;

    /// <summary>
    /// Field _userApplicationsService.
    /// </summary>
    private readonly IUserApplicationsService _userApplicationsService;

    /// <summary>
    /// Field _onDeviceLoggerConfigurationService.
    /// </summary>
    private readonly IFileLoggerConfigurationService _onDeviceLoggerConfigurationService;

    /// <summary>
    /// Field _userConfigurationService.
    /// </summary>
    private readonly IUserConfigurationService _userConfigurationService;

    /// <summary>
    /// Field _applicationThemeManager.
    /// </summary>
    private readonly IApplicationThemeManager _applicationThemeManager;

    /// <summary>
    /// Field _cleanupService.
    /// </summary>
    private readonly ICleanupService _cleanupService;

    /// <summary>
    /// Field _feedbackService.
    /// </summary>
    private readonly IFeedbackService _feedbackService;

    /// <summary>
    /// Field _isOnDeviceLogsEnabled.
    /// </summary>
    [ObservableProperty]
    private bool _isOnDeviceLogsEnabled;

    private bool _disposed;

    /// <summary>
    /// Field _isNavSideMenuCollapsed. The side menu starts closed.
    /// </summary>
    [ObservableProperty]
    private bool _isNavSideMenuCollapsed = true;

    /// <summary>
    /// Field _personalGroupItems.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<NavMenuItemData> _personalGroupItems = new();

    /// <summary>
    /// Field _applicationGroups: the application groups from the offline table.
    /// </summary>
    private List<DataSyncApplicationGroupDto> _applicationGroups;

    /// <summary>
    /// Field _userApplicationsOrders: the user's own order, group and hidden flag per application,
    /// from the offline table.
    /// </summary>
    private List<DataSyncUserApplicationsOrderDto> _userApplicationsOrders;

    /// <summary>
    /// Field _manageableItemsForSave: the rows changed on the app managing page and not saved yet.
    /// </summary>
    private readonly List<ManageableAppItemData> _manageableItemsForSave = new();

    /// <summary>
    /// Field _privacyPolicyDetails.
    /// </summary>
    private UserApplicationsDtoV2 _privacyPolicyDetails;

    /// <summary>
    /// Field _defaultApplicationGroupIds: the groups with sections of their own (APPS, website,
    /// external links, personal). Any other group is listed as a section after them.
    /// </summary>
    private readonly List<int> _defaultApplicationGroupIds = new()
    {
        (int)ManageableAppItemGroup.AppGroup,
        (int)ManageableAppItemGroup.WebsiteGroup,
        (int)ManageableAppItemGroup.ExternalLinksGroup,
        (int)ManageableAppItemGroup.Personal
    };

    /// <summary>
    /// The logger of ViewModelBase, under the names the partial files use.
    /// </summary>
    private ILogger logger => _logger;

    private ILogger AppLogger => _logger;

    /// <summary>
    /// Clears the filters after logout.
    /// </summary>
    public event Action ClearFiltersAfterLogout;

    /// <summary>
    /// Gets the theme view model.
    /// </summary>
    public ThemeViewModel ThemeViewModel => ThemeViewModel.Default;

    /// <summary>
    /// The inbox page name
    /// Used across the app to check current page name.
    /// </summary>
    public string InboxPageName => "Inbox";

    /// <summary>
    /// Gets the Incidents Navigation Route.
    /// </summary>
    public string NavigationIncedents => ApplicationRoutes.FEEDBACK;

    /// <summary>
    /// Gets the Inbox page route.
    /// </summary>
    public string NavigationRouteInbox => "/notification-list";

    /// <summary>
    /// The settings page name
    /// Used across the app to check current page name.
    /// </summary>
    public string SettingsPageName => "Settings";

    /// <summary>
    /// Gets the Settings page route.
    /// </summary>
    public string NavigationRouteSettings => "/application-settings";

    /// <summary>
    /// Gets the app alt icon path.
    /// </summary>
    public string AppAltIcon => UserApplicationConfiguration.IsDark ? "/images/dashboard/app_alt_icon_dark.svg" : "/images/dashboard/app_alt_icon_light.svg";

    /// <summary>
    /// Gets the ChevronLeftIconSource.
    /// </summary>
    public string ChevronLeftIconSource
    {
        // Theme getters like this one read UserApplicationConfiguration.IsDark each time they are
        // read and have no backing field. A theme switch reaches bindings only when the property
        // is read again.
        get
        {
            // Bare names without a path or extension are used for MAUI image sources. Paths under
            // /images/ are used for web content in the Blazor view.
            return UserApplicationConfiguration.IsDark ? "shevron_left_dark" : "shevron_left";
        }
    }

    /// <summary>
    /// Gets the CloseIconSource.
    /// </summary>
    public string CloseIconSource
    {
        get
        {
            return UserApplicationConfiguration.IsDark ? "close_white" : "close_dark";
        }
    }

    /// <summary>
    /// Gets the SoundButtonOnIconSource.
    /// </summary>
    public string PopupSoundButtonOnIconSource
    {
        get
        {
            // This getter and PopupSoundButtonOffIconSource use the same dark/light suffixes, so
            // both sound button states change theme together.
            return UserApplicationConfiguration.IsDark ? "sound_button_on_dark" : "sound_button_on_light";
        }
    }

    /// <summary>
    /// Gets the SoundButtonOffIconSource.
    /// </summary>
    public string PopupSoundButtonOffIconSource
    {
        get
        {
            return UserApplicationConfiguration.IsDark ? "sound_button_off_dark" : "sound_button_off_light";
        }
    }

    /// <summary>
    /// Gets the menu item badge icon path.
    /// </summary>
    public string MenuItemBadgeIcon
    {
        get
        {
            // This path is used in web markup. MAUIMenuItemBadgeIcon gives the same badge as a
            // bare name for MAUI image sources, so a changed badge needs both updated.
            return UserApplicationConfiguration.IsDark ? "/images/mainnavmenu/beta_bage_dark.svg" : "/images/mainnavmenu/beta_bage_light.svg";
        }
    }

    /// <summary>
    /// Gets the menu item badge icon path.
    /// </summary>
    public string MAUIMenuItemBadgeIcon
    {
        get
        {
            // MAUI counterpart of MenuItemBadgeIcon. It has the same dark/light choice without the
            // path and extension.
            return UserApplicationConfiguration.IsDark ? "beta_bage_dark" : "beta_bage_light";
        }
    }

    /// <summary>
    /// Gets manageable item background colors.
    /// </summary>
    public Color ManagebleItemBackground
    {
        get
        {
            // The resource indexer throws when a key is missing. The "as Color" cast gives null
            // when a key exists but holds a different type. So each key used by these getters must
            // exist in the application resources as a Color.
            return UserApplicationConfiguration.IsDark ? Application.Current.Resources["ManageableItemDarkBackground"] as Color : Application.Current.Resources["Primary"] as Color;
        }
    }

    /// <summary>
    /// Gets the dragged item background colors.
    /// </summary>
    public Color DraggedItemBackground
    {
        get
        {
            // The dragged item uses the secondary background, not the ManagebleItemBackground
            // colours, so it stands out from resting items.
            return UserApplicationConfiguration.IsDark ? Application.Current.Resources["BackgroundSecondaryDark"] as Color : Application.Current.Resources["BackgroundSecondary"] as Color;
        }
    }

    /// <summary>
    /// Gets the icon css style.
    /// </summary>
    public string IconCssStyle
    {
        get
        {
            // Any FontSize other than Small or Large, including values added later, gets
            // "icon-medium".
            return UserApplicationConfiguration.FontSize == ApplicationFontSizes.Small ? "icon-small" :
                UserApplicationConfiguration.FontSize == ApplicationFontSizes.Large ? "icon-large" :
                "icon-medium";
        }
    }

    /// <summary>
    /// Gets the chevron arrow icon offset from right edge.
    /// </summary>
    public int StatusArrowIconOffset
    {
        get
        {
            // Small gives 140, Large gives 154, and every other size gives 148. That is a 6 step
            // above and below the medium value.
            return UserApplicationConfiguration.FontSize == ApplicationFontSizes.Small ? 140 :
                UserApplicationConfiguration.FontSize == ApplicationFontSizes.Large ? 154 :
                148;
        }
    }

    /// <summary>
    /// Gets the settings sub screens ttitle css color.
    /// </summary>
    public string SettingsSubScreensTitleCssColor
    {
        get
        {
            // "ml-n11" appears in both branches. Only the text colour class depends on the theme.
            return UserApplicationConfiguration.IsDark ? "text-white ml-n11" : "text-dark ml-n11";
        }
    }

    /// <summary>
    /// Gets the menu item selected border color property.
    /// </summary>
    public Color MenuItemSelectedBorderColor
    {
        // Same resource pair as LoaderColor and PopupSwitchOnThumbColor. Changing MainInteraction
        // or MainInteractionDark affects all three.
        get { return UserApplicationConfiguration.IsDark ? Application.Current.Resources["MainInteractionDark"] as Color : Application.Current.Resources["MainInteraction"] as Color; }
    }

    /// <summary>
    /// Gets the TextMaskColor.
    /// </summary>
    /// <returns>TextMaskColor,.</returns>
    public Color TextMaskColor => Application.Current.Resources["TextMask"] as Color;

    /// <summary>
    /// Gets the GrayTextColor.
    /// </summary>
    /// <returns>GrayTextColor.</returns>
    public Color GrayTextColor => UserApplicationConfiguration.IsDark ? Application.Current.Resources["TextMaskDark"] as Color : Application.Current.Resources["TextMask"] as Color;

    /// <summary>
    /// Gets the IsManageAppsButtonVisible.
    /// </summary>
    /// <returns>IsManageAppsButtonVisible.</returns>
    public bool IsManageAppsButtonVisible => DashboardItems.Any() && AreAnyVisibleWebsite && AreAnyVisibleExternalLinks || AreAnyVisibleNonSpecificGroups;

    /// <summary>
    /// Gets the button text color.
    /// </summary>
    public Color ButtonTextColor
    {
        get
        {
            // Primary and PrimaryDark are swapped compared with TextColor. In either theme, button
            // text uses the opposite colour to regular text.
            return UserApplicationConfiguration.IsDark ? Application.Current.Resources["PrimaryDark"] as Color : Application.Current.Resources["Primary"] as Color;
        }
    }

    /// <summary>
    /// Gets the text color.
    /// </summary>
    public Color TextColor
    {
        get
        {
            // Mirror of ButtonTextColor: dark theme gives Primary, light theme gives PrimaryDark.
            return UserApplicationConfiguration.IsDark ? Application.Current.Resources["Primary"] as Color : Application.Current.Resources["PrimaryDark"] as Color;
        }
    }

    /// <summary>
    /// Gets the thumb off color.
    /// </summary>
    public Color PopupSwitchOffThumbColor => Application.Current.Resources["Primary"] as Color;

    /// <summary>
    /// Gets the on color.
    /// </summary>
    public Color PopupSwitchOnColor
    {
        get
        {
            // Only the on-track colour has its own dark and light resources. The off-thumb colour
            // is Primary in both themes.
            return UserApplicationConfiguration.IsDark ? Application.Current.Resources["SwitchOnDark"] as Color : Application.Current.Resources["SwitchOnLight"] as Color;
        }
    }

    /// <summary>
    /// Gets the thumb on color.
    /// </summary>
    public Color PopupSwitchOnThumbColor
    {
        get
        {
            return UserApplicationConfiguration.IsDark ? Application.Current.Resources["MainInteractionDark"] as Color : Application.Current.Resources["MainInteraction"] as Color;
        }
    }

    /// <summary>
    /// Gets the off color.
    /// </summary>
    public Color PopupSwitchOffColor
    {
        get
        {
            // The light branch uses TextMask, the same resource TextMaskColor returns. Dark mode
            // uses the outline stroke colour instead.
            return UserApplicationConfiguration.IsDark ? Application.Current.Resources["BorderStrokeOutlineDark"] as Color : Application.Current.Resources["TextMask"] as Color;
        }
    }

    /// <summary>
    /// Gets the title color.
    /// </summary>
    public Color TitleColor
    {
        get
        {
            // Light mode uses TextPrimary, not PrimaryDark as TextColor does. TitleColor and
            // TextColor match only in dark mode.
            return UserApplicationConfiguration.IsDark ? Application.Current.Resources["Primary"] as Color : Application.Current.Resources["TextPrimary"] as Color;
        }
    }

    /// <summary>
    /// Gets the LoaderColor.
    /// </summary>
    public Color LoaderColor
    {
        get
        {
            return UserApplicationConfiguration.IsDark ? Application.Current.Resources["MainInteractionDark"] as Color : Application.Current.Resources["MainInteraction"] as Color;
        }
    }

    /// <summary>
    /// Gets the NavBarIconFrameWidth property.
    /// </summary>
    public double NavBarIconFrameWidth => 56;

    /// <summary>
    /// Gets the NavBarIconMargin property.
    /// </summary>
    public Thickness NavBarIconMargin => new(0);

    /// <summary>
    /// Gets the LogoIconSize property.
    /// </summary>
    public double LogoIconSize => UserApplicationConfiguration.FontSize == ApplicationFontSizes.Large ? 42 : (UserApplicationConfiguration.FontSize == ApplicationFontSizes.Small ? 38 : 40);

    /// <summary>
    /// Gets the CurrentPageRoute property.
    /// </summary>
    public string? CurrentPageRoute { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether gets or sets is NavMenu is sollapsed or expanded.
    /// </summary>
    public bool IsNavMenuCollapsed { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether gets or sets is NavMenu should use back button instead of home button.
    /// </summary>
    public bool IsNavMenuUseBackButton { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether gdets or sets if nav menu has blue back button and plain text on it.
    /// </summary>
    public bool NoSettingsAndInboxButtonsOnNavBar { get; set; }

    /// <summary>
    /// Gets a value indicating whether gets is NavMenu has back button not on history.
    /// </summary>
    public bool HasConstraintsNavigationBarExceptSabreOrRes => NoSettingsAndInboxButtonsOnNavBar && CurrentPageName != "Sabre password" && CurrentPageName != "RES password";

    /// <summary>
    /// Items count only while not hidden. ItemCurrentGroup is compared with the numeric value of
    /// ManageableAppItemGroup.WebsiteGroup, so it must use the same numbering as that enum.
    /// IsManageAppsButtonVisible combines this check with &amp;&amp; before the ||. That means it
    /// reads as (DashboardItems.Any() &amp;&amp; website &amp;&amp; external links) || non-specific
    /// groups, so a visible non-specific group alone shows the button even when DashboardItems is
    /// empty.
    /// </summary>
    private bool AreAnyVisibleWebsite => AllSortedNavMenuItems.Any((app) => app.IsHidden == false && app.ItemCurrentGroup.Equals((int)ManageableAppItemGroup.WebsiteGroup));

    /// <summary>
    /// Same rule as the website check, but for ManageableAppItemGroup.ExternalLinksGroup. Both this check and
    /// the website check must be true, together with a non-empty DashboardItems, for that branch of
    /// IsManageAppsButtonVisible to show the button.
    /// </summary>
    private bool AreAnyVisibleExternalLinks => AllSortedNavMenuItems.Any((app) => app.IsHidden == false && app.ItemCurrentGroup.Equals((int)ManageableAppItemGroup.ExternalLinksGroup));

    /// <summary>
    /// NonSpecificGroupsList is rebuilt and every group Id is parsed again for each item tested, so
    /// the cost grows with items times groups. When _applicationGroups is null, the list is empty
    /// and this is false. A group counts only if its parsed Id is not among
    /// _defaultApplicationGroupIds.
    /// </summary>
    private bool AreAnyVisibleNonSpecificGroups => AllSortedNavMenuItems.Any((app) => app.IsHidden == false && NonSpecificGroupsList.Select(s => ParseStringToNumberUtilities.GetIntFromString(s.Id)).Contains(app.ItemCurrentGroup));

    /// <summary>
    /// Gets the groups which fall under non-default, or uncategorized category.
    /// </summary>
    public List<DataSyncApplicationGroupDto> NonSpecificGroupsList =>
        _applicationGroups == null ?
            new List<DataSyncApplicationGroupDto>() :
        _applicationGroups
            .Where(appGroup => _defaultApplicationGroupIds.Contains(ParseStringToNumberUtilities.GetIntFromString(appGroup.Id)) == false)
            .ToList();

    /// <summary>
    /// Gets or sets the current display page name.
    /// </summary>
    public string CurrentPageName
    {
        get { return _currentPageName; }
        // SetProperty raises PropertyChanged only when the new value differs from the stored one.
        // HasConstraintsNavigationBarExceptSabreOrRes reads CurrentPageName but gets no change
        // event from this setter. It also matches the exact strings "Sabre password" and "RES
        // password".
        set { SetProperty(ref _currentPageName, value); }
    }

    /// <summary>
    /// Gets or sets the page user required to return to.
    /// </summary>
    public string PageToReturn { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether returns value indicating that Internet is Available.
    /// </summary>
    public bool IsInternetAvailable
    {
        get
        {
            return _isInternetAvailable;
        }

        set
        {
            // Assigning the same connectivity value again raises no change notification. Handlers
            // see only real transitions between available and unavailable.
            SetProperty(ref _isInternetAvailable, value);
        }
    }

    /// <summary>
    /// Gets a value indicating whether returns value indicating that Dashboard page is currently open in foreground and has no modal stacked above it.
    /// </summary>
    public virtual bool IsDashboardOpened => Application.Current.MainPage.Navigation.ModalStack.Count <= 0 && IsDashboardOpenedInBlazorWebview;

    /// <summary>
    /// Gets or sets the pages factory.
    /// </summary>
    public IWebsiteExternalLinksPagesFactory PagesFactory { get; set; }

    /// <summary>
    /// Gets a value indicating whether gets a value indicating whether Dashboard page is currently open in foreground and has no modal stacked above it.
    /// </summary>
    public bool IsDashboardOpenedInBlazorWebview;

    /// <summary>
    /// Gets the user user applications.
    /// </summary>
    public static List<UserApplicationsDtoV2> UserApplications { get => _userApplications; }

    /// <summary>
    /// Gets the report debrief applications.
    /// </summary>
    public static List<UserApplicationsDtoV2> ReportDebriefApplications => new ();

    /// <summary>
    /// Gets the text for settings popup to leave when save button was pressed.
    /// </summary>
    public string SettingsPopupButtonSaveText => "Save & Leave";

    /// <summary>
    /// Gets the text for settings popup to leave without save button was pressed.
    /// </summary>
    public string SettingsPopupButtonDiscardText => "Discard & Leave";

    /// <summary>
    /// Gets or sets the Incidents View Model for global search.
    /// </summary>
    public FeedbackViewModel IncidentsViewModel { get; set; }

    /// <summary>
    /// Gets the changes of the open settings page that are not saved yet.
    /// </summary>
    public UnSavedSettingsChanges UnSavedSettingsChanges { get; } = new();

    /// <summary>
    /// Gets the user's applications: ordered by group and order, with the user's own order, groups
    /// and hidden flags applied.
    /// </summary>
    public ObservableCollection<NavMenuItemData> AllSortedNavMenuItems { get; } = new();

    /// <summary>
    /// Gets the dashboard tiles: the visible applications of the APPS group.
    /// </summary>
    public ObservableCollection<DashboardItemData> DashboardItems { get; } = new();

    /// <summary>
    /// Gets the side menu of the MAUI pages: APPS, website and links, the other groups, personal.
    /// </summary>
    public ObservableCollection<NavMenuItemData> SidebarInWebViewItems { get; } = new();

    /// <summary>
    /// Gets the website and external links entries, each shown when it has visible links.
    /// </summary>
    public ObservableCollection<NavMenuItemData> WebsiteAndExternalLinksItems { get; } = new();

    /// <summary>
    /// Gets the APPS section of the Blazor side menu.
    /// </summary>
    public ObservableCollection<NavMenuItemData> AppsGroupItemsInBlazorSidebar { get; } = new();

    /// <summary>
    /// Gets the visible applications of the groups without sections of their own.
    /// </summary>
    public ObservableCollection<NavMenuItemData> NonSpecificAppGroupInBlazorSidebar { get; } = new();

    /// <summary>
    /// Gets or sets the Trip Info application.
    /// </summary>
    public UserApplicationsDtoV2 TripInfoDetails { get; set; }

    /// <summary>
    /// Gets a value indicating whether an incident (or the offline state) is shown.
    /// </summary>
    public bool IsCommonIncidentVisible => IsStatusIncedentTimeVisibility;

    /// <summary>
    /// Initializes a new instance of the <see cref="MainLayoutViewModel"/> class.
    /// </summary>
    public MainLayoutViewModel(
        IMainPageNavigationWrapper mainPageNavigation,
        IDataSyncClient dataSyncClient,
        IPreferencesService preferencesService,
        IApplicationLifeCycleState applicationLifeCycleState,
        ILogger logger,
        IUserConfigurationService userConfigurationService,
        IThemeResourceProvider themeResourceProvider,
        IAppInsightsSettingsService appInsightsSettingsService,
        IPapyrusService papyrusService,
        INativeSnackbarService nativeSnackbarService,
        IUserAccountService userAccountService,
        IInternetStateProvider internetState,
        IAuthorizationService authorizationService,
        IDataSyncInitializer dataSyncInitializer,
        IPushNotificationRegistrationService pushNotificationRegistrationService,
        IConfigurationManager configurationManager,
        IWeakReferenceMessengerWrapper weakReferenceMessengerWrapper,
        INotificationsService notificationsService,
        IMAUIDevice device,
        IContactListService contactListService,
        IStatusIndicatorServive statusIndicatorServive,
        IUserApplicationsService userApplicationsService,
        IFileLoggerConfigurationService onDeviceLoggerConfigurationService,
        IApplicationThemeManager applicationThemeManager,
        ICleanupService cleanupService,
        IFeedbackService feedbackService)
        : base(mainPageNavigation, dataSyncClient, preferencesService, applicationLifeCycleState, logger, userConfigurationService, themeResourceProvider)
    {
        _mainPageNavigation = mainPageNavigation;
        _dataSyncClient = dataSyncClient;
        _preferencesService = preferencesService;
        _userConfigurationService = userConfigurationService;
        _themeResourceProvider = themeResourceProvider;
        _appInsightsSettingsService = appInsightsSettingsService;
        _papyrusService = papyrusService;
        _nativeSnackbarService = nativeSnackbarService;
        _userAccountService = userAccountService;
        _internetState = internetState;
        _authorizationService = authorizationService;
        _dataSyncInitializer = dataSyncInitializer;
        _pushNotificationRegistrationService = pushNotificationRegistrationService;
        _configurationManager = configurationManager;
        _weakReferenceMessengerWrapper = weakReferenceMessengerWrapper;
        _notificationsService = notificationsService;
        _device = device;
        _contactListService = contactListService;
        _statusIndicatorServive = statusIndicatorServive;
        _userApplicationsService = userApplicationsService;
        _onDeviceLoggerConfigurationService = onDeviceLoggerConfigurationService;
        _applicationThemeManager = applicationThemeManager;
        _cleanupService = cleanupService;
        _feedbackService = feedbackService;

        // The status indicator writes its icons and incident flag to this view model.
        _statusIndicatorServive.MainViewModel = this;
        _isInternetAvailable = _internetState.IsOnline;
    }

    /// <summary>
    /// Loads the side menu and the dashboard after sign-in, on start and when the device is back
    /// online: the user's applications (from the API), their groups and the user's order (from the
    /// offline tables) are pulled when online and read, then the configuration is applied.
    /// </summary>
    public async Task InitializeAsync()
    {
        try
        {
            SubscribeToMessages();
            IsInternetAvailable = _internetState.IsOnline;

            if (IsInternetAvailable)
            {
                await PullApplicationsDetailsAsync();
            }

            await RetrieveApplicationsDetailsAsync();

            IsOnDeviceLogsEnabled = (await _onDeviceLoggerConfigurationService.GetLoggerConfigurationFromLocalStoreAsync()).IsEnabled;

            SetUserConfigurationFromPreferences();
            SetApplicationConfiguration(UserApplicationConfiguration);
        }
        catch (Exception ex)
        {
            AppLogger.LogError(ex, "Error initializing the main layout.", nameof(InitializeAsync));
        }
    }

    /// <summary>
    /// Pulls the application groups and the user's order (offline tables) and the user's
    /// applications (API).
    /// </summary>
    public async Task PullApplicationsDetailsAsync()
    {
        await _dataSyncClient.PullApplicationGroupsAsync();
        await _dataSyncClient.PullUserApplicationsOrderAsync();
        await _userApplicationsService.PullApplicationsFromRemoteAsync();
    }

    /// <summary>
    /// Pushes the user's order changes made on the app managing page, then pulls the details.
    /// </summary>
    public async Task PushPullApplicationsDetailsAsync()
    {
        await _dataSyncClient.PushUserApplicationsOrderAsync();
        await PullApplicationsDetailsAsync();
    }

    /// <summary>
    /// Reads the groups, the user's order and the user's applications from the local stores.
    /// </summary>
    public async Task RetrieveApplicationsDetailsAsync()
    {
        _applicationGroups = await _dataSyncClient.GetApplicationGroupsAsync();
        _userApplicationsOrders = await _dataSyncClient.GetUserApplicationsOrderAsync();

        _userApplications.Clear();
        await SetUserApplicationsIfNeed();

        TripInfoDetails = await GetTripInfoObjectDetailsAsync(_userApplications);
        await GetPrivacyPolicyObjectDetailsAsync(_userApplications);
    }

    /// <summary>
    /// The user's applications from the local store, without the reports and debriefs (their own
    /// page lists them); once groups are known, only the applications of known groups.
    /// </summary>
    public async Task<List<UserApplicationsDtoV2>> GetUserApplicationsAsync(List<DataSyncApplicationGroupDto> applicationGroups)
    {
        var applications = await _userApplicationsService.GetApplicationsFromLocalStoreAsync();
        var groupIds = applicationGroups?.Select(group => ParseStringToNumberUtilities.GetIntFromString(group.Id)).ToList();

        return applications
            .Where(app => !app.IsReportOrDebrief)
            .Where(app => groupIds is null || groupIds.Count == 0 || groupIds.Contains(app.DefaultGroupId))
            .ToList();
    }

    /// <summary>
    /// Sets the privacy policy entry of the personal menu: the "Privacy policy" application, or
    /// the app's own page (order 5) when the user has none.
    /// </summary>
    public Task<UserApplicationsDtoV2> GetPrivacyPolicyObjectDetailsAsync(List<UserApplicationsDtoV2> userApplications)
    {
        _privacyPolicyDetails = userApplications?.FirstOrDefault(a => string.Equals(a.Name, "Privacy policy", StringComparison.CurrentCultureIgnoreCase))
            ?? new UserApplicationsDtoV2
            {
                Name = "Privacy policy",
                RedirectUrl = ApplicationRoutes.PRIVACY_POLICY,
                DefaultOrder = 5
            };

        return Task.FromResult(_privacyPolicyDetails);
    }

    /// <summary>
    /// Gets the count of unread notifications in the local store.
    /// </summary>
    public async Task<long> GetUnreadNotificationsCountAsync()
    {
        return await _dataSyncClient.GetUnreadNotificationsCountAsync();
    }

    /// <summary>
    /// Pulls the notifications, then sets the unread badge and tells the count to subscribers.
    /// </summary>
    public async Task UpdateUnreadNotificationsCountFromRemoteTableAsync()
    {
        try
        {
            await _dataSyncClient.PullNotificationsAsync();
            var count = await GetUnreadNotificationsCountAsync();
            HasUnreadNotifications = count > 0;
            WeakReferenceMessenger.Default.Send(new CountOfUnreadNotificationsChangedMessage { CountOfUnreadNotifications = count });
        }
        catch (Exception ex)
        {
            AppLogger.LogError(ex, "Error updating the count of unread notifications.", nameof(UpdateUnreadNotificationsCountFromRemoteTableAsync));
        }
    }

    /// <summary>
    /// A tap on the side menu of a MAUI page: the current page's entry only closes the menu; any
    /// other navigates to its route.
    /// </summary>
    public async Task SideMenuItemClickedAsync(NavMenuItemData item)
    {
        if (item.Title == CurrentPageName)
        {
            _weakReferenceMessengerWrapper.SendMessage(new CloseNavSideMenuMessage());
            return;
        }

        await _device.RunOnMainThreadAsync(() => NavigateToMenuItem.Execute(item));
    }

    /// <summary>
    /// Whether the address belongs to one of the user's applications that open in the app's
    /// web view (browser type one).
    /// </summary>
    public bool IsAppFromTypeOneBrowser(string url)
    {
        var applicationName = ApplicationRoutes.GetNameByRoute(url);
        return UserApplications.Any(app => app.Name == applicationName && app.BrowserType == ApplicationBrowserType.InAppWebView);
    }
}
