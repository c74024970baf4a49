/*
 * Turns push notification payloads into app actions. The action name of a tapped push or a silent
 * push is looked up in a fixed name-to-enum map, and any name not in the map is ignored. Opening
 * details stores the notification id and then announces the click. Messages sent through
 * TrySendMessageAsync go out at once only when the data sync client reports it is ready. Otherwise
 * they wait in a queue, which the constructor's handler for DataSyncClientInitializedMessage
 * replays in arrival order. The unread count is read directly from the sync client.
 */
using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync;
using CommunityToolkit.Mvvm.Messaging;

namespace DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Services
{
    public class PushNotificationActionService : IPushNotificationActionService
    {
        private readonly IPreferencesService _preferencesService;

        /// <summary>
        /// Lookup uses the default string comparer, so names must match exactly, including case;
        /// "RefreshNotificationsList" would not match and would be ignored. A null action name
        /// makes TryGetValue throw ArgumentNullException.
        /// </summary>
        private readonly Dictionary<string, PushNotificationAction> _actionMappings = new()
        {
            { "openNotificationDetails", PushNotificationAction.OpenNotificationDetails },
            { "refreshNotificationsList", PushNotificationAction.RefreshNotificationsList },
            { "refreshConfiguration", PushNotificationAction.RefreshConfiguration },
            { "refreshSubscriptions", PushNotificationAction.RefreshSubscriptions }
        };

        /// <summary>
        /// Each queued send keeps its message's own type, which the messenger delivers by.
        /// </summary>
        private readonly Queue<Action> _queuedMessagesToSend = new();

        private readonly IDataSyncClient _dataSyncClient;

        public PushNotificationActionService(IPreferencesService preferencesService, IDataSyncClient dataSyncClient)
        {
            _preferencesService = preferencesService;
            _dataSyncClient = dataSyncClient;

            // This instance is registered as the recipient. The handler runs each time the
            // initialization message arrives, but after the first run the queue is usually empty.
            WeakReferenceMessenger.Default.Register<DataSyncClientInitializedMessage>(this, (r, m) =>
            {

                // Queue enumeration is first-in first-out, so queued messages replay in the order
                // they were queued. For example, RefreshOfflineNotificationsMessage still arrives
                // before RefreshInboxNotificationsListMessage.
                foreach (var send in _queuedMessagesToSend)
                {
                    send();
                }

                // The queue is cleared only after every send has run, so each queued message is
                // delivered once.
                _queuedMessagesToSend.Clear();
            });
        }

        public async Task TriggerActionAsync(PushDetails data)
        {
            if (!_actionMappings.TryGetValue(data.PushAction, out var actionType))
            {
                return;
            }

            // Only this mapped action does anything here. The three refresh names are recognised
            // but return without effect on this path.
            if (actionType == PushNotificationAction.OpenNotificationDetails)
            {
                // The id is saved before the message is sent, so a receiver of
                // PushNotificationClickedMessage can read it from preferences under
                // "pushNotificationId".
                _preferencesService.SetToDefault("pushNotificationId", data.NotificationId);
                await TrySendMessageAsync(new PushNotificationClickedMessage());
            }
        }

        public async Task RefreshNotificationsAsync()
        {
            await TrySendMessageAsync(new RefreshOfflineNotificationsMessage());
            await TrySendMessageAsync(new RefreshInboxNotificationsListMessage());
        }

        public async Task<int> GetUnreadNotificationsCountAsync()
        {
            return await _dataSyncClient.GetUnreadNotificationsCountAsIntAsync();
        }

        /// <summary>
        /// Synchronous. The refresh and pull calls below are started without awaiting, so this
        /// method returns before they finish and does not see their failures.
        /// </summary>
        public void TriggerSilentPushAction(SilentPushDetails silentPushDetails)
        {
            if (!_actionMappings.TryGetValue(silentPushDetails.ActionName, out var actionType))
            {
                return;
            }

            switch (actionType)
            {
                case PushNotificationAction.RefreshNotificationsList:
                    RefreshNotificationsAsync();
                    break;
                case PushNotificationAction.RefreshConfiguration:
                    _dataSyncClient.PullUserConfigurationAsync();
                    // This message bypasses the readiness queue and is sent right away, possibly
                    // before the configuration pull above has completed.
                    WeakReferenceMessenger.Default.Send(new RefreshConfigurationMessage());
                    break;
                case PushNotificationAction.RefreshSubscriptions:
                    _dataSyncClient.PullSubscriptionsForCurrentUserAsync();
                    break;
            }
        }

        /// <summary>
        /// Has no await, so it completes synchronously. It either sends now or captures the message
        /// in a closure to send later.
        /// </summary>
        private async Task TrySendMessageAsync<T>(T message) where T : class, IWeakReferenceMessage
        {
            if (_dataSyncClient.IsReadyForOperations())
            {
                WeakReferenceMessenger.Default.Send(message);
            }
            else
            {
                _queuedMessagesToSend.Enqueue(() => WeakReferenceMessenger.Default.Send(message));
            }
        }
    }
}
