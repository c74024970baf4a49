/*
 * Bindable state for one notification category as shown in a list. Each private field is an
 * ObservableProperty, so the toolkit generates public properties that raise change notifications
 * when set. The state covers its name and font, check and importance flags, sound display, arrow
 * image and rotation, and title color. Its subcategories start as an empty collection.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DALVINOR.Inbox.Mobile.UI.Models;

public partial class NotificationCategory : ObservableObject
{
    [ObservableProperty] private string _id = default!;

    [ObservableProperty] private string _name;

    [ObservableProperty] private FontAttributes _nameFontAttributes;
	
	[ObservableProperty] private bool _isChecked;
	
	[ObservableProperty] private bool _isImportant;

	[ObservableProperty] private string _soundIcon = default!;
	
	[ObservableProperty] private string _arrowImageSource = default!;

	[ObservableProperty] private string _soundName = default!;

	[ObservableProperty] private double _soundNameOpacity;

	[ObservableProperty] private double _arrowRotation;
	
	[ObservableProperty] private bool _isSubCategoriesVisible;

	[ObservableProperty] private Color _titleColor = default!;

	[ObservableProperty] private ObservableCollection<NotificationSubCategory> _notificationSubCategories = [];

	public NotificationCategory() {}
}
