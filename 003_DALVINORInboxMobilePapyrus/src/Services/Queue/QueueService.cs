/*
 * Runs queued async delegates in the background. A pool of workers shares one queue and runs its
 * items concurrently, while one extra worker drains a second queue one item at a time, in order.
 * Init must be called before enqueuing. Stop cancels the workers, disposes both queues and clears
 * the state, after which Init is needed again. Exceptions from queued work are swallowed, so a
 * failing item does not end a worker's loop.
 */
using System.Collections.Concurrent;

namespace DALVINOR.Inbox.Mobile.Papyrus.Services.Queue
{
    public class QueueService
    {
        private CancellationTokenSource? _cancellationTokenSource;
        private BlockingCollection<Func<Task>>? _requestQueue;
        private BlockingCollection<Func<Task>>? _singleOperationsQueue;

        private Task[]? _workerTasks;

        public void Init(int workerTasksCount = 4)
        {
            _cancellationTokenSource = new();
            _requestQueue = new();
            _singleOperationsQueue = new();
            // The array has one slot more than the pool size to hold the single-operation worker,
            // which is stored last.
            _workerTasks = new Task[workerTasksCount + 1];
           
            for (int i = 0; i < workerTasksCount; i ++)
            {
                _workerTasks[i] = Task.Run(WorkerThread, _cancellationTokenSource.Token);
            }

            _workerTasks[workerTasksCount] = Task.Run(SingleWorkerThread, _cancellationTokenSource.Token);
        }

        /// <summary>
        /// Throws unless Init has run and Stop has not.
        /// </summary>
        public void EnqueueTask(Func<Task> request)
        {
            _requestQueue!.Add(request, _cancellationTokenSource!.Token);
        }

        public void EnqueueSingularTask(Func<Task> request)
        {
            _singleOperationsQueue!.Add(request, _cancellationTokenSource!.Token);
        }

        public async Task Stop()
        {
            _requestQueue?.CompleteAdding();
            _singleOperationsQueue?.CompleteAdding();
            _cancellationTokenSource?.Cancel();

            if (_workerTasks != null && _workerTasks.Any())
            {
                // Waiting with the already cancelled token means this await does not wait for the
                // workers to finish; its cancellation is not thrown, so Stop goes on to clean up.
                await Task.WhenAll(_workerTasks).WaitAsync(_cancellationTokenSource!.Token).ConfigureAwait(ConfigureAwaitOptions.SuppressThrowing);
            }

            _requestQueue?.Dispose();
            _singleOperationsQueue?.Dispose();
            _cancellationTokenSource = null;
            _requestQueue = null;
            _workerTasks = null;
        }

        private async Task WorkerThread()
        {
            var token = _cancellationTokenSource!.Token;

            while (!token.IsCancellationRequested) 
            {
                try
                {
                    // TryTake with an infinite timeout blocks a pool thread until an item arrives
                    // or the token is cancelled. Cancellation surfaces as an exception caught
                    // below, after which the loop condition ends the worker.
                    if (_requestQueue!.TryTake(out var func, -1, token))
                    {
                        await func();
                    }
                }
                catch (TaskCanceledException)
                {
                }
                catch (Exception)
                {
                }
            }

            // Ending through ThrowIfCancellationRequested leaves this worker task in the canceled
            // state rather than completed.
            if (_cancellationTokenSource.IsCancellationRequested)
            {
                token.ThrowIfCancellationRequested();
            }
        }

        private async Task SingleWorkerThread()
        {
            var token = _cancellationTokenSource!.Token;

            // Because this worker awaits each delegate before taking the next, items on this queue
            // never overlap.
            while (!token.IsCancellationRequested)
            {
                try
                {
                    if (_singleOperationsQueue!.TryTake(out var func, -1, token))
                    {
                        await func();
                    }
                }
                catch (TaskCanceledException)
                {
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
