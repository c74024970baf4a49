// Stand-in for the Android host's main looper: the app's one UI thread, which runs queued work
// in order and is the SynchronizationContext of what it runs (so awaits there come back to it),
// and the MAUI dispatcher over it. It counts the async void methods running on it (the lifecycle
// methods the app overrides), so a host can wait until the app's own work is done. An exception
// escaping queued work would end the app on a phone; here it is printed and kept on the device.
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using Microsoft.Maui.Dispatching;

namespace Android;

internal sealed class UiThread : SynchronizationContext
{
    private readonly BlockingCollection<(SendOrPostCallback Callback, object State)> _queue = new();
    private readonly Thread _thread;
    private int _operations;
    private int _pending;

    private UiThread()
    {
        _thread = new Thread(Run) { IsBackground = true, Name = "main" };
        _thread.Start();
    }

    public static UiThread Instance { get; } = new();

    public bool IsCurrent => Thread.CurrentThread == _thread;

    /// <summary>
    /// Nothing queued or running, and no async void method begun here still running.
    /// </summary>
    public bool IsIdle => Volatile.Read(ref _operations) == 0 && Volatile.Read(ref _pending) == 0;

    public override void OperationStarted() => Interlocked.Increment(ref _operations);

    public override void OperationCompleted() => Interlocked.Decrement(ref _operations);

    public override void Post(SendOrPostCallback d, object state)
    {
        Interlocked.Increment(ref _pending);
        _queue.Add((d, state));
    }

    public override void Send(SendOrPostCallback d, object state)
    {
        if (IsCurrent)
        {
            d(state);
            return;
        }

        using var done = new ManualResetEventSlim();
        ExceptionDispatchInfo error = null;
        Post(_ =>
        {
            try
            {
                d(state);
            }
            catch (Exception exception)
            {
                error = ExceptionDispatchInfo.Capture(exception);
            }
            finally
            {
                done.Set();
            }
        }, null);
        done.Wait();
        error?.Throw();
    }

    public override SynchronizationContext CreateCopy() => this;

    private void Run()
    {
        SetSynchronizationContext(this);
        foreach (var (callback, state) in _queue.GetConsumingEnumerable())
        {
            try
            {
                callback(state);
            }
            catch (Exception exception)
            {
                Console.Error.WriteLine($"FATAL EXCEPTION: main{Environment.NewLine}{exception}");
                AndroidHost.Device.UnhandledExceptionOnUiThread(exception);
            }
            finally
            {
                Interlocked.Decrement(ref _pending);
            }
        }
    }
}

/// <summary>
/// MAUI's dispatcher for every thread: work is run on the UI thread.
/// </summary>
internal sealed class UiDispatcher : IDispatcher, IDispatcherProvider
{
    public bool IsDispatchRequired => !UiThread.Instance.IsCurrent;

    public IDispatcher GetForCurrentThread() => this;

    public bool Dispatch(Action action)
    {
        UiThread.Instance.Post(_ => action(), null);
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        _ = Task.Delay(delay).ContinueWith(_ => Dispatch(action), TaskScheduler.Default);
        return true;
    }

    public IDispatcherTimer CreateTimer() => new UiDispatcherTimer(this);
}

internal sealed class UiDispatcherTimer : IDispatcherTimer
{
    private readonly UiDispatcher _dispatcher;
    private Timer _timer;

    public UiDispatcherTimer(UiDispatcher dispatcher)
    {
        _dispatcher = dispatcher;
    }

    public TimeSpan Interval { get; set; }

    public bool IsRepeating { get; set; } = true;

    public bool IsRunning => _timer != null;

    public event EventHandler Tick;

    public void Start()
    {
        Stop();
        var interval = Interval > TimeSpan.Zero ? Interval : TimeSpan.FromMilliseconds(1);
        _timer = new Timer(_ => _dispatcher.Dispatch(OnTick), null, interval, interval);
    }

    public void Stop()
    {
        _timer?.Dispose();
        _timer = null;
    }

    private void OnTick()
    {
        if (!IsRunning)
        {
            return;
        }

        if (!IsRepeating)
        {
            Stop();
        }

        Tick?.Invoke(this, EventArgs.Empty);
    }
}
