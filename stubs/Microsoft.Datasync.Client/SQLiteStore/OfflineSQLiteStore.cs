// Stand-in for Microsoft.Datasync.Client.SQLiteStore (not served): the offline store, one SQLite
// file holding the synced items, the queue of pending operations and each table's pull position,
// written from DataSyncClient's calls.
using System.Reflection;
using Microsoft.Datasync.Client.Offline.Queue;
using Newtonsoft.Json.Linq;
using SQLite;

namespace Microsoft.Datasync.Client.SQLiteStore;

public class OfflineSQLiteStore : IDisposable
{
    private const string OperationsTable = "__operations";
    private const string ConfigTable = "__config";
    private const SQLiteOpenFlags OpenUri = (SQLiteOpenFlags)0x40;

    private readonly object _lock = new();
    private readonly HashSet<string> _tables = new(StringComparer.OrdinalIgnoreCase);
    private SQLiteConnection _connection;

    /// <summary>
    /// The connection string is a file path or a "file:" URI (such as "file:///data/x.db?mode=rwc").
    /// </summary>
    public OfflineSQLiteStore(string connectionString)
    {
        ConnectionString = connectionString;
    }

    public string ConnectionString { get; }

    /// <summary>
    /// Registers a synced type; its table is created when the store is initialised.
    /// </summary>
    public void DefineTable<T>() where T : DatasyncClientData => _tables.Add(TableNameOf(typeof(T)));

    internal static string TableNameOf(Type type) => type.GetCustomAttribute<DataTableAttribute>()?.Name ?? type.Name.ToLowerInvariant();

    internal bool IsDefined(string tableName) => _tables.Contains(tableName);

    internal void Initialize()
    {
        lock (_lock)
        {
            _connection ??= new SQLiteConnection(ConnectionString, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex | OpenUri);
            foreach (string table in _tables)
            {
                _connection.Execute($"CREATE TABLE IF NOT EXISTS \"{table}\" (Id TEXT PRIMARY KEY NOT NULL, Item TEXT NOT NULL)");
            }
            _connection.Execute($"CREATE TABLE IF NOT EXISTS {OperationsTable} (Sequence INTEGER PRIMARY KEY AUTOINCREMENT, Kind INTEGER NOT NULL, TableName TEXT NOT NULL, ItemId TEXT NOT NULL, Item TEXT NOT NULL, Version INTEGER NOT NULL)");
            _connection.Execute($"CREATE TABLE IF NOT EXISTS {ConfigTable} (Key TEXT PRIMARY KEY NOT NULL, Value TEXT NOT NULL)");
        }
    }

    internal List<JObject> GetItems(string table)
    {
        lock (_lock)
        {
            return _connection.Query<ItemRow>($"SELECT Id, Item FROM \"{table}\"").Select(r => DatasyncJson.Parse(r.Item)).ToList();
        }
    }

    internal JObject GetItem(string table, string id)
    {
        lock (_lock)
        {
            return FindItem(table, id) is string item ? DatasyncJson.Parse(item) : null;
        }
    }

    /// <summary>
    /// Stores a change made offline and queues it, folding it into the item's pending operation
    /// if there is one: an insert then a replace stays an insert, an insert then a delete never
    /// reaches the server, a replace then a delete becomes a delete, and a delete then an insert
    /// becomes a replace of the item the server still holds.
    /// </summary>
    internal void ApplyLocalChange(TableOperationKind kind, string table, JObject item)
    {
        string id = item.Value<string>("id");
        lock (_lock)
        {
            bool exists = FindItem(table, id) != null;
            if (kind == TableOperationKind.Insert && exists)
            {
                throw new InvalidOperationException($"Table '{table}' already holds an item with id '{id}'.");
            }
            if (kind != TableOperationKind.Insert && !exists)
            {
                throw new InvalidOperationException($"Table '{table}' holds no item with id '{id}'.");
            }

            _connection.RunInTransaction(() =>
            {
                if (kind == TableOperationKind.Delete)
                {
                    _connection.Execute($"DELETE FROM \"{table}\" WHERE Id = ?", id);
                }
                else
                {
                    WriteItem(table, item);
                }

                TableOperation pending = FindOperation(table, id);
                if (pending == null)
                {
                    _connection.Execute($"INSERT INTO {OperationsTable} (Kind, TableName, ItemId, Item, Version) VALUES (?, ?, ?, ?, 0)", kind, table, id, DatasyncJson.Text(item));
                }
                else if (pending.Kind == TableOperationKind.Insert && kind == TableOperationKind.Delete)
                {
                    _connection.Execute($"DELETE FROM {OperationsTable} WHERE Sequence = ?", pending.Sequence);
                }
                else
                {
                    TableOperationKind folded = pending.Kind == TableOperationKind.Insert ? TableOperationKind.Insert
                        : kind == TableOperationKind.Delete ? TableOperationKind.Delete
                        : TableOperationKind.Update;
                    _connection.Execute($"UPDATE {OperationsTable} SET Kind = ?, Item = ?, Version = Version + 1 WHERE Sequence = ?", folded, DatasyncJson.Text(item), pending.Sequence);
                }
            });
        }
    }

