/*
 * Builds the side-menu collections of the main layout and handles menu taps and drag-and-drop
 * reordering of app entries. SetManageableAppsMenu fills ManageableAppItems group by group from
 * _applicationGroups and AllSortedNavMenuItems. UpdateDashboardAndAppsGroupItems derives
 * DashboardItems and AppsGroupItemsInBlazorSidebar from group 1 of that list, and
 * SetSidebarInWebViewAndNonSpecificAppGroupsInBlazorSidebar then joins the apps, links, remaining
 * groups and personal lists into SidebarInWebViewItems. The drag commands share ItemBeingDragged:
 * ItemDragged must set it before ItemDraggedOver or ItemDropped compare against it, and a drop
 * moves the entry, renumbers Order and queues the entry for saving.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Infrastructure;
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync;
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync.Models;
using DALVINOR.Inbox.Mobile.Papyrus;
using DALVINOR.Inbox.Mobile.UI.Constants;
using DALVINOR.Inbox.Mobile.UI.Converters;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Utilities;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.WeakReferenceMessengerWrapper;
using Microsoft.Datasync.Client;
using DataSyncApplicationGroupDto = DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync.Models.DataSyncApplicationGroupDto;
using ManageableAppItemData = DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks.Models.ManageableAppItemData;
using NavMenuItemData = DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks.Models.NavMenuItemData;

namespace DALVINOR.Inbox.Mobile.UI.ViewModels;

public partial class MainLayoutViewModel : ViewModelBase, IDisposable
{
    #region Commands
    /// <summary>
    /// Each read of the property builds a new Command. The parameter is expected to be a
    /// NavMenuItemData, and its Route is compared with CurrentPageRoute to pick between closing the
    /// menu and navigating.
    /// </summary>
    public ICommand NavigateToMenuItem
    {
        get
        {
            return new Command((p) =>
            {
                var menuItemDetails = p as NavMenuItemData;
                bool isTheCurrentPage = CurrentPageRoute == menuItemDetails.Route;
                IsLoading = true;
                // Tapping the entry of the page already shown only closes the side menu, so the
                // same page is not navigated to again.
                if (isTheCurrentPage)
                {
                    _weakReferenceMessengerWrapper.SendMessage(new CloseNavSideMenuMessage());
                    IsLoading = false;
                    return;
                }
                // Only Title and Route are passed on; the receiver of the message performs the
                // navigation, and IsLoading is cleared as soon as the message is sent.
                _weakReferenceMessengerWrapper.SendMessage(new NavigationRouteMessage(new NavMenuItemDetails
                {
                    Title = menuItemDetails.Title,
                    Route = menuItemDetails.Route
                }));
                IsLoading = false;
            });
        }
    }

    /// <summary>
    /// Marks the pressed entry as the drag source and stores it in ItemBeingDragged, which the over
    /// and drop commands compare against; it also swaps in the active drag icon and vibrates.
    /// </summary>
    public ICommand ItemDragged
    {
        get
        {
            return new Command((p) =>
            {
                ManageableAppItemData manageableAppItem = (p as ManageableAppItemData);
                manageableAppItem.IsBeingDragged = true;
                ItemBeingDragged = manageableAppItem;
                manageableAppItem.IconSource = "drag_indicator_active";
                SystemUtilities.Vibrate();
            });
        }
    }

    /// <summary>
    /// Clears the highlight when the drag leaves an entry.
    /// </summary>
    public ICommand ItemDragLeave
    {
        get
        {
            return new Command((p) =>
            {
                (p as ManageableAppItemData).IsBeingDraggedOver = false;
            });
        }
    }

    /// <summary>
    /// When the drag passes back over its own source, IsBeingDragged is cleared and no highlight is
    /// shown; any other entry is highlighted.
    /// </summary>
    public ICommand ItemDraggedOver
    {
        get
        {
            return new Command((p) =>
            {
                ManageableAppItemData draggedOverItem = (p as ManageableAppItemData);
                if (draggedOverItem == ItemBeingDragged)
                {
                    draggedOverItem.IsBeingDragged = false;
                }
                draggedOverItem.IsBeingDraggedOver = draggedOverItem != ItemBeingDragged;
            });
        }
    }

    /// <summary>
    /// The source icon goes back to the plain drag indicator before any check, so it is reset even
    /// when the drop is rejected.
    /// </summary>
    public ICommand ItemDropped
    {
        get
        {
            return new Command((p) =>
            {
                ManageableAppItemData droppedOverItem = (p as ManageableAppItemData);
                ItemBeingDragged.IconSource = "drag_indicator";
                try
                {
                    ManageableAppItemData itemToMove = ItemBeingDragged;
                    ManageableAppItemData itemToInsertBefore = droppedOverItem;
                    int indexOfItemToMove = ManageableAppItems.IndexOf(itemToMove);
                    int indexOfItemToInsertBefore = ManageableAppItems.IndexOf(itemToInsertBefore);
                    // The drop is ignored when either entry is missing, when an entry is dropped
                    // on itself, on the section title of group 1, or on a section title whose
                    // group currently has no entries in ManageableAppItems.
                    if (
                        itemToMove == null ||
                        itemToInsertBefore == null ||
                        itemToMove == itemToInsertBefore ||
                        (itemToInsertBefore.ItemType == SideMenuItemType.MenuSectionTitle && itemToInsertBefore.ItemDefaultGroup == 1) ||
                        (itemToInsertBefore.ItemType == SideMenuItemType.MenuSectionTitle && ManageableAppItems.Where(x => x.ItemCurrentGroup == itemToInsertBefore.ItemDefaultGroup).ToList().Count == 0)
                    ) return;
                    // A false result from IsPossibleToMove for the target index also leaves the
                    // list unchanged.
                    if (!IsPossibleToMove(indexOfItemToInsertBefore, itemToMove)) return;
                    // Runs before MoveItem so that dropping on a collapsed section's title expands
                    // it first.
                    PrepareToMoveInCollapsedSection(itemToInsertBefore);
                    MoveItem(itemToInsertBefore, indexOfItemToInsertBefore, itemToMove, indexOfItemToMove);
                    // Renumbering must follow MoveItem, because UpdateApplicationsOrder reads the
                    // entries' positions in the list after the move.
                    RefreshGroupToggleVisibility();
                    UpdateApplicationsOrder();
                    AddItemToManageableCollectionForSave(itemToMove);
                    SystemUtilities.Vibrate();
                }
                catch (Exception ex)
                {
                    // Any failure is logged and swallowed, so the list stays as far as the steps
                    // had got.
                    logger.LogError(ex, $"Item dropped command failure.");
                }
            });
        }
    }
    #endregion

    /// <summary>
    /// Acts only when the target is a section title, some entry has that title's default group, and
    /// not every entry currently in that group is uncollapsed. It then marks all those entries
    /// uncollapsed and sets the title's chevron to 270 degrees.
    /// </summary>
    private void PrepareToMoveInCollapsedSection(ManageableAppItemData itemToInsertBefore)
    {
        if (itemToInsertBefore != null
            && itemToInsertBefore.ItemType == SideMenuItemType.MenuSectionTitle
            && ManageableAppItems.Any(serviceGroup => serviceGroup.ItemDefaultGroup == itemToInsertBefore.ItemDefaultGroup)
            && !ManageableAppItems.Where(service => service.ItemCurrentGroup == itemToInsertBefore.ItemDefaultGroup).All(x => x.IsUnCollapsed))
        {
            foreach (var service in ManageableAppItems
                .Where(service => service.ItemCurrentGroup == itemToInsertBefore.ItemDefaultGroup)
                .ToList())
            {
                service.IsUnCollapsed = true;
            }
            itemToInsertBefore.ShevronRotation = 270;
        }
    }
    /// <summary>
    /// For each group except the one whose Id parses to 4, the app entries currently in it,
    /// Dashboard excluded, get Order 1..n by list position. Example: a group listing B, A, C after
    /// B was dropped before A gives B=1, A=2, C=3, and Dashboard keeps its Order 0.
    /// </summary>
    void UpdateApplicationsOrder()
    {
        logger.LogInformation("Starting update appls order");
        foreach (var appGroup in _applicationGroups.Where(app => ParseStringToNumberUtilities.GetIntFromString(app.Id) != 4))
        {
            var manageableApps = ManageableAppItems
                .Where(x =>
                    x.ItemType == SideMenuItemType.ManageableAppItem &&
                    x.Title != "Dashboard" &&
                    x.ItemCurrentGroup == ParseStringToNumberUtilities.GetIntFromString(appGroup.Id))
                .ToList();

            for (int i = 0; i < manageableApps.Count; i++)
            {
                manageableApps[i].Order = i + 1;
            }
        }
        logger.LogInformation("Apps order updated.");
    }

    #region Page columns group
    /// <summary>
    /// Being async void, callers cannot await it; the privacy policy details are fetched first when
    /// missing, because the fifth entry takes its title, route and order from them.
    /// </summary>
    async void SetPersonalGroupItems()
    {
        if (_privacyPolicyDetails == null)
        {
            await GetPrivacyPolicyObjectDetailsAsync(_userApplications);
        }
        // Icons are chosen from IsDark when the list is built, so a theme change shows only after
        // this runs again.
        NavMenuItemData feedbackItem = new NavMenuItemData
        {
            Title = "Feedback",
            Route = ApplicationRoutes.FEEDBACK,
            IconSource = UserApplicationConfiguration.IsDark
                ? "/images/mainnavmenu/feedback_icon_dark.svg"
                : "/images/mainnavmenu/feedback_icon.svg",
            Order = 3
        };

        // The service and PersonalGroupItems hold the same feedbackItem object.
        _feedbackService.SetFeedbackItem(feedbackItem);

		// Fixed orders are 1, 2, 3, 4 and 6; the privacy entry uses DefaultOrder from the policy
		// details.
		PersonalGroupItems = new ObservableCollection<NavMenuItemData>
        {
            new NavMenuItemData
            {
                Title = "Profile",
                Route = "/profile",
                IconSource = UserApplicationConfiguration.IsDark
                    ? "/images/mainnavmenu/profile_icon_dark.svg"
                    : "/images/mainnavmenu/profile_icon.svg",
                Order = 1
            },
            new NavMenuItemData
            {
                Title = "About App",
                Route = "/about",
                IconSource = UserApplicationConfiguration.IsDark
                    ? "/images/mainnavmenu/data_info_alert_dark.svg"
                    : "/images/mainnavmenu/data_info_alert.svg",
                Order = 2
            },
            feedbackItem,
            new NavMenuItemData
            {
                 Title = "FAQ",
                 Route = "/faq",
                 IconSource = UserApplicationConfiguration.IsDark
                    ? "/images/mainnavmenu/help_icon_dark.svg"
                    : "/images/mainnavmenu/help.svg",
                Order = 4
            },
            new NavMenuItemData
            {
                Title = _privacyPolicyDetails.Name,
                Route = _privacyPolicyDetails.RedirectUrl,
                IconSource = UserApplicationConfiguration.IsDark
                    ? "/images/mainnavmenu/privacy_tip_dark.svg"
                    : "/images/mainnavmenu/privacy_tip.svg",
                Order = _privacyPolicyDetails.DefaultOrder
            },
            new NavMenuItemData
            {
                Title = "Log Out",
                Route = "/logout",
                IconSource = UserApplicationConfiguration.IsDark
                    ? "/images/mainnavmenu/logout_dark.svg"
                    : "/images/mainnavmenu/logout.svg",
                Order = 6
            }
        };

        foreach (var navItem in PersonalGroupItems)
        {
            // Keeps only the file name, e.g. "/images/mainnavmenu/profile_icon.svg" becomes
            // "profile_icon".
            navItem.IconMAUISource = Path.GetFileNameWithoutExtension(navItem.IconSource);
        }
    }

    /// <summary>
    /// Passes straight through to the feedback service.
    /// </summary>
    public void InvalidateFeedbackRoute()
    {
        _feedbackService.InvalidateFeedbackRoute();
    }

    /// <summary>
    /// Rebuilds the list with zero, one or two entries, one per true flag; both entries share the
    /// same route.
    /// </summary>
    void SetSidebarGroupNamesForWebsiteAndExternalLinks()
    {
        WebsiteAndExternalLinksItems.Clear();
        if (AreAnyVisibleWebsite)
        {
            WebsiteAndExternalLinksItems.Add(new NavMenuItemData
            {
                Title = "DALVINOR Website",
                Route = "/dalvinor-website-external-links",
                ItemType = SideMenuItemType.MenuItem,
                IsIconVisible = false,
                IsShevronVisible = true,
            });
        }
        if (AreAnyVisibleExternalLinks)
        {
            WebsiteAndExternalLinksItems.Add(new NavMenuItemData
            {
                Title = "External Links",
                Route = "/dalvinor-website-external-links",
                ItemType = SideMenuItemType.MenuItem,
                IsIconVisible = false,
                IsShevronVisible = true,
            });
        }
    }

    /// <summary>
    /// Both target lists are cleared first so repeated calls do not duplicate entries. The call
    /// order fixes the section order: APPS, website and links, the remaining groups, then PERSONAL;
    /// the lists these steps read must already be filled.
    /// </summary>
    void SetSidebarInWebViewAndNonSpecificAppGroupsInBlazorSidebar()
    {
        SidebarInWebViewItems.Clear();
        NonSpecificAppGroupInBlazorSidebar.Clear();
        BuildAppsMenuItems();
        BuildWebsiteAndExternalLinksMenuItems();
        BuildRestOfApplicationGroupMenuItems();
        BuildPersonalMenuItems();
    }

    void BuildPersonalMenuItems()
    {
        // Each section after APPS starts with a separator and then a title row.
        SidebarInWebViewItems.Add(new NavMenuItemData() { ItemType = SideMenuItemType.MenuSectionSeparator });
        SidebarInWebViewItems.Add(new NavMenuItemData() { Title = "PERSONAL", ItemType = SideMenuItemType.MenuSectionTitle });
        foreach (var personalItem in PersonalGroupItems)
        {
            // This changes the shared objects in PersonalGroupItems, not copies.
            personalItem.ItemType = SideMenuItemType.MenuItem;
            SidebarInWebViewItems.Add(personalItem);
        }
    }

    /// <summary>
    /// Builds new NavMenuItemData copies from the visible app entries currently in each group
    /// listed in NonSpecificGroupsList.
    /// </summary>
    void BuildRestOfApplicationGroupMenuItems()
    {
        foreach (var appGroup in NonSpecificGroupsList)
        {
            var filteredAppsOfGroup = ManageableAppItems.Where(app =>
                app.ItemType == SideMenuItemType.ManageableAppItem
                    && !app.IsHidden
                    && app.ItemCurrentGroup == ParseStringToNumberUtilities.GetIntFromString(appGroup.Id)
            ).ToList();

            // A group with no visible apps gets no separator or title at all.
            if (filteredAppsOfGroup.Count == 0) continue;

            SidebarInWebViewItems.Add(new NavMenuItemData() { ItemType = SideMenuItemType.MenuSectionSeparator });
            SidebarInWebViewItems.Add(new NavMenuItemData() { Title = appGroup.Name, ItemType = SideMenuItemType.MenuSectionTitle });
            foreach (var app in filteredAppsOfGroup)
            {
                // The same instance goes into both collections.
                var appNavItem = new NavMenuItemData()
                {
                    Title = app.Title,
                    Route = app.Route,
                    IsIconVisible = false,
                    Order = app.Order,
                    ItemType = SideMenuItemType.MenuItem,
                    ItemCurrentGroup = app.ItemCurrentGroup,
                    ItemDefaultGroup = app.ItemDefaultGroup
                };
                SidebarInWebViewItems.Add(appNavItem);
                NonSpecificAppGroupInBlazorSidebar.Add(appNavItem);
            }
        }
    }

    void BuildWebsiteAndExternalLinksMenuItems()
    {
        // The section appears only when at least one link entry was built.
        if (WebsiteAndExternalLinksItems.Count > 0)
        {
            SidebarInWebViewItems.Add(new NavMenuItemData() { ItemType = SideMenuItemType.MenuSectionSeparator });
            SidebarInWebViewItems.Add(new NavMenuItemData() { Title = "WEBSITE AND EXTERNAL LINKS", ItemType = SideMenuItemType.MenuSectionTitle });
            WebsiteAndExternalLinksItems.ToList().ForEach(SidebarInWebViewItems.Add);
        }
    }

    void BuildAppsMenuItems()
    {
        // APPS is the first section, so no separator precedes its title.
        SidebarInWebViewItems.Add(new NavMenuItemData() { Title = "APPS", ItemType = SideMenuItemType.MenuSectionTitle });
        foreach (var navLink in AppsGroupItemsInBlazorSidebar)
        {
            SidebarInWebViewItems.Add(navLink);
        }
    }

    /// <summary>
    /// The list is cleared before the null check, so without application groups it stays empty.
    /// </summary>
    public void SetManageableAppsMenu()
    {
        ManageableAppItems.Clear();
        logger.LogInformation("ManageableAppItems = cleared");
        if (_applicationGroups == null)
        {
            logger.LogInformation("_applicationGroups = null");
            return;
        }
        SetManageableApplicationsPerApplicationGroup();
    }

    /// <summary>
    /// For every group except the one whose Id parses to 4, appends in turn a non-draggable title,
    /// the Dashboard entry for APPS, the group's apps, and a separator. Titles show the group
    /// toggler except for APPS.
    /// </summary>
    private void SetManageableApplicationsPerApplicationGroup()
    {
        foreach (var appGroup in _applicationGroups.Where(app => ParseStringToNumberUtilities.GetIntFromString(app.Id) != 4))
        {
            int appGroupIdInt = ParseStringToNumberUtilities.GetIntFromString(appGroup.Id);
            var groupManageableAppItem = new ManageableAppItemData()
            {
                Title = appGroup.Name,
                ItemType = SideMenuItemType.MenuSectionTitle,
                CanBeDragged = false,
                ItemDefaultGroup = appGroupIdInt,
                IsGroupTogglerVisible = appGroup.Name != "APPS"
            };
            ManageableAppItems.Add(groupManageableAppItem);

            InsertDashboardItemToAppsGroup(appGroup);
            InsertManageableApplicationGroup(appGroupIdInt);
            InsertApplicationGroupUiSeparator(appGroupIdInt);
        }
    }

    /// <summary>
    /// Dashboard is pinned to group 1 with Order 0, cannot be dragged and has no visibility icon.
    /// </summary>
    private void InsertDashboardItemToAppsGroup(DataSyncApplicationGroupDto appGroup)
    {
        if (appGroup.Name == "APPS")
        {
            ManageableAppItems.Add(new ManageableAppItemData()
            {
                ApplicationId = 0,
                Order = 0,
                Title = "Dashboard",
                Route = "/dashboard",
                IconSource = "lock",
                CanBeDragged = false,
                ItemType = SideMenuItemType.ManageableAppItem,
                ItemDefaultGroup = 1,
                ItemCurrentGroup = 1,
                ItemVisibilityIconSource = string.Empty
            });
        }
    }

    private void InsertManageableApplicationGroup(int applicationGroupId)
    {
        // Apps keep the order of AllSortedNavMenuItems. The visible icon becomes the drag handle,
        // while the app's own icon moves to DashIconSource for dashboard use.
        AllSortedNavMenuItems
            .Where(app => app.ItemCurrentGroup == applicationGroupId)
            .Select(app => new ManageableAppItemData()
            {
                ApplicationId = app.ApplicationId,
                Title = app.Title,
                Order = app.Order,
                Route = app.Route,
                IsHidden = app.IsHidden,
                IsInBetaTesting = app.IsInBetaTesting,
                IconSource = "drag_indicator",
                DashIconSource = app.IconSource,
                CanBeDragged = true,
                ItemType = SideMenuItemType.ManageableAppItem,
                ItemDefaultGroup = app.ItemDefaultGroup,
                ItemCurrentGroup = app.ItemCurrentGroup,
                ItemVisibilityIconSource = app.IsHidden ? UserApplicationConfiguration.IsDark ? "eye_off_dark" : "eye_off" : UserApplicationConfiguration.IsDark ? "eye_dark" : "eye",
            })
            .ToList().ForEach(ManageableAppItems.Add);
    }

    private void InsertApplicationGroupUiSeparator(int applicationGroupId)
    {
        ManageableAppItems.Add(new ManageableAppItemData()
        {
            ItemType = SideMenuItemType.MenuSectionSeparator,
            ItemDefaultGroup = applicationGroupId,
            ItemCurrentGroup = applicationGroupId
        });
    }

    /// <summary>
    /// Uses the visible app entries currently in group 1. Dashboard goes only to the sidebar list,
    /// with its Order and groups; every other app goes to DashboardItems and to the sidebar list
    /// without Order.
    /// </summary>
    private void UpdateDashboardAndAppsGroupItems()
    {
        try
        {
            if (ManageableAppItems == null)
            {
                logger.LogInformation("Initial ManageableAppItems is null");
                return;
            }
            var manageableAppItems = ManageableAppItems?.Where(x => x.ItemCurrentGroup == 1 && !x.IsHidden && x.ItemType == SideMenuItemType.ManageableAppItem).ToList();
            if (manageableAppItems == null)
            {
                logger.LogInformation("Filtered manageableAppItems is null");
                return;
            }
            // Both lists are cleared before refilling so they mirror the current group 1 contents.
            DashboardItems.Clear();
            AppsGroupItemsInBlazorSidebar.Clear();
            logger.LogInformation("DashboardItems and AppsGroupItemsInBlazorSidebar cleared");
            foreach (var dashboardItem in manageableAppItems)
            {
                if (dashboardItem.Title == "Dashboard")
                {
                    AppsGroupItemsInBlazorSidebar.Add(new NavMenuItemData
                    {
                        Title = dashboardItem.Title,
                        Route = dashboardItem.Route,
                        Order = dashboardItem.Order,
                        IsIconVisible = false,
                        ItemCurrentGroup = dashboardItem.ItemCurrentGroup,
                        ItemDefaultGroup = dashboardItem.ItemDefaultGroup,
                        ItemType = SideMenuItemType.MenuItem
                    });
                    continue;
                }
                DashboardItems.Add(new DashboardItemData()
                {
                    Title = dashboardItem.Title,
                    Route = dashboardItem.Route,
                    IconSource = dashboardItem.DashIconSource,
                    IsInBetaTesting = dashboardItem.IsInBetaTesting,
                });
                AppsGroupItemsInBlazorSidebar.Add(new NavMenuItemData
                {
                    Title = dashboardItem.Title,
                    Route = dashboardItem.Route,
                    IsIconVisible = false,
                    IsInBetaTesting = dashboardItem.IsInBetaTesting,
                    ItemType = SideMenuItemType.MenuItem
                });
            }
            //Needs to call here to update the menu in sidebar, just work without it in some cases
            OnPropertyChanged("DashboardItems");
        }
        catch (Exception ex)
        {
            // Any failure is logged and the lists stay as far as they were filled.
            logger.LogError(ex, "UpdateDashboardAndAppsGroupItems posible loggout issue");
            // Don't remove. Because in some situations, used _applicationGroups is null, but not all the time
        }
    }
    #endregion
}
