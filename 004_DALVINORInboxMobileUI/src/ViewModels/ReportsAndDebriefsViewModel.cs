/*
 * Builds the list of report and debrief tools shown to the user and handles taps on them.
 * Construction starts the generated LoadDataCommand, which reads applications from local storage.
 * It keeps those flagged IsReportOrDebrief and orders them by group and in-group order. It then
 * publishes them both to the shared static ReportDebriefApplications list and to the bindable
 * Tools collection. NavigateTo sends a route message through the default weak-reference messenger
 * instead of navigating directly.
 */
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Infrastructure;
using DALVINOR.Inbox.Mobile.Infrastructure.UserApplications;
using DALVINOR.Inbox.Mobile.UI.Helpers;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using System.Collections.ObjectModel;
using Microsoft.Extensions.Logging;

namespace DALVINOR.Inbox.Mobile.UI.ViewModels;

public partial class ReportsAndDebriefsViewModel : ObservableObject
{
    private readonly ILogger<ReportsAndDebriefsViewModel> _logger;
    private readonly IUserApplicationsService _userApplicationsService;

    /// <summary>
    /// The toolkit generates a Tools property from this field; replacing the collection raises its
    /// change notification.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<DashboardItemData2> _tools = new();

    /// <summary>
    /// Static, so every instance reads and overwrites the same list; the latest successful load
    /// wins.
    /// </summary>
    public static readonly List<UserApplicationsDtoV2> ReportDebriefApplications = new();

    public ReportsAndDebriefsViewModel(ILogger<ReportsAndDebriefsViewModel> logger, IUserApplicationsService userApplicationsService)
    {
        _logger = logger;
        _userApplicationsService = userApplicationsService;

        // LoadData takes no parameter, so the argument is ignored; the returned task is not
        // awaited, so the constructor returns while loading goes on.
        LoadDataCommand.ExecuteAsync(this);
    }

    /// <summary>
    /// Returns UserAppConfiguration.Default on every read rather than a per-user value.
    /// </summary>
    public UserAppConfiguration UserConfiguration => UserAppConfiguration.Default;

    [RelayCommand]
    private async Task LoadData()
    {
        await GetUserApplicationsAsync();
    }

    /// <summary>
    /// Generates NavigateToCommand; only Route and Title of the item are copied into the message,
    /// for whichever recipient is registered for NavigationRouteMessage.
    /// </summary>
    [RelayCommand]
    private void NavigateTo(DashboardItemData dashboardItemData)
    {
        WeakReferenceMessenger.Default.Send(new NavigationRouteMessage(new NavMenuItemDetails
        {
            Route = dashboardItemData.Route,
            Title = dashboardItemData.Title
        }));
    }

    private async Task GetUserApplicationsAsync()
    {
        try
        {
            // GroupBy keeps groups in the order their key first appears, and each group is sorted
            // by DefaultOrder; apps A(group 2, order 1), B(group 1, order 5), C(group 2, order 0)
            // come out C, A, B.
            List<UserApplicationsDtoV2> reportsDebriefApps = (await _userApplicationsService.GetApplicationsFromLocalStoreAsync())
                .Where(a => a.IsReportOrDebrief)
                .ToList()
                .GroupBy(g => g.DefaultGroupId)
                .Select(s => s.OrderBy(o => o.DefaultOrder))
                .SelectMany(sm => sm)
                .ToList();

            // Cleared and refilled in place so holders of the static list reference see the new
            // contents.
            ReportDebriefApplications.Clear();
            ReportDebriefApplications.AddRange(reportsDebriefApps);

            Tools = new ObservableCollection<DashboardItemData2>(reportsDebriefApps.Select(item => new DashboardItemData2
            {
                Title = item.Name,
                LightIconSource = item.LightModeIconUrl,
                DarkIconSource = item.DarkModeIconUrl,
                Route = item.RedirectUrl
            }));
        }
        catch (Exception ex)
        {
            // A failure before the clear leaves both ReportDebriefApplications and Tools with
            // their previous contents.
            _logger.LogError(ex, "Error retrieving user applications.");
        }
    }
}
