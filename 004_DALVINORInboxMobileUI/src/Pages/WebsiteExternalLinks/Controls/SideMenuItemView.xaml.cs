/*
 * Shows one side-menu entry: when NavMenuItem changes, the callback copies the item's flags and
 * title onto the named child elements and binds the icon image's source to that item.
 */
using DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks.Models;
using Microsoft.Maui.Controls;

namespace DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks.Controls;

public partial class SideMenuItemView : ContentView
{
	public static readonly BindableProperty NavMenuItemProperty =
		BindableProperty.Create(
			nameof(NavMenuItem),
			typeof(NavMenuItemData),
			typeof(SideMenuItemView),
			default,
			BindingMode.TwoWay,
			default,
			propertyChanged: (bindable, oldValue, newValue) =>
			{
				SideMenuItemView obj = (SideMenuItemView)bindable;
				obj.imgItemIcon.IsVisible = (newValue as NavMenuItemData).IsIconVisible;
				obj.imgArrowIcon.IsVisible = (newValue as NavMenuItemData).IsShevronVisible;
				obj.lblTitle.Text = (newValue as NavMenuItemData).Title;
				obj.bvSideBorder.IsVisible = (newValue as NavMenuItemData).IsSelected;
				obj.imgItemBadge.IsVisible = (newValue as NavMenuItemData).IsInBetaTesting;
				// Unlike the one-time copies above, this is a binding, so the image can follow
				// later IconMAUISource changes on the same item.
				obj.imgItemIcon.SetBinding(Image.SourceProperty, new Binding("IconMAUISource")
				{
					Source = newValue as NavMenuItemData
				});
			});

	public NavMenuItemData NavMenuItem
	{
		get
		{
			return (NavMenuItemData)GetValue(NavMenuItemProperty);
		}
		set
		{
			SetValue(NavMenuItemProperty, value);
		}
	}

	public SideMenuItemView()
	{
		// Creates the named child elements that the NavMenuItem callback writes to.
		InitializeComponent();
	}
}
