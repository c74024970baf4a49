/*
 * Shows a context menu and lets a caller await the user's choice. ShowAsync fills the items, sets
 * IsDisplaying and waits on a completion source. SetResult completes that source with an enabled
 * item, or Dismiss completes it with null, and ShowAsync then clears IsDisplaying.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace DALVINOR.Inbox.Mobile.Papyrus.ViewModels;

public partial class ContextMenuViewModel : ObservableObject
{
    private TaskCompletionSource<MenuItemViewModel> _taskCompletionSource;

    [ObservableProperty]
    private ObservableCollection<MenuItemViewModel> _menuItems;

    [ObservableProperty]
    private bool _isDisplaying;

    public bool CanBeDismissed { get; set; }

    public bool IsBusy { get; set; }

    public ThemeViewModel ThemeViewModel => ThemeViewModel.Default;

    public async Task<MenuItemViewModel> ShowAsync(IEnumerable<MenuItemViewModel> menuItems, bool canBeDismissed = true)
    {
        _taskCompletionSource = new TaskCompletionSource<MenuItemViewModel>();

        MenuItems = new ObservableCollection<MenuItemViewModel>(menuItems);
        
        foreach (var item in MenuItems)
        {
            item.UpdateUI();
        }

        CanBeDismissed = canBeDismissed;
        IsDisplaying = true;

        // Resumes only once SetResult or Dismiss completes the source; because both use
        // TrySetResult, later taps are ignored.
        var result = await _taskCompletionSource.Task;
        
        IsDisplaying = false;

        return result;
    }

    [RelayCommand]
    public void SetResult(MenuItemViewModel result)
    {
        // Tapping a disabled item leaves the menu open and the caller still waiting.
        if (result.IsEnabled)
        {
            _taskCompletionSource.TrySetResult(result);
        }
    }

    public void Dismiss()
    {
        // When dismissal is off, outside taps do nothing; null tells the caller nothing was
        // chosen.
        if (CanBeDismissed)
        {
             _taskCompletionSource.TrySetResult(null);
        }
    }
}
