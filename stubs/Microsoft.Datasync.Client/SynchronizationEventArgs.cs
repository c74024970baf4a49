// Stand-in for Microsoft.Datasync.Client (not served): the progress of a push, as DataSyncClient's
// SynchronizationProgress handler reads it.
namespace Microsoft.Datasync.Client;

public enum SynchronizationEventType
{
    /// <summary>One queued operation was sent; IsSuccessful tells whether the server took it.</summary>
    ItemWasPushed,
    /// <summary>The push is over; IsSuccessful tells whether every operation went through.</summary>
    PushFinished
}

public class SynchronizationEventArgs : EventArgs
{
    public SynchronizationEventType EventType { get; init; }

    /// <summary>The table of the pushed item; null for PushFinished.</summary>
    public string TableName { get; init; }

    public bool IsSuccessful { get; init; }
}
