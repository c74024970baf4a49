using DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Maui.Graphics;
using MudBlazor;

namespace DALVINOR.Inbox.Mobile.UI.ViewModels;

public partial class MainLayoutViewModel : ViewModelBase, IDisposable
{
    /// <summary>
    /// The class is partial because each [ObservableProperty] field gets a generated public
    /// property that raises change notifications. That property is named without the underscore and
    /// starts with an upper-case letter. Assign through the property, not the field, or bindings
    /// never hear of the change.
    /// </summary>
    [ObservableProperty]
    private string _popupSubCategoryBtnSoundSource;

    [ObservableProperty]
    private string _popupSubCategorySoundName;

    [ObservableProperty]
    private bool _isNotificationsAllowed;

    [ObservableProperty]
    private bool _isCategoryPopup;

    [ObservableProperty]
    private bool _isImportant;

    [ObservableProperty]
    private Color _popupNotificationsSwitchColor;

    [ObservableProperty]
    private Color _popupNotificationsSwitchThumbColor;

    [ObservableProperty]
    private Color _popupImportantSwitchColor;

    [ObservableProperty]
    private Color _popupImportantSwitchThumbColor;

    [ObservableProperty]
    private ManageableAppItemData _itemBeingDragged;

    /// <summary>
    /// Only reassigning ActiveTheme notifies listeners. Changing members of the MudTheme it already
    /// holds raises nothing.
    /// </summary>
    [ObservableProperty]
    private MudTheme _activeTheme;

    [ObservableProperty]
    private Color _externalLinksNavBarBackground;

    [ObservableProperty]
    private string _appsMenuTitle;

    [ObservableProperty]
    private string _manageAppsButtonTitle;

    [ObservableProperty]
    private string _personalMenuTitle;

    [ObservableProperty]
    private string _sideMenuTitle;

    [ObservableProperty]
    private string _websiteExternalLinksTitle;

    [ObservableProperty]
    private string _dalvinorLogoIcon;

    [ObservableProperty]
    private string _menuIcon;

    [ObservableProperty]
    private string _menuCloseIcon;

    [ObservableProperty]
    private string _editIcon;

    [ObservableProperty]
    private string _shevronLeftIcon;

    [ObservableProperty]
    private string _offlineAlertMessage;

    [ObservableProperty]
    private string _statusIndicatorIcon;

    [ObservableProperty]
    private bool _isOnDeviceLogsEnabled;

    [ObservableProperty]
    private bool _isWebsiteNavbarBackground;
    [ObservableProperty]
    private bool _isNavigatedFromWizard;
    [ObservableProperty]
    private bool _isSavingData;
    [ObservableProperty]
    private bool _isInformationalCardModalOpened;

    /// <summary>
    /// Setting a flag to the value it already holds raises no notification.
    /// </summary>
    [ObservableProperty]
    private bool _isWebViewKeepNavigatingBack;

    [ObservableProperty]
    private bool _isAndroidBackButtonPressed;

    [ObservableProperty]
    private bool _isWebViewKeepNavigatingForward;
}
