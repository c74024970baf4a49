/*
 * Android Firebase messaging service that handles token refreshes and incoming push messages. A
 * new token is stored, and registration is refreshed with endless retries, only for logged-in
 * users. A data payload with exactly three keys is a silent push, which triggers an action and
 * updates the launcher badge. Any other payload is shown as a notification whose tap intent
 * carries every data entry to MainActivity. After that, receipt is logged, notifications are
 * refreshed and the badge is set.
 */
using Android.App;
using Android.Content;
using ME.Leolin.Shortcutbadger;
using Firebase.Messaging;
using Polly;
using Polly.Retry;
using System;
using System.Threading.Tasks;
using AndroidX.Core.App;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;

namespace DALVINOR.Inbox.Mobile.UI.Platforms.Android.Services
{
	[Service(Exported = true)]
	[IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
	public class PushNotificationFirebaseMessagingService : FirebaseMessagingService
	{
		private readonly IPushNotificationRegistrationService _pushNotificationRegistrationService;
		private readonly IDeviceInstallationService _deviceInstallationService;
		private readonly IPushNotificationActionService _pushNotificationActionService;
		private readonly IPreferencesService _preferencesService;
		private readonly IPushNotificationLogService _pushNotificationLogService;
		// Static so the retry callback in the field initializer can reach it. Each new service
		// instance overwrites it in the constructor.
		private static ILogger _logger;

		// Exactly three data keys mean a silent push. Any other count goes to the visible
		// notification path.
		private const int COUNT_ACTION_SILENT_NOTIFICATION = 3;

		// Only HttpRequestException and WebException are retried, every five seconds with no
		// limit. Other exceptions end the call at once.
		private readonly AsyncRetryPolicy _retryPolicy = Policy
			.Handle<System.Net.Http.HttpRequestException>()
			.Or<System.Net.WebException>()
			.WaitAndRetryForeverAsync(
				retry => TimeSpan.FromSeconds(5),
				(Exception exception, int retryCount, TimeSpan context) =>
				{
					_logger.LogError(exception, $"Error occurred trying to receive token. Retry attempt: {retryCount}", nameof(OnNewToken));
				});

		// Android creates this service itself, so dependencies are pulled from the MAUI app's
		// service provider. An unregistered service leaves its field null.
		public PushNotificationFirebaseMessagingService()
		{
			_pushNotificationRegistrationService = (IPushNotificationRegistrationService)MauiApplication.Current.Services.GetService(typeof(IPushNotificationRegistrationService));
			_deviceInstallationService = (IDeviceInstallationService)MauiApplication.Current.Services.GetService(typeof(IDeviceInstallationService));
			_pushNotificationActionService = (IPushNotificationActionService)MauiApplication.Current.Services.GetService(typeof(IPushNotificationActionService));
			_preferencesService = (IPreferencesService)MauiApplication.Current.Services.GetService(typeof(IPreferencesService));
			_logger = (ILogger)MauiApplication.Current.Services.GetService(typeof(ILogger));
			_pushNotificationLogService = (IPushNotificationLogService)MauiApplication.Current.Services.GetService(typeof(IPushNotificationLogService));
		}

		public override async void OnNewToken(string token)
		{
			// The token is stored before the login check, so it is kept even while logged out.
			_deviceInstallationService.Token = token;

			if (!_preferencesService.IsLoggedIn)
			{
				return;
			}

			await _retryPolicy.ExecuteAsync(_pushNotificationRegistrationService.RefreshRegistrationAsync);
		}

		public override async void OnMessageReceived(RemoteMessage message)
		{
			base.OnMessageReceived(message);

			if (message.Data == null)
			{
				return;
			}

			if (message.Data.Keys.Count == COUNT_ACTION_SILENT_NOTIFICATION)
			{
				ProcessSilentNotification(message);

				return;
			}

			await ProcessDataNotification(message);
		}

		private async Task ProcessDataNotification(RemoteMessage message)
		{
			var randomNumber = new Random();
			var pendingIntent = AddExtraToIntent(message);

			// The channel and notification id keys are read by indexer, so each must be
			// present in a non-silent payload.
			var channelId = message.Data["android_channel_id"];
			var notificationId = message.Data["notificationId"];

			// A missing or non-numeric badge gives 0, for example "5" gives 5 and "abc" gives 0.
			// The count sets both the notification number and the launcher badge.
			message.Data.TryGetValue("badge", out var badge);
			bool isValidCount = int.TryParse(badge, out int count);

			// An empty channel id falls back to the "click" channel.
			if (!string.IsNullOrEmpty(channelId))
			{
				SetPushNotificationAppearance(channelId, message, pendingIntent, randomNumber, isValidCount ? count : 0);
			}
			else
			{
				SetPushNotificationAppearance("click", message, pendingIntent, randomNumber, isValidCount ? count : 0);
			}

			if (!string.IsNullOrEmpty(notificationId))
			{
				// The receipt is logged only when the payload names a notification id, and this
				// happens after the notification is shown.
				await _pushNotificationLogService.UpdateLogReceivePushNotificationAsync(notificationId);
			}

			await _pushNotificationActionService.RefreshNotificationsAsync();

			MainThread.BeginInvokeOnMainThread(() =>
			{
				// The badge is updated last, on the main thread, after notifications have been
				// refreshed.
				ShortcutBadger.ApplyCount(ApplicationContext, isValidCount ? count : 0);
			});
		}

		// The "action" key sets ActionName. Every other key's value except "badge" is written to
		// InstallationId, and the last one enumerated is kept.
		private void ProcessSilentNotification(RemoteMessage message)
		{
			SilentPushDetails silentPushDetails = new SilentPushDetails();

			foreach (var key in message.Data.Keys)
			{
				if (key == "action")
				{
					silentPushDetails.ActionName = message.Data[key];
				}
				else if (key != "badge")
				{
					silentPushDetails.InstallationId = message.Data[key];
				}
			}

			// The silent action is triggered before the badge is read.
			_pushNotificationActionService.TriggerSilentPushAction(silentPushDetails);

			// This is read by indexer, so a silent payload must include "badge" as one of its
			// three keys.
			bool isValidCount = int.TryParse(message.Data["badge"], out int count);

			MainThread.BeginInvokeOnMainThread(() =>
			{
				ShortcutBadger.ApplyCount(ApplicationContext, isValidCount ? count : 0);
			});
		}

		private void SetPushNotificationAppearance(string channelId, RemoteMessage message, PendingIntent pendingIntent, Random randomNumber, int count)
		{
			var notificationBuilder = new NotificationCompat.Builder(this, channelId);

			var notificationManager = (NotificationManager)GetSystemService(NotificationService);

			string title = string.Empty;
			string body = string.Empty;

			// The message's notification part wins. Only messages without one read the "title" and
			// "body" data keys.
			if (message.GetNotification() is { } notification)
			{
				title = notification.Title;
				body = notification.Body;
			}
			else
			{
				title = message.Data["title"];
				body = message.Data["body"];
			}

			// Auto-cancel removes the notification when tapped, and the big text style shows the
			// full body when expanded.
			notificationBuilder.SetAutoCancel(true)
				.SetStyle(new NotificationCompat.BigTextStyle()
				.BigText(body))
				.SetSmallIcon(Resource.Mipmap.appiconfcm)
				.SetPriority((int)NotificationPriority.Max)
				.SetWhen(message.SentTime)
				.SetTicker(title)
				.SetContentTitle(title)
				.SetContentText(body)
				.SetNumber(count);

			notificationBuilder.SetContentIntent(pendingIntent);

			// A random id from 1 to int.MaxValue - 1 lets each notification be posted separately
			// instead of replacing an earlier one. Nothing is posted if the notification manager
			// is null.
			notificationManager?.Notify(randomNumber.Next(minValue: 1, maxValue: int.MaxValue), notificationBuilder.Build());
		}

		private PendingIntent AddExtraToIntent(RemoteMessage message)
		{
			var intent = new Intent(this, typeof(MainActivity));

			// Each data key and value becomes an intent extra, so MainActivity receives the whole
			// payload when the notification is tapped.
			foreach (var key in message.Data.Keys)
			{
				var value = message.Data[key];

				intent.PutExtra(key, value);
			}

			var randomNumberRequestCode = new Random();
			// A random request code keeps pending intents with different extras from being treated
			// as the same one.
			var pendingIntent = PendingIntent.GetActivity(this, randomNumberRequestCode.Next(1, int.MaxValue), intent, PendingIntentFlags.Immutable);
			return pendingIntent;
		}
	}
}
