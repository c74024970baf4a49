/*
 * Keeps the app's status indicator in step with internet connectivity and the incident list
 * fetched from the incidents service. Connectivity messages set Status, and a background loop
 * fetches incidents every three minutes while the app is online and active. Both paths call
 * GetCurrentAppStatus, which picks one incident to show, writes matching icon sources and
 * incident-time visibility onto MainViewModel, and raises StatusChanged. Status, IsOnline and
 * Incidents are the state this evaluation reads. InitializeIncidentsAsync seeds Status and
 * IsOnline from the internet-state provider before the loop starts, so its first pass can fetch at
 * once.
 */
using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Infrastructure;
using DALVINOR.Inbox.Mobile.Infrastructure.Incidents;
using DALVINOR.Inbox.Mobile.Infrastructure.InternetState;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.Infrastructure.ServiceMonitor;
using DALVINOR.Inbox.Mobile.Papyrus.Helpers;
using DALVINOR.Inbox.Mobile.Papyrus.ViewModels;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using CommunityToolkit.Mvvm.Messaging;

namespace DALVINOR.Inbox.Mobile.UI.Services.StatusIndicator;

/// <summary>
/// Computes the app-wide status indicator from connectivity and incidents and pushes the result
/// onto the main layout view model.
/// </summary>
public class StatusIndicatorServive : IStatusIndicatorServive, IDisposable
{
    private bool _disposed;
    /// <summary>
    /// Set by connectivity messages and by InitializeIncidentsAsync; GetCurrentAppStatus branches
    /// on it alone and ignores IsOnline when choosing a branch.
    /// </summary>
    public StatusIndicatorType Status { get; set; }

    /// <summary>
    /// Written by GetCurrentAppStatus (false when offline, true when online) and by
    /// InitializeIncidentsAsync; the polling loop fetches only while this is true.
    /// </summary>
    public bool IsOnline { get; set; }

    /// <summary>
    /// Assigned from outside; while it is null no icons are set, and in the incident branch
    /// StatusChanged is not raised either.
    /// </summary>
    public MainLayoutViewModel? MainViewModel { get; set; }

    /// <summary>
    /// Replaced wholesale by each poll; null means nothing fetched yet, and GetCurrentAppStatus
    /// then shows no incident.
    /// </summary>
    public List<IncidentDtoBase>? Incidents { get; set; }

    /// <summary>
    /// The single incident the indicator shows: a real incident chosen from Incidents, or a
    /// synthetic one for the offline and no-incident cases.
    /// </summary>
    public IncidentDtoBase? IncidentForDisplay { get; set; }

    /// <summary>
    /// Raised after the view model and IncidentForDisplay have been updated, so handlers can read
    /// them directly.
    /// </summary>
    public event Action? StatusChanged;

    private readonly ILogger _logger;
    private readonly IIncidentsService _incidentsService;
    private readonly IThemeResourceProvider _themeResourceProvider;
    private readonly IInternetStateProvider _internetState;

    /// <summary>
    /// Static, so every instance shares it; while false the polling loop keeps waiting and never
    /// fetches.
    /// </summary>
    public static bool IsAppOnActiveState { get; set; }

    /// <summary>
    /// Stores the services, subscribes to connectivity messages, then runs one status evaluation.
    /// </summary>
    public StatusIndicatorServive(
        ILogger logger,
        IIncidentsService incidentsService,
        IThemeResourceProvider themeResourceProvider,
        IInternetStateProvider internetState)
    {
        _logger = logger;
        _incidentsService = incidentsService;
        _themeResourceProvider = themeResourceProvider;
        _internetState = internetState;
        // Registration comes first so a connectivity message sent after construction is not
        // missed.
        MessagesStatusAggregator();
        // Nothing can have subscribed yet, and MainViewModel and Incidents are still null here, so
        // this first pass can only set IsOnline and IncidentForDisplay.
        RelatedServicesStatusRefresher();
    }

