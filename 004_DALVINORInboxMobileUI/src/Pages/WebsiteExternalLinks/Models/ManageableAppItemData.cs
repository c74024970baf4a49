using DALVINOR.Inbox.Mobile.Core.Enums;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks.Models;

/// <summary>
/// One row of the app managing page: a group header, an application the user can drag, hide or
/// show, or a group divider (see ItemType).
/// </summary>
public partial class ManageableAppItemData : ObservableObject
{
    /// <summary>
    /// The application's id; 0 for headers, dividers and the Dashboard row.
    /// </summary>
    [ObservableProperty]
    private int _applicationId;

    [ObservableProperty]
    private string _title;

    [ObservableProperty]
    private string _route;

    /// <summary>
    /// The row's handle icon (drag indicator, or lock for rows that stay in place).
    /// </summary>
    [ObservableProperty]
    private string _iconSource;

    /// <summary>
    /// The application's own icon, as the dashboard shows it.
    /// </summary>
    [ObservableProperty]
    private string _dashIconSource;

    /// <summary>
    /// The eye or crossed-out eye icon that shows whether the application is hidden.
    /// </summary>
    [ObservableProperty]
    private string _itemVisibilityIconSource;

    [ObservableProperty]
    private int _order;

    [ObservableProperty]
    private bool _isHidden;

    [ObservableProperty]
    private bool _isInBetaTesting;

    [ObservableProperty]
    private bool _canBeDragged;

    [ObservableProperty]
    private bool _isBeingDragged;

    [ObservableProperty]
    private bool _isBeingDraggedOver;

    /// <summary>
    /// Rows start expanded; toggling a group header collapses or expands the rows of its group.
    /// </summary>
    [ObservableProperty]
    private bool _isUnCollapsed = true;

    /// <summary>
    /// A header's chevron: 270 while its group is expanded, 90 while collapsed.
    /// </summary>
    [ObservableProperty]
    private double _shevronRotation = 270;

    [ObservableProperty]
    private bool _isGroupTogglerVisible;

    [ObservableProperty]
    private SideMenuItemType _itemType;

    /// <summary>
    /// For a header, the group it heads; for a row, the group it belongs to by default.
    /// </summary>
    [ObservableProperty]
    private int _itemDefaultGroup;

    /// <summary>
    /// The group the row is in now; 0 for headers.
    /// </summary>
    [ObservableProperty]
    private int _itemCurrentGroup;
}
