/*
 * Supports the main layout's app-managing screen and its navigation menus. Hide/show edits are
 * staged in _manageableItemsForSave, one entry per ApplicationId. SaveManageableApps compares each
 * staged entry with the stored order records in _userApplicationsOrders and updates or creates
 * records through the data sync client. It then calls RefreshApplicationDetailsAsync and closes
 * the page. IsSavingData keeps a save and a reset to defaults from overlapping. The remaining
 * members set nav and side menu flags, highlight the sidebar entry for the current page, tint
 * navigation icons and unregister messenger subscriptions on dispose.
 */
#region Using Directives

using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls;
using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using Mopups.Interfaces;
using Microsoft.Maui.ApplicationModel;

using DALVINOR.Inbox.Mobile.Infrastructure;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;

using MauiPage = Microsoft.Maui.Controls.Page;
using DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks.Models;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync.Models;
using Microsoft.Datasync.Client;
using Microsoft.Maui.Graphics.Platform;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Utilities;

#endregion

namespace DALVINOR.Inbox.Mobile.UI.ViewModels;

/// <summary>View model responsible for main layout UI management.</summary>
public partial class MainLayoutViewModel : ViewModelBase, IDisposable
{
    /// <summary>
    /// Keeps at most one staged entry per ApplicationId. A second edit to the same app copies
    /// IsHidden, Order and ItemCurrentGroup onto the existing entry instead of adding a duplicate,
    /// so hiding and then showing one app leaves a single entry holding the latest state.
    /// </summary>
    void AddItemToManageableCollectionForSave(ManageableAppItemData itemToSave)
    {
        _logger.LogInformation("Adding app to list what whould be saved", nameof(AddItemToManageableCollectionForSave));
        var canUpdate = _manageableItemsForSave.FirstOrDefault(app => app.ApplicationId == itemToSave.ApplicationId);

        if (canUpdate is not null)
        {
            canUpdate.IsHidden                = itemToSave.IsHidden;
            canUpdate.Order                = itemToSave.Order;
            canUpdate.ItemCurrentGroup        = itemToSave.ItemCurrentGroup;
        }
        else
        {
            _manageableItemsForSave.Add(itemToSave);
        }

        _logger.LogInformation("Added app to list what whould be saved", nameof(AddItemToManageableCollectionForSave));
    }

    /// <summary>
    /// For each application group except testApps, finds the section title row whose
    /// ItemDefaultGroup equals the parsed group Id. The title's toggler is shown only while at
    /// least one app item currently belongs to that group. Groups without a title row are skipped.
    /// </summary>
    void RefreshGroupToggleVisibility()
    {
        _logger.LogInformation("Refresh group toggle visibility. Starting ... ", nameof(RefreshGroupToggleVisibility));

        foreach (var appGroup in _applicationGroups.Where(g => !(ParseStringToNumberUtilities.GetIntFromString(g.Id) == (int)ManageableAppItemGroup.testApps)))
        {
            var group = ManageableAppItems.FirstOrDefault(x => x.ItemDefaultGroup == ParseStringToNumberUtilities.GetIntFromString(appGroup.Id) && x.ItemType == SideMenuItemType.MenuSectionTitle);

            if (group is not null)
            {
                var hasGroupMembers = ManageableAppItems.Any(app => app.ItemCurrentGroup == ParseStringToNumberUtilities.GetIntFromString(appGroup.Id) && app.ItemType == SideMenuItemType.ManageableAppItem);
                group.IsGroupTogglerVisible = hasGroupMembers;
            }
        }

        _logger.LogInformation("Refresh group toggle visibility. Completed.", nameof(RefreshGroupToggleVisibility));
    }

