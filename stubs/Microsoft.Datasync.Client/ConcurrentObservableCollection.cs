// Stand-in for Microsoft.Datasync.Client (not served): an observable collection whose changes
// are made under a lock, as the project's callers use it.
using System.Collections.ObjectModel;

namespace Microsoft.Datasync.Client;

public class ConcurrentObservableCollection<T> : ObservableCollection<T>
{
    private readonly object _sync = new();

    public ConcurrentObservableCollection()
    {
    }

    public ConcurrentObservableCollection(IEnumerable<T> items) : base(items)
    {
    }

    public void AddRange(IEnumerable<T> items)
    {
        lock (_sync)
        {
            foreach (var item in items.ToList())
            {
                Add(item);
            }
        }
    }

    /// <summary>
    /// Removes every item that matches the predicate; returns whether any was removed.
    /// </summary>
    public bool RemoveIf(Func<T, bool> predicate)
    {
        lock (_sync)
        {
            var matches = this.Where(predicate).ToList();
            foreach (var item in matches)
            {
                Remove(item);
            }
            return matches.Count > 0;
        }
    }

    protected override void InsertItem(int index, T item)
    {
        lock (_sync) { base.InsertItem(index, item); }
    }

    protected override void RemoveItem(int index)
    {
        lock (_sync) { base.RemoveItem(index); }
    }

    protected override void SetItem(int index, T item)
    {
        lock (_sync) { base.SetItem(index, item); }
    }

    protected override void ClearItems()
    {
        lock (_sync) { base.ClearItems(); }
    }
}
