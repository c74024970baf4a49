// Stand-in for Microsoft.Datasync.Client.Offline (not served): a table kept in the offline store,
// read with LINQ, changed offline, and pulled, pushed and purged, written from DataSyncClient's calls.
using System.Linq.Expressions;
using Microsoft.Datasync.Client.Offline.Queue;
using Newtonsoft.Json.Linq;

namespace Microsoft.Datasync.Client.Offline;

public interface IOfflineTable<T>
{
    IAsyncEnumerable<T> GetAsyncItems();
    TableQuery<T> Where(Expression<Func<T, bool>> predicate);
    TableQuery<T> OrderByDescending<TKey>(Expression<Func<T, TKey>> keySelector);
    Task<List<T>> ToListAsync(CancellationToken cancellationToken = default);
    Task<ConcurrentObservableCollection<T>> ToObservableCollection(CancellationToken cancellationToken = default);
    Task<long> CountItemsAsync(CancellationToken cancellationToken = default);
    Task<T> GetItemAsync(string id, CancellationToken cancellationToken = default);
    Task InsertItemAsync(T item, CancellationToken cancellationToken = default);
    Task ReplaceItemAsync(T item, CancellationToken cancellationToken = default);
    Task DeleteItemAsync(T item, CancellationToken cancellationToken = default);
    Task PullItemsAsync(CancellationToken cancellationToken = default);
    Task PullItemsAsync(PullOptions options, CancellationToken cancellationToken = default);
    Task PushItemsAsync(CancellationToken cancellationToken = default);
    Task PurgeItemsAsync(string query, PurgeOptions options, CancellationToken cancellationToken = default);
}

public class PullOptions
{
    /// <summary>
    /// Saves the pull position after every so many stored items, so an interrupted pull resumes
    /// near where it stopped; 0 saves it once, when the pull is over.
    /// </summary>
    public int WriteDeltaTokenInterval { get; set; }
}

public class PurgeOptions
{
    /// <summary>Drops the table's pending operations with its items; without it a table with pending operations is not purged.</summary>
    public bool DiscardPendingOperations { get; set; }
}

internal sealed class OfflineTable<T> : IOfflineTable<T> where T : DatasyncClientData
{
    private readonly DatasyncClient _client;

    internal OfflineTable(DatasyncClient client, string tableName)
    {
        _client = client;
        TableName = tableName;
    }

    public string TableName { get; }

    public IAsyncEnumerable<T> GetAsyncItems() => StoredItems().ToAsyncEnumerable();

    public TableQuery<T> Where(Expression<Func<T, bool>> predicate) => Query.Where(predicate);

    public TableQuery<T> OrderByDescending<TKey>(Expression<Func<T, TKey>> keySelector) => Query.OrderByDescending(keySelector);

    public Task<List<T>> ToListAsync(CancellationToken cancellationToken = default) => Query.ToListAsync(cancellationToken);

    public Task<ConcurrentObservableCollection<T>> ToObservableCollection(CancellationToken cancellationToken = default) => Query.ToObservableCollection(cancellationToken);

    public Task<long> CountItemsAsync(CancellationToken cancellationToken = default) => Query.LongCountAsync(cancellationToken);

    /// <summary>
    /// The stored item with this id; an id the table does not hold is an error.
    /// </summary>
    public Task<T> GetItemAsync(string id, CancellationToken cancellationToken = default)
    {
        JObject item = _client.Store.GetItem(TableName, id) ?? throw new InvalidOperationException($"Table '{TableName}' holds no item with id '{id}'.");
        return Task.FromResult(DatasyncJson.ToItem<T>(item));
    }

    /// <summary>
    /// Stores a new item and queues its insert; an item without an id gets one from the client's IdGenerator.
    /// </summary>
    public Task InsertItemAsync(T item, CancellationToken cancellationToken = default)
    {
        if (string.IsNullOrEmpty(item.Id))
        {
            item.Id = _client.NewId(TableName);
        }
        _client.Store.ApplyLocalChange(TableOperationKind.Insert, TableName, DatasyncJson.ToJObject(item));
        return Task.CompletedTask;
    }

    public Task ReplaceItemAsync(T item, CancellationToken cancellationToken = default)
    {
        _client.Store.ApplyLocalChange(TableOperationKind.Update, TableName, DatasyncJson.ToJObject(item));
        return Task.CompletedTask;
    }

