// Stand-in for the Android host's main looper: the app's one UI thread, which runs queued work
// in order and is the SynchronizationContext of what it runs (so awaits there come back to it),
// and the MAUI dispatcher over it. Each installed phone runs the app in a process of its own,
// with its own UI thread; the work that thread begins (tasks, timers, awaits) belongs to that
// process and reaches its UI thread. When the process ends (another phone is installed), its UI
// thread takes no more work and its timers stop. It counts the async void methods running on it
// (the lifecycle methods the app overrides), so a host can wait until the app's own work is done.
// An exception escaping queued work would end the app on a phone; here it is printed and kept on
// the device.
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using Microsoft.Maui.Dispatching;

namespace Android;

internal sealed class UiThread : SynchronizationContext
{
    [ThreadStatic]
    private static UiThread t_running;
    private static readonly AsyncLocal<UiThread> s_process = new();
    private static UiThread s_latest;

    private readonly BlockingCollection<(SendOrPostCallback Callback, object State)> _queue = new();
    private int _operations;
    private int _pending;
    private volatile bool _ended;

    public UiThread(AndroidDevice device)
    {
        Device = device;
        Dispatcher = new UiDispatcher(this);
        new Thread(Run) { IsBackground = true, Name = "main" }.Start();
    }

    /// <summary>
    /// The UI thread of the process that the calling code belongs to: the one it runs on, or the
    /// one whose work began it. Code outside every app (the host program, a test) belongs to the
    /// phone installed when it first asks, so the app work it began keeps to that phone when
    /// another is installed.
    /// </summary>
    public static UiThread Current => t_running ?? s_process.Value ?? (s_process.Value = Volatile.Read(ref s_latest));

    /// <summary>
    /// Whether the calling thread is an app's UI thread.
    /// </summary>
    public static bool IsUiThread => t_running != null;

    public UiDispatcher Dispatcher { get; }

    public AndroidDevice Device { get; }

    public bool IsCurrent => t_running == this;

    public bool HasEnded => _ended;

    /// <summary>
    /// Nothing queued or running, and no async void method begun here still running.
    /// </summary>
    public bool IsIdle => Volatile.Read(ref _operations) == 0 && Volatile.Read(ref _pending) == 0;

    /// <summary>
    /// Ends the installed phone's process, before another phone is installed.
    /// </summary>
    public static void EndInstalled() => Volatile.Read(ref s_latest)?.End();

    /// <summary>
    /// Makes this the installed phone's process, once the phone is whole: the calling code and
    /// code outside every app that first asks from now on belong to it.
    /// </summary>
    public void Install()
    {
        // This process has a thread pool of its own: the threads that the ended processes' work
        // still holds (workers blocked on a queue, as Papyrus's) don't count against it.
        ThreadPool.GetMinThreads(out _, out int completionPortThreads);
        ThreadPool.SetMinThreads(ThreadPool.ThreadCount + Environment.ProcessorCount, completionPortThreads);
        s_process.Value = this;
        Volatile.Write(ref s_latest, this);
    }

    public override void OperationStarted() => Interlocked.Increment(ref _operations);

    public override void OperationCompleted() => Interlocked.Decrement(ref _operations);

    public override void Post(SendOrPostCallback d, object state)
    {
        lock (_queue)
        {
            if (_ended)
            {
                return;
            }

            Interlocked.Increment(ref _pending);
            _queue.Add((d, state));
        }
    }

    /// <summary>
    /// Ends the process, as Android does: what is queued is dropped and no more work is taken.
    /// </summary>
    public void End()
    {
        lock (_queue)
        {
            _ended = true;
            _queue.CompleteAdding();
        }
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
        t_running = this;
        s_process.Value = this;
        SetSynchronizationContext(this);
        foreach (var (callback, state) in _queue.GetConsumingEnumerable())
        {
            try
            {
                if (!_ended)
                {
                    callback(state);
                }
            }
            catch (Exception exception)
            {
                Console.Error.WriteLine($"FATAL EXCEPTION: main{Environment.NewLine}{exception}");
                Device.UnhandledExceptionOnUiThread(exception);
            }
            finally
            {
                Interlocked.Decrement(ref _pending);
            }
        }
    }
}

/// <summary>
/// MAUI's dispatcher provider: each thread gets the dispatcher of its process's UI thread.
/// </summary>
internal sealed class UiDispatcherProvider : IDispatcherProvider
{
    public static UiDispatcherProvider Instance { get; } = new();

    public IDispatcher GetForCurrentThread() => UiThread.Current?.Dispatcher;
}

/// <summary>
/// MAUI's dispatcher of a process: work is run on its UI thread.
/// </summary>
internal sealed class UiDispatcher(UiThread uiThread) : IDispatcher
{
    public bool IsDispatchRequired => !uiThread.IsCurrent;

    internal bool HasEnded => uiThread.HasEnded;

    public bool Dispatch(Action action)
    {
        uiThread.Post(_ => action(), null);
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
        _timer = new Timer(_ =>
        {
            if (_dispatcher.HasEnded)
            {
                Stop();
                return;
            }

            _dispatcher.Dispatch(OnTick);
        }, null, interval, interval);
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
