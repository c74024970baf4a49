// Stand-in for the app's back ends: the server's state, kept in one JSON file and written after
// every change. Routes of other back ends add their own collections to StateData.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace InboxServer.State;

public sealed partial class StateData
{
    /// <summary>The Datasync tables' rows, by table name.</summary>
    public Dictionary<string, List<TableRow>> Tables { get; set; } = new();

    /// <summary>The last timestamp handed out, in ticks.</summary>
    public long LastTimestamp { get; set; }

    /// <summary>
    /// A UTC time later than every one handed out before, so a pull that asks for changes since
    /// the last item it saw misses none.
    /// </summary>
    public DateTimeOffset NextTimestamp()
    {
        LastTimestamp = Math.Max(DateTimeOffset.UtcNow.UtcTicks, LastTimestamp + 1);
        return new DateTimeOffset(LastTimestamp, TimeSpan.Zero);
    }
}

public sealed class TableRow
{
    /// <summary>The user the row belongs to; null in the tables every user shares.</summary>
    public string Owner { get; set; }

    public JsonObject Item { get; set; }
}

public sealed class ServerState
{
    private readonly object _lock = new();
    private readonly string _file;
    private readonly StateData _data;

    public ServerState(string file)
    {
        _file = Path.GetFullPath(file);
        _data = File.Exists(_file) && new FileInfo(_file).Length > 0
            ? JsonSerializer.Deserialize<StateData>(File.ReadAllText(_file))
            : new StateData();
    }

    /// <summary>Reads under the state's lock; hand out copies of nodes, not the stored ones.</summary>
    public T Read<T>(Func<StateData, T> read)
    {
        lock (_lock)
        {
            return read(_data);
        }
    }

    /// <summary>Changes the state under its lock, then writes the file.</summary>
    public T Write<T>(Func<StateData, T> write)
    {
        lock (_lock)
        {
            T result = write(_data);
            Directory.CreateDirectory(Path.GetDirectoryName(_file));
            File.WriteAllText(_file + ".tmp", JsonSerializer.Serialize(_data));
            File.Move(_file + ".tmp", _file, overwrite: true);
            return result;
        }
    }
}