    /// <summary>
    /// Expects a row after insertAtIndex whenever the target is the Dashboard, WEBSITE or EXTERNAL
    /// LINKS row. In that case the target becomes the following row if that row is an app item or
    /// the dragged item comes from below.
    /// </summary>
    void MoveItem(ManageableAppItemData itemToInsertBefore, int insertAtIndex, ManageableAppItemData itemToMove, int itemToMoveIndex)
    {
        _logger.LogInformation("Move item on Manage apps. Action started... ", nameof(MoveItem));

        if (
            (itemToInsertBefore.Title == "Dashboard" ||
            itemToInsertBefore.Title == "WEBSITE" ||
            itemToInsertBefore.Title == "EXTERNAL LINKS")
            )
        {
            var itemAfter = ManageableAppItems[insertAtIndex + 1];

            if (itemAfter.ItemType == SideMenuItemType.ManageableAppItem || itemToMoveIndex > insertAtIndex) itemToInsertBefore = itemAfter;
        }

        // The passed index is replaced by the target's actual position, because the target may
        // have changed above.
        insertAtIndex = ManageableAppItems.IndexOf(itemToInsertBefore);

        if (insertAtIndex >= 0 && insertAtIndex < ManageableAppItems.Count)
        {
            // When moving down by more than one row onto an app item, removing the dragged item
            // shifts the target up by one. For example, with a dragged index of 2 and a target at
            // 5, insertion happens at 4, directly before the target. With a target at 3 there is
            // no decrement, so insertion at 3 places the item directly after the target.
            if ((itemToMoveIndex + 1) < insertAtIndex && itemToInsertBefore.ItemType == SideMenuItemType.ManageableAppItem) insertAtIndex--;

            ManageableAppItems.Remove(itemToMove);
            ManageableAppItems.Insert(insertAtIndex, itemToMove);

            itemToMove.IsBeingDragged                 = false;
            itemToInsertBefore.IsBeingDraggedOver     = false;
            itemToMove.ItemCurrentGroup                = itemToInsertBefore.ItemCurrentGroup;
            // The moved item joins the target's current group. If the target's ItemCurrentGroup is
            // 0, it falls back to the target's ItemDefaultGroup.
            itemToMove.ItemCurrentGroup                = itemToInsertBefore.ItemCurrentGroup == 0
                                                           ? itemToInsertBefore.ItemDefaultGroup
                                                           : itemToInsertBefore.ItemCurrentGroup;
        }

        _logger.LogInformation("Move item on Manage apps. Action completed.", nameof(MoveItem));
    }

    /// <summary>
    /// Walks upward from insertAtIndex, including that row, to the nearest section title, and
    /// checks only that title. It returns false and shows a snackbar when IsNotMovableItem blocks
    /// the move, otherwise true. A section title must exist at or above insertAtIndex.
    /// </summary>
    bool IsPossibleToMove(int insertAtIndex, ManageableAppItemData itemToMove)
    {
        var index = insertAtIndex;
        var item  = new ManageableAppItemData();

        do
        {
            item = ManageableAppItems[index];

            if (item.ItemType == SideMenuItemType.MenuSectionTitle && IsNotMovableItem(item, itemToMove))
            {
                _nativeSnackbarService.ShowSnackbarAsync("Item can't leave section");
                _logger.LogInformation("Item can't leave section", nameof(IsPossibleToMove));
                return false;
            }

            index--;
        } while (item.ItemType != SideMenuItemType.MenuSectionTitle);

        _logger.LogInformation("Is possible to move item on Manage apps true", nameof(IsPossibleToMove));

        return true;
    }

    /// <summary>
    /// True only when the target is a section title and the pair crosses between the PapyrusApps
    /// and officeApps default groups, in either direction. Because &amp;&amp; binds tighter than
    /// ||, this reads as two paired checks. Moves into any other section are allowed.
    /// </summary>
    bool IsNotMovableItem(ManageableAppItemData itemToInsertBefore, ManageableAppItemData itemToMove)
    {
        return itemToInsertBefore.ItemType == SideMenuItemType.MenuSectionTitle &&
                                (itemToInsertBefore.ItemDefaultGroup == (int)ManageableAppItemGroup.PapyrusApps
                              && itemToMove.ItemDefaultGroup == (int)ManageableAppItemGroup.officeApps
                              || itemToInsertBefore.ItemDefaultGroup == (int)ManageableAppItemGroup.officeApps
                              && itemToMove.ItemDefaultGroup == (int)ManageableAppItemGroup.PapyrusApps
                                );
    }

    #region Commands