    public Task DeleteItemAsync(T item, CancellationToken cancellationToken = default)
    {
        _client.Store.ApplyLocalChange(TableOperationKind.Delete, TableName, DatasyncJson.ToJObject(item));
        return Task.CompletedTask;
    }

    public Task PullItemsAsync(CancellationToken cancellationToken = default) => PullItemsAsync(new PullOptions(), cancellationToken);

    /// <summary>
    /// Pushes the table's pending operations first, then fetches what changed on the server since
    /// the last pull (deletions included) and stores it.
    /// </summary>
    public async Task PullItemsAsync(PullOptions options, CancellationToken cancellationToken = default)
    {
        if (_client.Store.CountOperations(TableName) > 0)
        {
            await PushItemsAsync(cancellationToken);
        }

        DateTimeOffset since = _client.Store.GetDeltaToken(TableName);
        DateTimeOffset latest = since;
        string filter = Uri.EscapeDataString($"updatedAt gt '{since:o}'");
        Uri next = new($"{_client.TableUri(TableName)}?$filter={filter}&$orderby=updatedAt&__includedeleted=true");
        int stored = 0;
        while (next != null)
        {
            JObject page = await _client.GetJsonAsync(next, cancellationToken);
            foreach (JObject item in page["items"]?.Children<JObject>() ?? Enumerable.Empty<JObject>())
            {
                cancellationToken.ThrowIfCancellationRequested();
                _client.Store.StorePulledItem(TableName, item);
                if (DatasyncJson.UpdatedAt(item) is DateTimeOffset updatedAt && updatedAt > latest)
                {
                    latest = updatedAt;
                }
                if (options.WriteDeltaTokenInterval > 0 && ++stored % options.WriteDeltaTokenInterval == 0)
                {
                    _client.Store.SetDeltaToken(TableName, latest);
                }
            }
            next = page.Value<string>("nextLink") is string link ? new Uri(next, link) : null;
        }
        _client.Store.SetDeltaToken(TableName, latest);
    }

    public Task PushItemsAsync(CancellationToken cancellationToken = default) => _client.PushAsync(TableName, cancellationToken);

    /// <summary>
    /// Removes the table's stored items; the project always purges whole tables (an empty query).
    /// </summary>
    public Task PurgeItemsAsync(string query, PurgeOptions options, CancellationToken cancellationToken = default)
    {
        if (!string.IsNullOrEmpty(query))
        {
            throw new NotSupportedException("Only whole tables (an empty query) are purged.");
        }
        _client.Store.Purge(TableName, options?.DiscardPendingOperations == true);
        return Task.CompletedTask;
    }

    private TableQuery<T> Query => new(StoredItems, q => q);

    private IEnumerable<T> StoredItems() => _client.Store.GetItems(TableName).Select(DatasyncJson.ToItem<T>);
}

/// <summary>
/// A LINQ query over a table's items, run when it is listed or counted.
/// </summary>
public sealed class TableQuery<T>
{
    private readonly Func<IEnumerable<T>> _source;
    private readonly Func<IQueryable<T>, IQueryable<T>> _shape;

    internal TableQuery(Func<IEnumerable<T>> source, Func<IQueryable<T>, IQueryable<T>> shape)
    {
        _source = source;
        _shape = shape;
    }

    public TableQuery<T> Where(Expression<Func<T, bool>> predicate) => Then(q => q.Where(predicate));

    public TableQuery<T> OrderByDescending<TKey>(Expression<Func<T, TKey>> keySelector) => Then(q => q.OrderByDescending(keySelector));

    public TableQuery<T> Skip(int count) => Then(q => q.Skip(count));

    public TableQuery<T> Take(int count) => Then(q => q.Take(count));

    public Task<List<T>> ToListAsync(CancellationToken cancellationToken = default) => Task.FromResult(Run().ToList());

    public Task<long> LongCountAsync(CancellationToken cancellationToken = default) => Task.FromResult(Run().LongCount());

    public Task<ConcurrentObservableCollection<T>> ToObservableCollection(CancellationToken cancellationToken = default) =>
        Task.FromResult(new ConcurrentObservableCollection<T>(Run()));

    private TableQuery<T> Then(Func<IQueryable<T>, IQueryable<T>> step) => new(_source, q => step(_shape(q)));

    private IQueryable<T> Run() => _shape(_source().AsQueryable());
}
