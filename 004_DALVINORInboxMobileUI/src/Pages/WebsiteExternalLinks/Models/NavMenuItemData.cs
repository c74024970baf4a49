using DALVINOR.Inbox.Mobile.Core.Enums;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks.Models;

/// <summary>
/// One entry of the side menus and of the sorted list of the user's applications: an
/// application link, a section title or a separator (see ItemType).
/// </summary>
public partial class NavMenuItemData : ObservableObject
{
    /// <summary>
    /// The application's id; 0 for entries that are not applications.
    /// </summary>
    [ObservableProperty]
    private int _applicationId;

    [ObservableProperty]
    private string _title;

    [ObservableProperty]
    private string _route;

    /// <summary>
    /// The icon path used in the Blazor view (/images/...).
    /// </summary>
    [ObservableProperty]
    private string _iconSource;

    /// <summary>
    /// The icon's bare name used by MAUI image sources.
    /// </summary>
    [ObservableProperty]
    private string _iconMAUISource;

    /// <summary>
    /// The position within its group, from 1; the custom order when the user set one.
    /// </summary>
    [ObservableProperty]
    private int _order;

    [ObservableProperty]
    private bool _isHidden;

    [ObservableProperty]
    private bool _isIconVisible = true;

    [ObservableProperty]
    private bool _isShevronVisible;

    [ObservableProperty]
    private bool _isSelected;

    [ObservableProperty]
    private bool _isInBetaTesting;

    [ObservableProperty]
    private SideMenuItemType _itemType;

    /// <summary>
    /// The application group the item belongs to by default.
    /// </summary>
    [ObservableProperty]
    private int _itemDefaultGroup;

    /// <summary>
    /// The application group the item is in now: the default one, or the one the user moved it to.
    /// </summary>
    [ObservableProperty]
    private int _itemCurrentGroup;
}