    /// <summary>
    /// Gets a command that hides or shows a manageable app.
    /// </summary>
    public ICommand HideOrShowManageableApp
    {
        get
        {
            // Each read of the property creates a new Command instance.
            return new Command((p) =>
            {
                var menuItem = p as ManageableAppItemData;
                menuItem.IsHidden = !menuItem.IsHidden;

                // IsHidden flips for every item, but the icon changes only for draggable items.
                // The icon is chosen from the hidden state and the theme: for example, hidden in
                // the dark theme gives "eye_off_dark".
                if (menuItem.CanBeDragged)
                {
                    menuItem.ItemVisibilityIconSource = menuItem.IsHidden ?
                            UserApplicationConfiguration.IsDark ? "eye_off_dark" : "eye_off"
                                : UserApplicationConfiguration.IsDark ? "eye_dark" : "eye";
                }

                // The change is only staged here; nothing is written until SaveManageableApps
                // runs.
                AddItemToManageableCollectionForSave(menuItem);
            });
        }
    }

    /// <summary>
    /// Gets a command that toggles group expansion.
    /// </summary>
    public ICommand ManageableAppGroupToggled
    {
        get
        {
            return new Command((p) =>
            {
                _logger.LogInformation("Start toggling manage app group ...", nameof(ManageableAppGroupToggled));
                var manageableAppItem = p as ManageableAppItemData;

                // Rows with default group 0 have no group to expand, so they are ignored along
                // with null parameters.
                if (manageableAppItem is null || manageableAppItem.ItemDefaultGroup == 0) return;

                // Members are the rows whose current group equals this title's default group, so
                // apps moved into the section expand and collapse with it.
                var appGroup = ManageableAppItems.Where(x => x.ItemCurrentGroup == manageableAppItem.ItemDefaultGroup).ToList();

                if (appGroup.Count > 0)
                {
                    // Each member's state is flipped on its own, so a group with mixed states
                    // stays mixed, just inverted.
                    foreach (var item in appGroup) item.IsUnCollapsed = !item.IsUnCollapsed;

                    // The chevron rotates to 270 if any member is now expanded, and to 90 if none
                    // is.
                    manageableAppItem.ShevronRotation = appGroup.Any(x => x.IsUnCollapsed == true) ? 270 : 90;
                }

                _logger.LogInformation("Complete toggling manage app group ...", nameof(ManageableAppGroupToggled));
            });
        }
    }

    /// <summary>Gets a command that saves the changed apps and closes the app managing page.</summary>
    public ICommand SaveManageableApps
    {
        get
        {
            return new Command(async () =>
            {
                _logger.LogInformation("Start SaveManageableApps ... ", nameof(SaveManageableApps));

                // A save or reset already in progress makes later taps return at once.
                if (IsSavingData)
                {
                    _logger.LogInformation($"IsSavingData = {IsSavingData} ", nameof(SaveManageableApps));
                    return;
                }

                // With nothing staged, the command returns without refreshing or closing the page.
                if (_manageableItemsForSave.Count == 0)
                {
                    _logger.LogInformation("No items for update after reordering session", nameof(SaveManageableApps));
                    return;
                }

                _logger.LogInformation($"Count item after reordering, what need to update = {_manageableItemsForSave.Count} ", nameof(SaveManageableApps));

                IsSavingData = true;

                foreach (ManageableAppItemData item in _manageableItemsForSave)
                {
                    var savedApp = _userApplicationsOrders.FirstOrDefault(app => app.ApplicationId == item.ApplicationId);
                    _logger.LogInformation($"Item to update = {savedApp?.ApplicationId}", nameof(SaveManageableApps));

                    if (savedApp is not null)
                    {
                        // A write happens only when at least one of the three fields differs from
                        // the stored record, so staged entries that ended up unchanged cause no
                        // update. The local record is modified before it is sent.
                        if (savedApp.IsHidden != item.IsHidden ||
                            savedApp.CustomApplicationOrder != item.Order ||
                            savedApp.CustomApplicationGroupId != item.ItemCurrentGroup)
                        {
                            savedApp.IsHidden = item.IsHidden;
                            savedApp.CustomApplicationOrder = item.Order;
                            savedApp.CustomApplicationGroupId = item.ItemCurrentGroup;

                            await _dataSyncClient.UpdateUserApplicationsOrderAsync(savedApp);
                        }
                    }
                    else
                    {
                        // No stored record exists for this app, so a new order record is created
                        // from the staged values.
                        _logger.LogInformation("Item to update - null", nameof(SaveManageableApps));
                        await _dataSyncClient.CreateUserApplicationsOrderAsync(
                            new DataSyncUserApplicationsOrderDto
                            {
                                ApplicationId = item.ApplicationId,
                                IsHidden = item.IsHidden,
                                CustomApplicationOrder = item.Order,
                                CustomApplicationGroupId = item.ItemCurrentGroup,
                            });
                    }
                }

                // The staging list is emptied only after every staged entry has been processed.
                _manageableItemsForSave.Clear();
                _logger.LogInformation("Clear list items for save.", nameof(SaveManageableApps));

                // Data is reloaded before the page closes, so the menus reflect the saved order.
                await RefreshApplicationDetailsAsync();
                _logger.LogInformation("Refresh application details after save.", nameof(SaveManageableApps));

                await _mainPageNavigation.ClosePageAsync(true);
                _logger.LogInformation("Close app managing page.", nameof(SaveManageableApps));

                IsSavingData = false;

                _logger.LogInformation("Finish SaveManageableApps ... ", nameof(SaveManageableApps));
            });
        }
    }

