/*
 * Collects user and device details and formats them into a feedback mailto link. UpdateMetaData
 * must run first to copy the name and employee fields from preferences; until then those
 * properties are null and the link shows them as blanks.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.UI.Constants;
using DALVINOR.Inbox.Mobile.UI.ViewModels;

namespace DALVINOR.Inbox.Mobile.UI.Extensions.FeedbackMetaData;

public class FeedbackMetaDataWrapper : IFeedbackMetaDataWrapper
{
    private readonly IPreferencesService _preferencesService;

    public FeedbackMetaDataWrapper(IPreferencesService preferencesService)
    {
        _preferencesService = preferencesService;
    }

    public string EmployeeNumber { get; private set; }
    public string FirstName { get; private set; }
    public string LastName { get; private set; }

    public string AppVersion => AppInfo.VersionString;

    public string DeviceInformation =>
        $"{DeviceInfo.Platform} {DeviceInfo.VersionString}";

    public string Model => DeviceInfo.Model;

    public void UpdateMetaData()
    {
        // Each field falls back to an empty string when its preference key is absent.
        EmployeeNumber = _preferencesService.GetFromDefault("000000", "");
        FirstName = _preferencesService.GetFromDefault("userFirstName", "");
        LastName = _preferencesService.GetFromDefault("userLastName", "");
    }

    /// <summary>
    /// The assignment stores the link in ApplicationRoutes.FEEDBACK and is also the returned value.
    /// Beta builds get a "[BETA] " subject prefix. The body starts with three blank lines, followed
    /// by the UTC timestamp, name, employee id, app version, platform with OS version, and model,
    /// each ending in CRLF except the last.
    /// </summary>
    public string GetFeedbackMetaData(string environmentKey, bool isBeta) =>
        ApplicationRoutes.FEEDBACK = $"mailto:feedback@member-portal.example?subject={(isBeta ? "[BETA] " : "")}DALVINOR Pilot feedback - {environmentKey}&body={"\r\n\r\n\r\n"}{
            $"Date: {DateTime.UtcNow}(UTC)\r\n" +
            $"Name: {FirstName} {LastName}\r\n" +
            $"Emp Id: {EmployeeNumber}\r\n"
        }{
            $"App Version: {AppVersion}\r\n" +
            $"Device Version: {DeviceInformation}\r\n" +
            $"Model: {Model}"
        }";
}
