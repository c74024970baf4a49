/*
 * A shared base for view models. It keeps a bell icon in step with unread-notification counts
 * received through the weak-reference messenger. It sends navigation messages for settings,
 * notifications and going back, and provides progress and date-formatting helpers. Each instance
 * registers for count messages in its constructor.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Papyrus.Models;

namespace DALVINOR.Inbox.Mobile.Papyrus.ViewModels;

public abstract partial class ViewModelBase : ObservableObject, IOverrideNavigationBack
{
    [ObservableProperty]
    private string _inboxIconSource = "bell_light_icon";

    private bool _hasUnreadNotifications;

    public bool HasUnreadNotifications
    {
        get => _hasUnreadNotifications;
        set
        {
            _ = SetProperty(ref _hasUnreadNotifications, value);
            InboxIconSource = value ? "bell_unread_icon" : "bell_light_icon";
        }
    }

    public ThemeViewModel ThemeViewModel => ThemeViewModel.Default;

    /// <summary>
    /// The handler receives the registered recipient as o and updates that instance without
    /// capturing this. Any count above zero marks notifications as unread and switches the icon.
    /// </summary>
    public ViewModelBase() => WeakReferenceMessenger.Default.Register<CountOfUnreadNotificationsChangedMessage>(this, (o, m) =>
    {
        if (o is ViewModelBase viewModel)
        {
            viewModel.HasUnreadNotifications = m.CountOfUnreadNotifications.Value > 0;
        }
    });

    [RelayCommand]
    protected virtual void RequestGlobalNavigationToRoot()
    {

    }

    [RelayCommand]
    protected virtual void RequestGlobalNavigationToSettings()
    {
        WeakReferenceMessenger.Default.Send(
                new NavigationRouteMessage(
            new NavMenuItemDetails()
            {
                Route = "/application-settings",
                Title = "Settings"
            }));
    }

    [RelayCommand]
    protected virtual void RequestGlobalNavigationToNotifications()
    {
        WeakReferenceMessenger.Default.Send(
                new NavigationRouteMessage(
            new NavMenuItemDetails()
            {
                Route = "/notification-list",
                Title = "Inbox"
            }));
    }

    /// <summary>
    /// Turns a 0–100 progress value within one task into an overall percentage across all tasks,
    /// using integer division, so totalTasksCount must be non-zero. Example: progress 50 on task 1
    /// of 3 gives (50 + 100) / 3 = 50.
    /// </summary>
    protected static int CalculateProgress(int progress, int taskNumber, int totalTasksCount)
    {
        return (progress + 100 * taskNumber) / totalTasksCount;
    }

    /// <summary>
    /// Only the calendar dates are compared, so any time on the current or previous day returns the
    /// word rather than the MM/dd/yyyy form.
    /// </summary>
    protected static string GetDateString(DateTime date)
    {
        if (DateTime.Today == date.Date)
        {
            return "Today";
        }
        else if (DateTime.Today.AddDays(-1) == date.Date)
        {
            return "Yesterday";
        }

        return date.ToString("MM/dd/yyyy");
    }


    public event Action? OnNavigateBack;
    
    /// <summary>
    /// Raises OnNavigateBack for local listeners, sends a back-navigation message, and always
    /// returns true.
    /// </summary>
    public virtual bool NavigateBackRequest()
    {
        OnNavigateBack?.Invoke();
        WeakReferenceMessenger.Default.Send(PapyrusNavigationMessage.Back());
        return true;
    }
};