    /// <summary>
    /// Sets apps orders to default.
    /// </summary>
    public ICommand SetToDefaultApplicationsOrder
    {
        get
        {
            return new Command(async () =>
            {
                _logger.LogInformation("Start setting default apps order", nameof(SetToDefaultApplicationsOrder));

                if (IsSavingData) return;

                IsSavingData = true;
                // Deletes all of the user's order records, then follows the same refresh-and-close
                // sequence as SaveManageableApps under the same IsSavingData guard.
                await this._dataSyncClient.DeleteUserApplicationsOrderAsync(_userApplicationsOrders);
                await RefreshApplicationDetailsAsync();
                await _mainPageNavigation.ClosePageAsync(true);
                IsSavingData = false;

                _logger.LogInformation("Complete setting default apps order", nameof(SetToDefaultApplicationsOrder));
            });
        }
    }

    /// <summary>
    /// Runs strictly in sequence: sync with the server, load the details, rebuild the lists,
    /// reapply the highlight for CurrentPageName, then broadcast StateHasChangedMessage.
    /// </summary>
    async Task RefreshApplicationDetailsAsync()
    {

        await PushPullApplicationsDetailsAsync();

        await RetrieveApplicationsDetailsAsync();

        SetApplications();

        SelectMenuItemForSidebarInWebView(CurrentPageName);

        WeakReferenceMessenger.Default.Send(new StateHasChangedMessage());
    }

    public void ToggleNavSideMenu()
    {
        IsNavSideMenuCollapsed = !IsNavSideMenuCollapsed;
    }

    public void CollapseNavSideMenu()
    {
        IsNavSideMenuCollapsed = true;
    }

    /// <summary>
    /// Clears the user's data first, then the page cache, then runs the filter-reset callback. The
    /// null-conditional calls skip a missing factory or callback.
    /// </summary>
    public async Task SignOutOperations()
    {
        await _cleanupService.CleanCurrentUserDataAsync();

        // Clear cached pages
        PagesFactory?.ClearCache();

        ClearFiltersAfterLogout?.Invoke();
    }

    /// <summary>
    /// Sets the nav menu to display and determines which nav buttons to display.
    /// If a component is needed that uses additional navigation buttons, 
    /// the invokeComponent method should be called in the appropriate place.
    /// </summary>
    /// <param name="useBackButton">Determines when back neds to displayed on the nav menu</param>
    /// <param name="noSettingAndInboxButtons">Determines if inbox and setting buttons need to be displayed</param>
    public void ExpandNavMenu(bool useBackButton = false, bool noSettingAndInboxButtons = false)
    {
        IsNavMenuCollapsed = false;
        IsNavMenuUseBackButton = useBackButton;
        NoSettingsAndInboxButtonsOnNavBar = noSettingAndInboxButtons;
    }

