namespace DALVINOR.Inbox.Mobile.Infrastructure.Authorization;

/// <summary>
/// Runs async work one call at a time: LockAsync waits its turn, LockWithoutWaitingAsync skips
/// the work when another call holds the lock.
/// </summary>
public class SemaphoreLocker
{
    private readonly SemaphoreSlim _semaphore = new(1, 1);

    public async Task LockAsync(Func<Task> worker)
    {
        await _semaphore.WaitAsync();
        try
        {
            await worker();
        }
        finally
        {
            _semaphore.Release();
        }
    }

    public async Task<T> LockAsync<T>(Func<Task<T>> worker)
    {
        await _semaphore.WaitAsync();
        try
        {
            return await worker();
        }
        finally
        {
            _semaphore.Release();
        }
    }

    public async Task LockWithoutWaitingAsync(Func<Task> worker)
    {
        if (!await _semaphore.WaitAsync(0))
        {
            return;
        }
        try
        {
            await worker();
        }
        finally
        {
            _semaphore.Release();
        }
    }
}
