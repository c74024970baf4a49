/*
 * Runs work on the MAUI main thread and returns a Task that completes, or faults with the work's
 * exception, once that work has run.
 */
using System;
using System.Threading.Tasks;

namespace DALVINOR.Inbox.Mobile.UI.Helpers
{
    public class MAUIDeviceWrapper : IMAUIDevice
    {
        public Task RunOnMainThreadAsync(Action action)
        {
            // BeginInvokeOnMainThread returns nothing, so this source links the queued delegate to
            // the returned Task; its null result is unused.
            var tcs = new TaskCompletionSource<object>();
            Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    action();
                    tcs.SetResult(null);
                }
                catch (Exception ex)
                {
                    tcs.SetException(ex);
                }
            });

            return tcs.Task;
        }

        public Task RunOnMainThreadAsync(Func<Task> action)
        {
            var tcs = new TaskCompletionSource<object>();

            // This async lambda runs as async void, so only the catch below carries an awaited
            // failure into the returned Task.
            Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    await action();
                    tcs.SetResult(null);
                }
                catch (Exception ex)
                {
                    tcs.SetException(ex);
                }
            });

            return tcs.Task;
        }
    }
}
