// Stand-in for the app's back ends: the state of the back ends other than the Datasync tables
// (users, the Inbox API's data, what clients sent, Papyrus documents), kept in the same file.
using System.Text.Json.Nodes;

namespace InboxServer.State;

public sealed partial class StateData
{
    /// <summary>The key the server signs its tokens with (HMAC-SHA256, base64), made on first start.</summary>
    public string SigningKey { get; set; }

    /// <summary>The users who can sign in.</summary>
    public List<UserRecord> Users { get; set; } = new();

    /// <summary>
    /// The Inbox API's data as the seed gives it, by name: applications, contacts, hotlines,
    /// releaseNotes, incidents, supportedVersion, appInsightsSettings, onDeviceLogsConfig, adminRoleNames.
    /// </summary>
    public JsonObject Api { get; set; } = new();

    /// <summary>
    /// What the server keeps besides the tables, by kind, each row with the user it belongs to:
    /// installations, logs, pushNotificationLogs, synchronizations, incidentAcknowledgements,
    /// refreshTokens, favorites; and documents (Papyrus, shared: no owner).
    /// </summary>
    public Dictionary<string, List<TableRow>> Records { get; set; } = new();

    /// <summary>The rows of one kind of record, made empty on first use.</summary>
    public List<TableRow> RecordsOf(string kind)
    {
        if (!Records.TryGetValue(kind, out List<TableRow> rows))
        {
            Records[kind] = rows = new List<TableRow>();
        }
        return rows;
    }

    public UserRecord FindUser(string employeeNumber) => Users.Find(user => user.EmployeeNumber == employeeNumber);
}

/// <summary>A user who can sign in, with the passwords of the systems the app signs in to.</summary>
public sealed class UserRecord
{
    public string EmployeeNumber { get; set; }
    public string Password { get; set; }
    public string AccountName { get; set; }
    public string GivenName { get; set; }
    public string FamilyName { get; set; }
    public string DecsPassword { get; set; }
    public string ResPassword { get; set; }
    public bool IsBetaUser { get; set; }
    /// <summary>Names of PermissionGroup members: Level1, Level2.</summary>
    public List<string> PermissionGroups { get; set; } = new();
    /// <summary>The profile details (seniority, base, equipment, position, division).</summary>
    public JsonObject Profile { get; set; } = new();
}