    /// <summary>
    /// Recomputes the indicator from Status, Incidents and MainViewModel; any status other than
    /// Online or Offline reaches neither branch, so nothing is updated or raised.
    /// </summary>
    public void GetCurrentAppStatus()
    {
        // No Internet connection overrides everything!
        if (Status is StatusIndicatorType.Offline)
        {
            // Clearing IsOnline here also stops the polling loop from fetching until a
            // connectivity message restores Online.
            IsOnline = false;
            if (MainViewModel != null)
            {
                // The MAUI path and the Razor SVG are set together so both renderers show the same
                // state.
                MainViewModel.MauiStatusIndicatorIconSource = "/images/mainnavmenu/status_offline";
                MainViewModel.RazorStatusIndicatorIconSource = @"<svg width=""24"" height=""24"" viewBox=""0 0 24 24"" fill=""none"" xmlns=""http://www.w3.org/2000/svg"">
<mask id=""mask0_14952_10614"" style=""mask-type:alpha"" maskUnits=""userSpaceOnUse"" x=""0"" y=""0"" width=""24"" height=""24"">
<rect width=""24"" height=""24"" fill=""#D9D9D9""/>
</mask>
<g mask=""url(#mask0_14952_10614)"">
<path d=""M16.6703 14.2748L15.4761 13.0498C15.8335 12.6165 16.1057 12.1415 16.2925 11.6248C16.4794 11.1081 16.5728 10.5665 16.5728 9.99981C16.5728 9.33314 16.4428 8.69981 16.1828 8.09981C15.9229 7.4998 15.5654 6.96647 15.1105 6.4998L16.2803 5.2998C16.8977 5.93314 17.377 6.64981 17.7182 7.44981C18.0594 8.2498 18.23 9.09981 18.23 9.99981C18.23 10.7998 18.0919 11.5623 17.8157 12.2873C17.5395 13.0123 17.1577 13.6748 16.6703 14.2748ZM13.7701 11.2998L10.4313 7.8748C10.6262 7.75814 10.8293 7.66647 11.0405 7.5998C11.2518 7.53314 11.4711 7.4998 11.6986 7.4998C12.381 7.4998 12.9577 7.74147 13.4289 8.22481C13.9001 8.70814 14.1357 9.29981 14.1357 9.99981C14.1357 10.2331 14.1032 10.4581 14.0382 10.6748C13.9732 10.8915 13.8838 11.0998 13.7701 11.2998ZM19.0099 16.6498L17.8401 15.4498C18.49 14.6998 18.9774 13.854 19.3023 12.9123C19.6273 11.9706 19.7898 10.9998 19.7898 9.99981C19.7898 8.89981 19.5907 7.83731 19.1927 6.8123C18.7946 5.7873 18.2138 4.88314 17.4501 4.0998L18.62 2.8998C19.5136 3.86647 20.2081 4.95814 20.7037 6.1748C21.1992 7.39147 21.447 8.66647 21.447 9.99981C21.447 11.2331 21.2398 12.4206 20.8255 13.5623C20.4112 14.704 19.806 15.7331 19.0099 16.6498ZM19.278 22.5998L12.6734 15.8248V20.9998H10.7237V13.8248L6.82435 9.84981V9.99981C6.82435 10.6665 6.95433 11.2998 7.21429 11.8998C7.47425 12.4998 7.83169 13.0331 8.28662 13.4998L7.11681 14.6998C6.49941 14.0665 6.02011 13.3498 5.67891 12.5498C5.33772 11.7498 5.16712 10.8998 5.16712 9.99981C5.16712 9.71647 5.18337 9.44147 5.21586 9.17481C5.24836 8.90814 5.30522 8.63314 5.38646 8.34981L4.14354 7.07481C3.96482 7.55814 3.83077 8.04147 3.74141 8.52481C3.65205 9.00814 3.60737 9.49981 3.60737 9.99981C3.60737 11.0998 3.8064 12.1623 4.20446 13.1873C4.60252 14.2123 5.18337 15.1165 5.947 15.8998L4.77718 17.0998C3.88358 16.1331 3.189 15.0415 2.69346 13.8248C2.19791 12.6081 1.95014 11.3331 1.95014 9.99981C1.95014 9.26647 2.02732 8.54564 2.18167 7.83731C2.33602 7.12897 2.56754 6.44147 2.87624 5.77481L1.36523 4.2248L2.73001 2.7998L20.6671 21.1998L19.278 22.5998Z"" fill=""#F88A82""/>
</g>
</svg>
";
                // The synthetic offline incident carries a real opening time, so the time is
                // shown.
                MainViewModel.IsStatusIncedentTimeVisibility = true;
                // Built only when MainViewModel exists; otherwise IncidentForDisplay keeps
                // whatever it held before, although StatusChanged is still raised.
                IncidentForDisplay = new IncidentDto
                {
                    Priority = 1,
                    IsAcknowledged = false,
                    WhenOpened = DateTimeOffset.Now,
                    Severity = Severity.Critical,
                    Name = "No Internet Connection",
                    Message =
                        "Make sure Wi-Fi or cellular data is turned on, then try again."
                };
            }

            StatusChanged?.Invoke();
        }
        else if (Status is StatusIndicatorType.Online or StatusIndicatorType.Offline)
        {
            // Online: IsOnline goes back to true, which lets the next poll fetch again.
            IsOnline = true;
            // Cleared first so that when Incidents is null neither inner branch runs and no
            // incident is left showing; no event is raised in that case.
            IncidentForDisplay = null;
            // An empty list, which is different from null, means the fetch succeeded and found
            // nothing, so the normal-operations state is shown.
            if (Incidents is not null && !Incidents.Any())
            {
                if (MainViewModel != null)
                {
                    MainViewModel.MauiStatusIndicatorIconSource = "/images/mainnavmenu/status_normal_operations";
                    MainViewModel.RazorStatusIndicatorIconSource = @"<svg width=""24"" height=""25"" viewBox=""0 0 24 25"" fill=""none"" xmlns=""http://www.w3.org/2000/svg"">
<path fill-rule=""evenodd"" clip-rule=""evenodd"" d=""M13.6407 3.94664C16.7496 4.5312 19.3612 6.82595 20.3557 9.85018C20.6743 10.8261 20.7612 11.3961 20.7612 12.599C20.7612 13.4735 20.7419 13.7295 20.6501 14.203C19.9695 17.7828 17.1792 20.5799 13.6166 21.2563C12.7815 21.4157 11.2222 21.4157 10.3967 21.2563C7.22994 20.6572 4.64245 18.3866 3.64317 15.3479C3.32456 14.372 3.2425 13.802 3.23767 12.599C3.23767 11.3961 3.31974 10.8357 3.64317 9.85018C4.63762 6.82112 7.29269 4.49255 10.3726 3.95148C11.1594 3.81621 11.1691 3.81621 12.1684 3.8307C12.8539 3.84036 13.2256 3.86935 13.6407 3.94664ZM13.718 8.29942C14.1186 6.87426 14.1379 6.83078 14.4228 6.68585C14.6641 6.56507 15.0793 6.60372 15.2965 6.76797C15.4751 6.90324 15.4848 6.92257 16.2137 8.83083C16.2958 9.04275 16.4243 9.37812 16.561 9.73501C16.6737 10.029 16.7919 10.3376 16.8944 10.6038C17.1213 11.1932 17.3096 11.7005 17.3096 11.7246C17.3096 11.7584 17.6282 11.7778 18.2654 11.7778C19.3274 11.7778 19.5253 11.8116 19.7522 12.0386C20.066 12.3527 20.066 12.8454 19.7522 13.1594C19.506 13.4058 19.3322 13.43 17.8695 13.4107L17.866 13.4106C16.5613 13.3962 16.5515 13.3961 16.3827 13.2754C16.2861 13.2126 16.1751 13.1015 16.1365 13.0338C16.0931 12.9662 15.8517 12.3672 15.5958 11.7053C14.9441 10.0096 14.9296 9.98062 14.891 10.0483C14.8621 10.1014 13.2932 15.6619 12.8683 17.2175C12.7139 17.7876 12.6752 17.8601 12.4821 18.0291C12.1828 18.2755 11.758 18.2514 11.4684 17.9712C11.3091 17.8166 11.0919 17.3625 9.99603 14.8696C9.2864 13.2609 8.6878 11.9275 8.66849 11.9082C8.64918 11.8889 8.44161 12.1643 8.20506 12.5218C7.93606 12.9256 7.8107 13.1426 7.62306 13.2605C7.37968 13.4135 7.03153 13.3998 6.12928 13.4107C4.66657 13.43 4.49279 13.4058 4.24659 13.1594C3.94729 12.8599 3.92315 12.43 4.18383 12.0966C4.39624 11.8261 4.49279 11.8019 5.69481 11.7778L6.80029 11.7536L7.52923 10.6715C8.32092 9.50235 8.40781 9.41056 8.80366 9.41056C9.04021 9.41056 9.21882 9.49268 9.38295 9.6666C9.44571 9.73424 10.0057 10.9372 10.6284 12.3382C11.256 13.744 11.7822 14.9131 11.8063 14.9373C11.8256 14.9566 11.8594 14.9373 11.8739 14.889C11.8834 14.8542 12.0082 14.4072 12.1865 13.7686C12.2811 13.4297 12.3908 13.0369 12.5063 12.6232C12.8394 11.4251 13.2111 10.1014 13.3318 9.67626C13.4525 9.25113 13.6262 8.63276 13.718 8.29942Z"" fill=""#9EBB7F""/>
</svg>";
                    // Hidden because the synthetic normal incident's WhenOpened is
                    // DateTimeOffset.MinValue, not a real time.
                    MainViewModel.IsStatusIncedentTimeVisibility = false;
                    IncidentForDisplay = new IncidentDto()
                    {
                        Priority = 0,
                        IsAcknowledged = false,
                        WhenOpened = DateTimeOffset.MinValue,
                        Severity = Severity.Info,
                        Name = "Operations Normal",
                        Message = "Our services are currently operating at optimal efficiency."
                    };
                }

                // Raised even when MainViewModel is null, unlike the incident branch below.
                StatusChanged?.Invoke();
            }
            else if (Incidents is not null && Incidents.Any())
            {
                // Max compares Severity by the enum's underlying values, so which severity counts
                // as highest depends on how that enum is numbered.
                var highestSeverity = Incidents.Max(x => x.Severity);
                var incidentsBySeverity = Incidents.Where(x => x.Severity == highestSeverity);
                // A lower Priority number wins. Example: two incidents of the highest severity
                // with priorities 2 and 0 give highestPriority 0, and the priority-0 incident is
                // shown.
                var highestPriority = incidentsBySeverity.Min(x => x.Priority);
                // If several incidents share both the top severity and the lowest priority, the
                // one that comes first in Incidents is chosen.
                IncidentForDisplay =
                    incidentsBySeverity.FirstOrDefault(x =>
                        x.Priority == highestPriority);
                // The list is non-empty here, so FirstOrDefault finds a match. A null
                // MainViewModel skips both the icon update and StatusChanged, even though
                // IncidentForDisplay has already changed.
                if (IncidentForDisplay is not null && MainViewModel is not null)
                {
                    // Any real incident shows its time, whatever its severity.
                    MainViewModel.IsStatusIncedentTimeVisibility = true;
                    switch (IncidentForDisplay.Severity)
                    {
                        // Critical gets its own icon pair; the Razor SVG is kept next to the MAUI
                        // path so both change together.
                        case Severity.Critical:
                            MainViewModel.MauiStatusIndicatorIconSource = "/images/mainnavmenu/status_critical";
                            MainViewModel.RazorStatusIndicatorIconSource = @"<svg width=""24"" height=""25"" viewBox=""0 0 24 25"" fill=""none"" xmlns=""http://www.w3.org/2000/svg"">
<path fill-rule=""evenodd"" clip-rule=""evenodd"" d=""M13.6407 3.94664C16.7496 4.5312 19.3612 6.82595 20.3557 9.85018C20.6743 10.8261 20.7612 11.3961 20.7612 12.599C20.7612 13.4735 20.7419 13.7295 20.6501 14.203C19.9695 17.7828 17.1792 20.5799 13.6166 21.2563C12.7815 21.4157 11.2222 21.4157 10.3967 21.2563C7.22994 20.6572 4.64245 18.3866 3.64317 15.3479C3.32456 14.372 3.2425 13.802 3.23767 12.599C3.23767 11.3961 3.31974 10.8357 3.64317 9.85018C4.63762 6.82112 7.29269 4.49255 10.3726 3.95148C11.1594 3.81621 11.1691 3.81621 12.1684 3.8307C12.8539 3.84036 13.2256 3.86935 13.6407 3.94664ZM13.718 8.29942C14.1186 6.87426 14.1379 6.83078 14.4228 6.68585C14.6641 6.56507 15.0793 6.60372 15.2965 6.76797C15.4751 6.90324 15.4848 6.92257 16.2137 8.83083C16.2958 9.04275 16.4243 9.37812 16.561 9.73501C16.6737 10.029 16.7919 10.3376 16.8944 10.6038C17.1213 11.1932 17.3096 11.7005 17.3096 11.7246C17.3096 11.7584 17.6282 11.7778 18.2654 11.7778C19.3274 11.7778 19.5253 11.8116 19.7522 12.0386C20.066 12.3527 20.066 12.8454 19.7522 13.1594C19.506 13.4058 19.3322 13.43 17.8695 13.4107L17.866 13.4106C16.5613 13.3962 16.5515 13.3961 16.3827 13.2754C16.2861 13.2126 16.1751 13.1015 16.1365 13.0338C16.0931 12.9662 15.8517 12.3672 15.5958 11.7053C14.9441 10.0096 14.9296 9.98062 14.891 10.0483C14.8621 10.1014 13.2932 15.6619 12.8683 17.2175C12.7139 17.7876 12.6752 17.8601 12.4821 18.0291C12.1828 18.2755 11.758 18.2514 11.4684 17.9712C11.3091 17.8166 11.0919 17.3625 9.99603 14.8696C9.2864 13.2609 8.6878 11.9275 8.66849 11.9082C8.64918 11.8889 8.44161 12.1643 8.20506 12.5218C7.93606 12.9256 7.8107 13.1426 7.62306 13.2605C7.37968 13.4135 7.03153 13.3998 6.12928 13.4107C4.66657 13.43 4.49279 13.4058 4.24659 13.1594C3.94729 12.8599 3.92315 12.43 4.18383 12.0966C4.39624 11.8261 4.49279 11.8019 5.69481 11.7778L6.80029 11.7536L7.52923 10.6715C8.32092 9.50235 8.40781 9.41056 8.80366 9.41056C9.04021 9.41056 9.21882 9.49268 9.38295 9.6666C9.44571 9.73424 10.0057 10.9372 10.6284 12.3382C11.256 13.744 11.7822 14.9131 11.8063 14.9373C11.8256 14.9566 11.8594 14.9373 11.8739 14.889C11.8834 14.8542 12.0082 14.4072 12.1865 13.7686C12.2811 13.4297 12.3908 13.0369 12.5063 12.6232C12.8394 11.4251 13.2111 10.1014 13.3318 9.67626C13.4525 9.25113 13.6262 8.63276 13.718 8.29942Z"" fill=""#F88A82""/>
</svg>";
                            break;
                        case Severity.Warning:
                            // Among Warning incidents, priority 0 gets the delay icon and every
                            // other priority gets the alert icon.
                            if (IncidentForDisplay.Priority is 0)
                            {
                                MainViewModel.MauiStatusIndicatorIconSource = "/images/mainnavmenu/status_delay";
                                MainViewModel.RazorStatusIndicatorIconSource = @"<svg width=""24"" height=""24"" viewBox=""0 0 24 24"" fill=""none"" xmlns=""http://www.w3.org/2000/svg"">
<mask id=""mask0_15677_11288"" style=""mask-type:alpha"" maskUnits=""userSpaceOnUse"" x=""0"" y=""0"" width=""24"" height=""24"">
<rect width=""24"" height=""24"" fill=""#D9D9D9""/>
</mask>
<g mask=""url(#mask0_15677_11288)"">
<path fill-rule=""evenodd"" clip-rule=""evenodd"" d=""M14.6 16C14.9866 16.3866 15.6134 16.3866 16 16C16.3866 15.6134 16.3866 14.9866 16 14.6L13 11.6V8C13 7.44771 12.5523 7 12 7C11.4477 7 11 7.44772 11 8V12.4L14.6 16ZM12 22C10.6167 22 9.31667 21.7375 8.1 21.2125C6.88333 20.6875 5.825 19.975 4.925 19.075C4.025 18.175 3.3125 17.1167 2.7875 15.9C2.2625 14.6833 2 13.3833 2 12C2 10.6167 2.2625 9.31667 2.7875 8.1C3.3125 6.88333 4.025 5.825 4.925 4.925C5.825 4.025 6.88333 3.3125 8.1 2.7875C9.31667 2.2625 10.6167 2 12 2C13.3833 2 14.6833 2.2625 15.9 2.7875C17.1167 3.3125 18.175 4.025 19.075 4.925C19.9503 5.80025 20.6482 6.82525 21.1688 8H17V20.6621C16.649 20.8641 16.2823 21.0475 15.9 21.2125C14.6833 21.7375 13.3833 22 12 22ZM19 10V18H21V10H19ZM19.2875 21.7125C19.4792 21.9042 19.7167 22 20 22C20.2833 22 20.5208 21.9042 20.7125 21.7125C20.9042 21.5208 21 21.2833 21 21C21 20.7167 20.9042 20.4792 20.7125 20.2875C20.5208 20.0958 20.2833 20 20 20C19.7167 20 19.4792 20.0958 19.2875 20.2875C19.0958 20.4792 19 20.7167 19 21C19 21.2833 19.0958 21.5208 19.2875 21.7125Z"" fill=""#FCCC55""/>
</g>
</svg>
";
                            }
                            else
                            {
                                MainViewModel.MauiStatusIndicatorIconSource = "/images/mainnavmenu/status_alert";
                                MainViewModel.RazorStatusIndicatorIconSource = @"<svg width=""24"" height=""25"" viewBox=""0 0 24 25"" fill=""none"" xmlns=""http://www.w3.org/2000/svg"">
<path fill-rule=""evenodd"" clip-rule=""evenodd"" d=""M13.6407 3.43517C16.7496 4.01973 19.3612 6.31447 20.3557 9.33871C20.6743 10.3146 20.7612 10.8846 20.7612 12.0876C20.7612 12.962 20.7419 13.218 20.6501 13.6915C19.9695 17.2713 17.1792 20.0685 13.6166 20.7448C12.7815 20.9042 11.2222 20.9042 10.3967 20.7448C7.22994 20.1458 4.64245 17.8752 3.64317 14.8364C3.32457 13.8606 3.2425 13.2905 3.23767 12.0876C3.23767 10.8846 3.31974 10.3242 3.64317 9.33871C4.63762 6.30964 7.2927 3.98108 10.3726 3.44C11.1595 3.30473 11.1691 3.30473 12.1684 3.31923C12.8539 3.32889 13.2256 3.35787 13.6407 3.43517ZM13.718 7.78794C14.1186 6.36278 14.138 6.3193 14.4228 6.17437C14.6641 6.0536 15.0793 6.09224 15.2965 6.2565C15.4751 6.39177 15.4848 6.41109 16.2137 8.31936C16.2958 8.53126 16.4243 8.86662 16.561 9.22349C16.6737 9.5175 16.7919 9.82612 16.8944 10.0924C17.1213 10.6817 17.3096 11.189 17.3096 11.2132C17.3096 11.247 17.6282 11.2663 18.2654 11.2663C19.3274 11.2663 19.5253 11.3001 19.7522 11.5272C20.066 11.8412 20.066 12.334 19.7522 12.648C19.506 12.8944 19.3322 12.9185 17.8695 12.8992L17.866 12.8991C16.5613 12.8847 16.5515 12.8846 16.3827 12.7639C16.2861 12.7011 16.1751 12.59 16.1365 12.5224C16.0931 12.4547 15.8517 11.8557 15.5958 11.1938C14.9441 9.49813 14.9296 9.46915 14.891 9.53678C14.8621 9.58992 13.2932 15.1505 12.8683 16.7061C12.7139 17.2761 12.6752 17.3486 12.4821 17.5177C12.1828 17.7641 11.758 17.7399 11.4684 17.4597C11.3091 17.3051 11.0919 16.851 9.99603 14.3582C9.2864 12.7494 8.68781 11.4161 8.6685 11.3967C8.64919 11.3774 8.44161 11.6528 8.20507 12.0103C7.93606 12.4141 7.8107 12.6311 7.62306 12.749C7.37968 12.902 7.03153 12.8883 6.12928 12.8992C4.66657 12.9185 4.49279 12.8944 4.24659 12.648C3.94729 12.3484 3.92315 11.9185 4.18383 11.5851C4.39624 11.3146 4.49279 11.2905 5.69481 11.2663L6.80029 11.2421L7.52923 10.16C8.32092 8.99087 8.40782 8.89908 8.80366 8.89908C9.04021 8.89908 9.21882 8.98121 9.38295 9.15513C9.44571 9.22276 10.0057 10.4257 10.6284 11.8267C11.256 13.2325 11.7822 14.4016 11.8063 14.4258C11.8256 14.4451 11.8594 14.4258 11.8739 14.3775C11.8834 14.3428 12.008 13.8963 12.1861 13.2584C12.2808 12.9192 12.3907 12.526 12.5063 12.1117C12.8394 10.9136 13.2111 9.58992 13.3318 9.16479C13.4525 8.73966 13.6262 8.12128 13.718 7.78794Z"" fill=""#FCCC55""/>
</svg>
";
                            }
                            break;
                        // Info incidents use the announcement icon.
                        case Severity.Info:
                            MainViewModel.MauiStatusIndicatorIconSource =
                                "/images/mainnavmenu/status_announsment_info";
                            MainViewModel.RazorStatusIndicatorIconSource = @"<svg width=""24"" height=""24"" viewBox=""0 0 24 24"" fill=""none"" xmlns=""http://www.w3.org/2000/svg"">
<mask id=""mask0_14712_232788"" style=""mask-type:alpha"" maskUnits=""userSpaceOnUse"" x=""0"" y=""0"" width=""24"" height=""24"">
<rect width=""24"" height=""24"" fill=""#D9D9D9""/>
</mask>
<g mask=""url(#mask0_14712_232788)"">
<path d=""M11 16C11 16.5523 11.4477 17 12 17C12.5523 17 13 16.5523 13 16V12C13 11.4477 12.5523 11 12 11C11.4477 11 11 11.4477 11 12V16ZM12 9C12.2833 9 12.521 8.904 12.713 8.712C12.9043 8.52067 13 8.28333 13 8C13 7.71667 12.9043 7.479 12.713 7.287C12.521 7.09567 12.2833 7 12 7C11.7167 7 11.4793 7.09567 11.288 7.287C11.096 7.479 11 7.71667 11 8C11 8.28333 11.096 8.52067 11.288 8.712C11.4793 8.904 11.7167 9 12 9ZM12 22C10.6167 22 9.31667 21.7373 8.1 21.212C6.88333 20.6873 5.825 19.975 4.925 19.075C4.025 18.175 3.31267 17.1167 2.788 15.9C2.26267 14.6833 2 13.3833 2 12C2 10.6167 2.26267 9.31667 2.788 8.1C3.31267 6.88333 4.025 5.825 4.925 4.925C5.825 4.025 6.88333 3.31233 8.1 2.787C9.31667 2.26233 10.6167 2 12 2C13.3833 2 14.6833 2.26233 15.9 2.787C17.1167 3.31233 18.175 4.025 19.075 4.925C19.975 5.825 20.6873 6.88333 21.212 8.1C21.7373 9.31667 22 10.6167 22 12C22 13.3833 21.7373 14.6833 21.212 15.9C20.6873 17.1167 19.975 18.175 19.075 19.075C18.175 19.975 17.1167 20.6873 15.9 21.212C14.6833 21.7373 13.3833 22 12 22Z"" fill=""#CAE6FC""/>
</g>
</svg>
";
                            break;
                        // An unlisted severity leaves the previous icon sources in place, but the
                        // incident time is still made visible and StatusChanged is still raised.
                        default:
                            break;
                    }

                    // Raised once, after the icon sources for the chosen severity are in place.
                    StatusChanged?.Invoke();
                }
            }
        }
    }

    #region Private Methods

    /// <summary>
    ///     Subscribing on messages to aggregate the common app status.
    /// </summary>
    private void MessagesStatusAggregator()
    {
        // WeakReferenceMessenger holds the recipient weakly, so this registration alone does not
        // keep the service alive; Dispose removes it explicitly.
        WeakReferenceMessenger.Default.Register<InternetConnectivityChangedMessage>(this, async (r, m) =>
        {
            // A lost connection maps to Offline, which GetCurrentAppStatus treats as the offline
            // display. A restored connection maps to Online.
            Status = m.IsInternetAvailable ? StatusIndicatorType.Online : StatusIndicatorType.Offline;

            // Each message triggers a full re-evaluation with the current Incidents, so icons
            // update at once and do not wait for the next poll.
            GetCurrentAppStatus();
        });
    }

    /// <summary>
    /// Wrapper that runs a single status evaluation; used by the constructor.
    /// </summary>
    private void RelatedServicesStatusRefresher()
    {
        GetCurrentAppStatus();
    }

    /// <summary>
    /// Starts a background loop on the thread pool and returns at once; each call starts its own
    /// loop, so calling it twice polls twice per interval.
    /// </summary>
    public void InitFetchStatusRunner(IIncidentsService incedentService)
    {
        Task.Run(async () =>
        {
            bool shouldRetry = true;
            while (shouldRetry)
            {
                // Both conditions are checked on every pass, so going offline or leaving the
                // active state pauses fetching without ending the loop.
                if (IsOnline && IsAppOnActiveState)
                {
                    // The fetched list replaces Incidents outright; if the call returns null, the
                    // next evaluation clears IncidentForDisplay and raises nothing.
                    var updatedIncidents = await incedentService.GetIncidentsAsync();
                    Incidents = updatedIncidents;
                    // The evaluation runs on the loop's thread-pool thread, so view-model writes
                    // and StatusChanged handlers run there too.
                    GetCurrentAppStatus();
                }

                // shouldRetry is never cleared inside the loop, so this wait runs after every
                // pass, including passes that skipped the fetch. The wait is 180,000 ms.
                if (shouldRetry)
                {
                    // (3 * 60 * 1000) because we want to poll every 3 minutes.
                    await Task.Delay(3 * 60 * 1000);
                }
            }
        });
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Sets up the theme, seeds connectivity state and starts polling; it contains no awaits, so it
    /// finishes before any incident is fetched.
    /// </summary>
    public async Task InitializeIncidentsAsync()
    {
        // Only setup errors are caught here; exceptions thrown inside the polling loop happen on
        // its own task, after this method has returned.
        try
        {
            // Theme initialization comes before the runner starts, so it runs before any
            // evaluation triggered by a poll.
            ThemeViewModel.Initialize(_themeResourceProvider);
            // Set from the provider before the runner starts, so the first iteration can poll at
            // once and show what it finds instead of waiting for a connectivity message (none is
            // sent while the device stays online).
            IsOnline = _internetState.IsOnline;
            // GetCurrentAppStatus is not called here; when offline, nothing fetches and the
            // display waits for a connectivity message.
            Status = IsOnline ? StatusIndicatorType.Online : StatusIndicatorType.Offline;
            InitFetchStatusRunner(_incidentsService);
        }
        catch (Exception ex)
        {
            // The error is logged and not rethrown, so callers see a completed task even when
            // setup failed.
            _logger.LogError(ex, "Error when initializing incidents", nameof(InitializeIncidentsAsync));
        }
    }

    #endregion


    #region Dispose

    /// <summary>
    /// Runs the disposal logic and suppresses finalization, following the standard dispose pattern.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// The _disposed flag makes repeated calls no-ops. Only the connectivity subscription is
    /// released here.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!_disposed)
        {
            if (disposing)
            {
                // After this, connectivity changes no longer reach GetCurrentAppStatus.
                WeakReferenceMessenger.Default.Unregister<InternetConnectivityChangedMessage>(this);
            }

            _disposed = true;
        }
    }

    #endregion
}