    /// <summary>
    /// Collapses the nav menu.
    /// </summary>
    public void CollapseNavMenu()
    {
        IsNavMenuCollapsed = true;
    }

    /// <summary>
    /// Highligh current page in nav sidebar.
    /// </summary>
    /// <param name="itemName">name of item to highlight.</param>
    public void SelectMenuItemForSidebarInWebView(string itemName)
    {
        // An empty name returns before anything is cleared, so the previous highlight stays.
        if (string.IsNullOrEmpty(itemName)) return;
        if (SidebarInWebViewItems is null) return;
        // Only the first selected entry is cleared. The first entry whose Title matches is then
        // selected, unless its chevron is visible. If nothing matches, no entry remains selected.
        var currectSelectedItem = SidebarInWebViewItems.FirstOrDefault(x => x.IsSelected == true);
        if (currectSelectedItem is not null) currectSelectedItem.IsSelected = false;
        var itemToHighlight = SidebarInWebViewItems.FirstOrDefault(x => x.Title == itemName);
        if (itemToHighlight is not null && itemToHighlight is not null && itemToHighlight.IsShevronVisible == false) itemToHighlight.IsSelected = true;
    }



    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// _disposed makes the unregistering run once. With disposing false, the four messenger
    /// unregistrations are skipped.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!_disposed)
        {
            if (disposing)
            {
                WeakReferenceMessenger.Default.Unregister<UserConfigurationUpdatedMessage>(this);
                WeakReferenceMessenger.Default.Unregister<InternetConnectivityChangedMessage>(this);
                WeakReferenceMessenger.Default.Unregister<RefreshConfigurationMessage>(this);
                WeakReferenceMessenger.Default.Unregister<NavigationFinishedMessage>(this);
            }

            _disposed = true;
        }
    }


    public void UpdateNavigationIconColor(bool canNavigate, ImageButton iconImage)
    {
        try
        {
            if(iconImage is null)
            {
                return;
            }

            // Existing behaviors are removed immediately, so at most one tint behavior from this
            // method is attached at a time.
            if (iconImage.Behaviors.Any())
            {
                iconImage.Behaviors.Clear();
            }

            // The new behavior is added on the main thread. It uses the selected border color when
            // navigation is possible and the menu text color when it is not.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                iconImage.Behaviors.Add(
                    new IconTintColorBehavior
                    {
                        TintColor = canNavigate ? MenuItemSelectedBorderColor : MenuItemTextColor,
                    });
            });
        }
        catch (ObjectDisposedException ex)
        {
            // A disposed image is logged as a warning rather than an error.
            _logger.LogWarning(ex, "ObjectDisposedException - UpdateNavigationIconColor - Trying to access a disposed object.", nameof(UpdateNavigationIconColor));
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Something went wrong when trying update image tint color behavior.", nameof(UpdateNavigationIconColor));
        }
        
    }

    public void StopRefreshingOfflineNotificationsOnDashboard()
    {
        // Resets this preference flag to false, which stops offline notification refreshes on the
        // dashboard.
        _preferencesService.SetToDefault<bool>("refreshOfflineNotificaitonsOnDashboard", false);
    }

    public void SetCurrentPageAndReturnPageNames()
    {
        // Restores the page saved in PageToReturn and clears it along with CurrentPageRoute, so
        // the saved value is used once.
        CurrentPageName = PageToReturn;
        PageToReturn = string.Empty;
        CurrentPageRoute = string.Empty;
    }

    public void SetCurrentPageToWizard()
    {
        CurrentPageName = "Welcome";
    }

    public void ResetManageableAppItems()
    {
        // Discards staged edits before rebuilding the manage-apps menu, so a later save cannot
        // send them.
        _manageableItemsForSave.Clear();
        SetManageableAppsMenu();
    }

    /// <summary>
    /// The RelayCommand attribute generates OpenSideMenuCommand. The command opens the flyout and
    /// broadcasts OpenPapyrusSideMenuMessage.
    /// </summary>
    [RelayCommand]
    void OpenSideMenu()
    {
        IsFlyoutPresented = true;
        WeakReferenceMessenger.Default.Send(new OpenPapyrusSideMenuMessage());
    }
    #endregion

}
