/*
 * Holds one menu entry's title, selection and enabled state for binding, and derives its icon and
 * background from the active app theme; the themed icon is only picked when UpdateUI is called.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace DALVINOR.Inbox.Mobile.Papyrus.ViewModels;

public partial class MenuItemViewModel : ObservableObject
{
	private readonly string _iconLight;
	
	private readonly string _iconDark;
	
	[ObservableProperty]
	private string _icon;
	
	[ObservableProperty]
	private string _title;
	
	[ObservableProperty]
	private bool _isSelected;
	
	[ObservableProperty]
	private Color _backgroundColor;

	public ThemeViewModel ThemeViewModel => ThemeViewModel.Default;
	
    [ObservableProperty]
    private bool _isEnabled = true;

    /// <summary>
    /// Entries built here have no icon names, so UpdateUI never sets Icon for them.
    /// </summary>
    public MenuItemViewModel(string title, bool isSelected = false)
    {
	    Title = title;
	    // Setting false on a new instance does not raise the change hook, so BackgroundColor stays
	    // unset until UpdateUI runs.
	    IsSelected = isSelected;
    }

    public MenuItemViewModel(string title, string iconLight, string iconDark, bool isSelected = false)
    {
	    Title = title;
	    _iconLight = iconLight;
	    _iconDark = iconDark;
	    IsSelected = isSelected;
    }

    public void UpdateUI()
    {
	    var light = ThemeViewModel.GetActualAppTheme() == AppTheme.Light;
	    if (_iconLight != null && _iconDark != null)
		    Icon = light ? _iconLight : _iconDark;

	    UpdateBackgroundColor();
    }

    private void UpdateBackgroundColor()
    {
	    BackgroundColor = IsSelected 
		    ? ThemeViewModel.SecondarySelectionColor 
		    : Colors.Transparent;
    }

    /// <summary>
    /// The background follows selection at once, but the icon only follows a theme change on the
    /// next UpdateUI call.
    /// </summary>
    partial void OnIsSelectedChanged(bool value)
    {
	    UpdateBackgroundColor();
    }
}
