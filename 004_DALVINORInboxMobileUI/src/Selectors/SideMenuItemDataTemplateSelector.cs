/*
 * Picks the side-menu row template from application resources by the item's class and its
 * ItemType, so one list can mix links, section titles, separators and app entries.
 */
namespace DALVINOR.Inbox.Mobile.UI.Selectors;

using Core.Enums;
using Microsoft.Maui.Controls;
using Pages.WebsiteExternalLinks.Models;

public class SideMenuItemDataTemplateSelector : DataTemplateSelector
{
  protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
  {
    if (item is NavMenuItemData)
    {
      // For example a NavMenuItemData whose ItemType is MenuSectionTitle gets the resource keyed
      // "SideMenuTitleStyle"; a missing key yields null, and an unmatched ItemType an empty
      // template.
      return (item as NavMenuItemData).ItemType switch
      {
        SideMenuItemType.MenuItem => Application.Current.Resources.TryGetValue("SideMenuItemStyle", out object a) ? a as DataTemplate : null,
        SideMenuItemType.MenuSectionTitle => Application.Current.Resources.TryGetValue("SideMenuTitleStyle", out object a) ? a as DataTemplate : null,
        SideMenuItemType.MenuSectionSeparator => Application.Current.Resources.TryGetValue("SideMenuSectionSeparatorStyle", out object a) ? a as DataTemplate : null,
        _ => new DataTemplate(),
      };
    }
    else if (item is ManageableAppItemData)
    {
      // Managed app lists use their own item and title keys but share the separator template with
      // navigation items.
      return (item as ManageableAppItemData).ItemType switch
      {
        SideMenuItemType.ManageableAppItem => Application.Current.Resources.TryGetValue("ManagebleAppItemStyle", out object a) ? a as DataTemplate : null,
        SideMenuItemType.MenuSectionTitle => Application.Current.Resources.TryGetValue("AppsGroupTitleStyle", out object a) ? a as DataTemplate : null,
        SideMenuItemType.MenuSectionSeparator => Application.Current.Resources.TryGetValue("SideMenuSectionSeparatorStyle", out object a) ? a as DataTemplate : null,
        _ => new DataTemplate(),
      };
    }
    // Objects of any other type get an empty template.
    return new DataTemplate();
  }
}
