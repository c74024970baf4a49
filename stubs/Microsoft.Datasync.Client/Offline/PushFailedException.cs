// Stand-in for Microsoft.Datasync.Client.Offline (not served): a push that did not go through,
// with the operations the server refused, written from DataSyncClient's conflict resolution.
using Microsoft.Datasync.Client.Offline.Queue;
using Microsoft.Datasync.Client.SQLiteStore;
using Newtonsoft.Json.Linq;

namespace Microsoft.Datasync.Client.Offline;

public enum PushStatus
{
    /// <summary>Every operation was sent; some may have been refused (see Errors).</summary>
    Complete,
    /// <summary>The server could not be reached; the rest of the queue was not sent.</summary>
    CancelledByNetworkError,
    /// <summary>The push stopped on another failure (such as no token); see the inner exception.</summary>
    InternalError
}

public class PushResult
{
    internal PushResult(IReadOnlyList<TableOperationError> errors, PushStatus status)
    {
        Errors = errors;
    }

    public IReadOnlyList<TableOperationError> Errors { get; }

    public PushStatus Status { get; }
}

public class PushFailedException : Exception
{
    internal PushFailedException(PushResult pushResult, Exception innerException)
        : base($"Push failed: {pushResult.Status}, {pushResult.Errors.Count} operation(s) refused.", innerException)
    {
        PushResult = pushResult;
    }

    public PushResult PushResult { get; }
}

/// <summary>
/// An operation the server refused. It stays queued (and is sent again by the next push) until
/// it is cancelled here.
/// </summary>
public class TableOperationError
{
    private readonly TableOperation _operation;
    private readonly OfflineSQLiteStore _store;

    internal TableOperationError(TableOperation operation, OfflineSQLiteStore store, JObject result)
    {
        _operation = operation;
        _store = store;
        Item = DatasyncJson.Parse(operation.Item);
        Result = result;
    }

    public TableOperationKind OperationKind => _operation.Kind;

    public string TableName => _operation.TableName;

    /// <summary>The item as it was sent.</summary>
    public JObject Item { get; }

    /// <summary>The server's copy of the item, when it refused the change as a conflict; else null.</summary>
    public JObject Result { get; }

    /// <summary>Drops the operation and keeps the given item (such as the server's copy) locally.</summary>
    public Task CancelAndUpdateItemAsync(JObject item)
    {
        _store.CancelOperation(_operation, item ?? throw new ArgumentNullException(nameof(item)));
        return Task.CompletedTask;
    }

    /// <summary>Drops the operation and removes the item from the local table.</summary>
    public Task CancelAndDiscardItemAsync()
    {
        _store.CancelOperation(_operation, null);
        return Task.CompletedTask;
    }
}
