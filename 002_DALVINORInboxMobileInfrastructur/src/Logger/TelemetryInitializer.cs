/*
 * Application Insights calls Initialize for each telemetry item before it is sent. The three
 * providers are asked again on every call, so the values always reflect the moment the item was
 * created.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.Extensibility;

namespace DALVINOR.Inbox.Mobile.Infrastructure.Logger;

/// <summary>
/// Stamps every telemetry item with the current session, the signed-in user and the app version.
/// </summary>
public class TelemetryInitializer : ITelemetryInitializer
{
    private readonly ISessionInfoProvider _sessionInfoProvider;
    private readonly IPreferencesService _preferencesService;
    private readonly IAppVersionWrapper _appVersionWrapper;

    public TelemetryInitializer(ISessionInfoProvider sessionInfoProvider, IPreferencesService preferencesService, IAppVersionWrapper appVersionWrapper)
    {
        _sessionInfoProvider = sessionInfoProvider;
        _preferencesService = preferencesService;
        _appVersionWrapper = appVersionWrapper;
    }

    /// <summary>
    /// The assignments overwrite anything already set in these three context fields.
    /// </summary>
    public void Initialize(ITelemetry telemetry)
    {
        telemetry.Context.Session.Id = _sessionInfoProvider.GetSessionId();
        // After a sign-in or sign-out, later items carry whatever LoggedInUserId holds at that
        // moment.
        telemetry.Context.User.AuthenticatedUserId = _preferencesService.LoggedInUserId;
        telemetry.Context.Component.Version = _appVersionWrapper.GetCurrentAppVersion();
    }
}