    /// <summary>
    /// Stores an item that a pull brought, or removes it when the server has deleted it. An item
    /// with a pending operation keeps its local change.
    /// </summary>
    internal void StorePulledItem(string table, JObject item)
    {
        string id = item.Value<string>("id");
        lock (_lock)
        {
            if (FindOperation(table, id) != null)
            {
                return;
            }
            if (item.Value<bool?>("deleted") == true)
            {
                _connection.Execute($"DELETE FROM \"{table}\" WHERE Id = ?", id);
            }
            else
            {
                WriteItem(table, item);
            }
        }
    }

    /// <summary>
    /// Pending operations in the order they were made, of one table or (null) of all.
    /// </summary>
    internal List<TableOperation> GetOperations(string table)
    {
        lock (_lock)
        {
            return table == null
                ? _connection.Query<TableOperation>($"SELECT * FROM {OperationsTable} ORDER BY Sequence")
                : _connection.Query<TableOperation>($"SELECT * FROM {OperationsTable} WHERE TableName = ? ORDER BY Sequence", table);
        }
    }

    internal long CountOperations(string table)
    {
        lock (_lock)
        {
            return _connection == null ? 0
                : table == null ? _connection.ExecuteScalar<long>($"SELECT COUNT(*) FROM {OperationsTable}")
                : _connection.ExecuteScalar<long>($"SELECT COUNT(*) FROM {OperationsTable} WHERE TableName = ?", table);
        }
    }

    /// <summary>
    /// Dequeues a pushed operation and stores the server's copy of the item. If the item changed
    /// again while it was being pushed, that change stays queued, now against the server's
    /// version (and as a replace, when what was pushed was its insert).
    /// </summary>
    internal void CompleteOperation(TableOperation operation, JObject serverItem)
    {
        lock (_lock)
        {
            if (_connection.Execute($"DELETE FROM {OperationsTable} WHERE Sequence = ? AND Version = ?", operation.Sequence, operation.Version) == 1)
            {
                if (serverItem != null)
                {
                    WriteItem(operation.TableName, serverItem);
                }
                return;
            }

            TableOperation pending = FindOperation(operation.TableName, operation.ItemId);
            if (pending != null && serverItem != null)
            {
                JObject item = DatasyncJson.Parse(pending.Item);
                item["version"] = serverItem["version"];
                TableOperationKind kind = pending.Kind == TableOperationKind.Insert ? TableOperationKind.Update : pending.Kind;
                _connection.Execute($"UPDATE {OperationsTable} SET Kind = ?, Item = ? WHERE Sequence = ?", kind, DatasyncJson.Text(item), pending.Sequence);
            }
        }
    }

    /// <summary>
    /// Drops a queued operation; the local item becomes the given one, or is removed when none is given.
    /// </summary>
    internal void CancelOperation(TableOperation operation, JObject item)
    {
        lock (_lock)
        {
            _connection.Execute($"DELETE FROM {OperationsTable} WHERE Sequence = ?", operation.Sequence);
            if (item != null)
            {
                WriteItem(operation.TableName, item);
            }
            else
            {
                _connection.Execute($"DELETE FROM \"{operation.TableName}\" WHERE Id = ?", operation.ItemId);
            }
        }
    }

    /// <summary>
    /// Removes every item of the table and its pull position, so the next pull fetches all again.
    /// Refused while the table has pending operations, unless they are to be discarded too.
    /// </summary>
    internal void Purge(string table, bool discardPendingOperations)
    {
        lock (_lock)
        {
            if (!discardPendingOperations && CountOperations(table) > 0)
            {
                throw new InvalidOperationException($"Table '{table}' has pending operations.");
            }
            _connection.RunInTransaction(() =>
            {
                _connection.Execute($"DELETE FROM {OperationsTable} WHERE TableName = ?", table);
                _connection.Execute($"DELETE FROM \"{table}\"");
                _connection.Execute($"DELETE FROM {ConfigTable} WHERE Key = ?", DeltaTokenKey(table));
            });
        }
    }

    internal DateTimeOffset GetDeltaToken(string table)
    {
        lock (_lock)
        {
            string value = _connection.ExecuteScalar<string>($"SELECT Value FROM {ConfigTable} WHERE Key = ?", DeltaTokenKey(table));
            return value == null ? DateTimeOffset.MinValue : DateTimeOffset.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    internal void SetDeltaToken(string table, DateTimeOffset value)
    {
        lock (_lock)
        {
            _connection.Execute($"INSERT OR REPLACE INTO {ConfigTable} (Key, Value) VALUES (?, ?)", DeltaTokenKey(table), value.ToString("o"));
        }
    }

    public void Dispose()
    {
        lock (_lock)
        {
            _connection?.Dispose();
            _connection = null;
        }
    }

    private static string DeltaTokenKey(string table) => $"deltaToken.{table}";

    private string FindItem(string table, string id) =>
        _connection.Query<ItemRow>($"SELECT Id, Item FROM \"{table}\" WHERE Id = ?", id).FirstOrDefault()?.Item;

    private TableOperation FindOperation(string table, string id) =>
        _connection.Query<TableOperation>($"SELECT * FROM {OperationsTable} WHERE TableName = ? AND ItemId = ?", table, id).FirstOrDefault();

    private void WriteItem(string table, JObject item) =>
        _connection.Execute($"INSERT OR REPLACE INTO \"{table}\" (Id, Item) VALUES (?, ?)", item.Value<string>("id"), DatasyncJson.Text(item));

    private sealed class ItemRow
    {
        public string Id { get; set; }
        public string Item { get; set; }
    }
}
