// Stand-in for Microsoft.Datasync.Client (not served): the queue of operations made offline and
// not yet pushed, written from DataSyncClient's calls.
namespace Microsoft.Datasync.Client.Offline.Queue;

public enum TableOperationKind
{
    Insert,
    Update,
    Delete
}

/// <summary>
/// One queued change: a row of the store's operations table. The queue holds at most one
/// operation an item; a later change of the same item is folded into it, and Version counts
/// those changes so a push only dequeues the state it sent.
/// </summary>
public sealed class TableOperation
{
    public long Sequence { get; set; }
    public TableOperationKind Kind { get; set; }
    public string TableName { get; set; }
    public string ItemId { get; set; }
    public string Item { get; set; }
    public long Version { get; set; }
}
