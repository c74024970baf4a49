/*
 * A feature-popup precondition that waits for the dashboard to announce it has initialised. It
 * returns true if that message arrives within 30 seconds and false on timeout. A message sent
 * before this call registers is not seen.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Messages;
using CommunityToolkit.Mvvm.Messaging;

namespace DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Services.FeaturePopups.Actions
{
    public class WaitUntilDashboardInitializedAction : IFeaturePopupAction
    {
        private const int THIRTY_SECONDS_IN_MILLISECONDS = 30000;

        public async Task<bool> CanExecute()
        {
            try
            {
                var tcs = new TaskCompletionSource<bool>();

                // A second call made while an earlier registration for this instance is still
                // active makes Register throw, and the catch returns false.
                WeakReferenceMessenger.Default.Register<DashboardInitializedMessage>(this, (_, _) =>
                {
                    // Unregisters on the first message, so later dashboard messages do not try to
                    // complete the already completed task.
                    WeakReferenceMessenger.Default.Unregister<DashboardInitializedMessage>(this);
                    tcs.SetResult(true);
                });

                // True only if the message task finishes before the 30-second delay.
                return await Task.WhenAny(tcs.Task, Task.Delay(THIRTY_SECONDS_IN_MILLISECONDS)) == tcs.Task;
            }
            catch
            {
                return false;
            }
        }
    }
}
