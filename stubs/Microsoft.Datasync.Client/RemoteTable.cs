// Stand-in for Microsoft.Datasync.Client (not served): a table read straight from the server,
// written from DataSyncClient's calls.
using Newtonsoft.Json.Linq;

namespace Microsoft.Datasync.Client;

public interface IRemoteTable<T>
{
    IAsyncEnumerable<T> GetAsyncItems();
    Task<ConcurrentObservableCollection<T>> ToObservableCollection(CancellationToken cancellationToken = default);
}

internal sealed class RemoteTable<T> : IRemoteTable<T>
{
    private readonly DatasyncClient _client;
    private readonly string _tableName;

    internal RemoteTable(DatasyncClient client, string tableName)
    {
        _client = client;
        _tableName = tableName;
    }

    /// <summary>
    /// The server's items (deleted ones left out), fetched page by page as they are read.
    /// </summary>
    public async IAsyncEnumerable<T> GetAsyncItems()
    {
        Uri next = _client.TableUri(_tableName);
        while (next != null)
        {
            JObject page = await _client.GetJsonAsync(next, CancellationToken.None);
            foreach (JObject item in page["items"]?.Children<JObject>() ?? Enumerable.Empty<JObject>())
            {
                yield return DatasyncJson.ToItem<T>(item);
            }
            next = page.Value<string>("nextLink") is string link ? new Uri(next, link) : null;
        }
    }

    public async Task<ConcurrentObservableCollection<T>> ToObservableCollection(CancellationToken cancellationToken = default) =>
        new(await GetAsyncItems().ToListAsync(cancellationToken));
}
