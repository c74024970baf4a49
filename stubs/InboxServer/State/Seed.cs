// Stand-in for the app's back ends: fills an empty state from the seed file given at start (see
// seed.json): users, the Datasync tables' rows, the Inbox API's data and Papyrus's documents.
using System.Text.Json;
using System.Text.Json.Nodes;
using InboxServer.Routes;

namespace InboxServer.State;

public static class Seed
{
    private static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);

    /// <summary>
    /// Seeds the state when it holds no users yet; a state kept from an earlier run is left as it is.
    /// "tables" go to the shared tables, each user's "tables" to that user's, "userTables" and the
    /// "applications" to every user's; "documents" name PDF files beside the seed; the rest is the
    /// Inbox API's data.
    /// </summary>
    public static void Apply(ServerState state, string file)
    {
        JsonObject seed = JsonNode.Parse(File.ReadAllText(file)).AsObject();
        string folder = Path.GetDirectoryName(Path.GetFullPath(file));
        state.Write(data =>
        {
            if (data.Users.Count > 0)
            {
                return false;
            }
            foreach ((string name, JsonNode value) in seed)
            {
                switch (name)
                {
                    case "users":
                        foreach (JsonObject user in value.AsArray())
                        {
                            data.Users.Add(user.Deserialize<UserRecord>(Json));
                            AddRows(data, user["tables"], user["employeeNumber"].ToString());
                        }
                        break;
                    case "tables":
                        AddRows(data, value, null);
                        break;
                    case "documents":
                        foreach (JsonObject document in value.AsArray())
                        {
                            data.RecordsOf("documents").Add(new TableRow { Item = PapyrusRoutes.Document(document, File.ReadAllBytes(Path.Combine(folder, document["file"].ToString()))) });
                        }
                        break;
                    case "userTables":
                        break;
                    default:
                        data.Api[name] = value.DeepClone();
                        break;
                }
            }
            foreach (UserRecord user in data.Users)
            {
                AddRows(data, new JsonObject { ["applications"] = seed["applications"]?.DeepClone() }, user.EmployeeNumber);
                AddRows(data, seed["userTables"], user.EmployeeNumber);
            }
            return true;
        });
    }

    /// <summary>Adds the rows given by table name to the tables, stamped as new, with the owner given.</summary>
    private static void AddRows(StateData data, JsonNode tables, string owner)
    {
        foreach ((string table, JsonNode rows) in tables?.AsObject() ?? [])
        {
            foreach (JsonObject row in rows?.AsArray() ?? [])
            {
                JsonObject item = (JsonObject)row.DeepClone();
                TableRoutes.Rows(data, table).Add(new TableRow { Owner = owner, Item = TableRoutes.Stamp(data, item, item["id"]?.ToString() ?? Guid.NewGuid().ToString("D"), deleted: false) });
            }
        }
    }
}
