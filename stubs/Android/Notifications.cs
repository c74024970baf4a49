// Stand-in for the Android host (Mono.Android, AndroidX.Core and ShortcutBadger): notification
// channels and the notifications posted to them, their audio attributes, and the launcher badge.
// Everything posted stays readable on the device's NotificationManager.
using Android;
using Android.Content;

namespace Android.App
{
    /// <summary>
    /// Keeps notification channels and posted notifications in one NotificationManager whose
    /// collections share a lock. Notify keeps a notification only for a channel created before it.
    /// NotificationCompat.Builder fills one Notification and hands out a copy on each Build, so
    /// setters called after a Build don't change a notification already posted.
    /// </summary>
    public enum NotificationImportance
    {
        Default = 3,
        High = 4,
    }

    public enum NotificationPriority
    {
        Default = 0,
        High = 1,
        Max = 2,
    }

    public sealed class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }

        public string Name { get; internal set; }

        public NotificationImportance Importance { get; }

        /// <summary>
        /// Null until SetSound is called, whereas Android's channel starts with the default
        /// notification sound.
        /// </summary>
        public Android.Net.Uri Sound { get; private set; }

        public Android.Media.AudioAttributes AudioAttributes { get; private set; }

        public bool ShouldVibrate { get; private set; }

        public void SetSound(Android.Net.Uri sound, Android.Media.AudioAttributes audioAttributes)
        {
            Sound = sound;
            AudioAttributes = audioAttributes;
        }

        public void EnableVibration(bool vibration) => ShouldVibrate = vibration;
    }

    /// <summary>
    /// A notification as NotificationCompat.Builder built it.
    /// </summary>
    public sealed class Notification : Java.Lang.Object
    {
        internal Notification()
        {
        }

        public string ChannelId { get; internal set; }
        public string ContentTitle { get; internal set; }
        public string ContentText { get; internal set; }
        public string BigText { get; internal set; }
        public string TickerText { get; internal set; }
        public int SmallIcon { get; internal set; }
        public int Priority { get; internal set; }
        public long When { get; internal set; }
        public int Number { get; internal set; }
        public bool AutoCancel { get; internal set; }
        public PendingIntent ContentIntent { get; internal set; }

        internal Notification Copy() => (Notification)MemberwiseClone();
    }

    /// <summary>
    /// The device's notification shade. As on Android 13 and later, a notification is shown only
    /// when the app holds POST_NOTIFICATIONS and its channel exists; a channel, once created,
    /// keeps its sound and importance.
    /// </summary>
    public sealed class NotificationManager : Java.Lang.Object
    {
        private readonly object _sync = new();
        private readonly Dictionary<string, NotificationChannel> _channels = new();
        private readonly Dictionary<int, Notification> _active = new();

        internal NotificationManager()
        {
        }

        public IList<NotificationChannel> NotificationChannels
        {
            get
            {
                lock (_sync)
                {
                    return _channels.Values.ToList();
                }
            }
        }

        /// <summary>
        /// The notifications now shown, by id.
        /// </summary>
        public IReadOnlyDictionary<int, Notification> ActiveNotifications
        {
            get
            {
                lock (_sync)
                {
                    return new Dictionary<int, Notification>(_active);
                }
            }
        }

        public NotificationChannel GetNotificationChannel(string channelId)
        {
            lock (_sync)
            {
                return _channels.GetValueOrDefault(channelId);
            }
        }

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (_sync)
            {
                if (_channels.TryGetValue(channel.Id, out var existing))
                {
                    existing.Name = channel.Name;
                    return;
                }

                _channels[channel.Id] = channel;
            }
        }

        public void Notify(int id, Notification notification)
        {
            lock (_sync)
            {
                if (!AndroidHost.Device.GrantedPermissions.Contains(Android.Manifest.Permission.PostNotifications)
                    || !_channels.ContainsKey(notification.ChannelId))
                {
                    return;
                }

                _active[id] = notification;
            }
        }

        public void CancelAll()
        {
            lock (_sync)
            {
                _active.Clear();
            }
        }
    }
}

namespace Android.Media
{
    public enum AudioUsageKind
    {
        Notification = 5,
    }

    public enum AudioContentType
    {
        Speech = 1,
    }

    public sealed class AudioAttributes : Java.Lang.Object
    {
        private AudioAttributes(AudioUsageKind usage, AudioContentType contentType)
        {
            Usage = usage;
            ContentType = contentType;
        }

        public AudioUsageKind Usage { get; }

        public AudioContentType ContentType { get; }

        public sealed class Builder : Java.Lang.Object
        {
            private AudioUsageKind _usage;
            private AudioContentType _contentType;

            public Builder SetUsage(AudioUsageKind usage)
            {
                _usage = usage;
                return this;
            }

            public Builder SetContentType(AudioContentType contentType)
            {
                _contentType = contentType;
                return this;
            }

            public AudioAttributes Build() => new(_usage, _contentType);
        }
    }
}

namespace AndroidX.Core.App
{
    public sealed class NotificationCompat
    {
        public abstract class Style : Java.Lang.Object
        {
        }

        public sealed class BigTextStyle : Style
        {
            internal string Text { get; private set; }

            public BigTextStyle BigText(string cs)
            {
                Text = cs;
                return this;
            }
        }

        public sealed class Builder : Java.Lang.Object
        {
            private readonly Android.App.Notification _notification = new();

            public Builder(Context context, string channelId)
            {
                _notification.ChannelId = channelId;
            }

            public Builder SetAutoCancel(bool autoCancel) => Set(n => n.AutoCancel = autoCancel);
            public Builder SetStyle(Style style) => Set(n => n.BigText = (style as BigTextStyle)?.Text);
            public Builder SetSmallIcon(int icon) => Set(n => n.SmallIcon = icon);
            public Builder SetPriority(int priority) => Set(n => n.Priority = priority);
            public Builder SetWhen(long when) => Set(n => n.When = when);
            public Builder SetTicker(string tickerText) => Set(n => n.TickerText = tickerText);
            public Builder SetContentTitle(string title) => Set(n => n.ContentTitle = title);
            public Builder SetContentText(string text) => Set(n => n.ContentText = text);
            public Builder SetNumber(int number) => Set(n => n.Number = number);
            public Builder SetContentIntent(Android.App.PendingIntent intent) => Set(n => n.ContentIntent = intent);

            public Android.App.Notification Build() => _notification.Copy();

            private Builder Set(Action<Android.App.Notification> set)
            {
                set(_notification);
                return this;
            }
        }
    }
}

namespace ME.Leolin.Shortcutbadger
{
    public static class ShortcutBadger
    {
        /// <summary>
        /// Shows the count on the launcher icon; the launcher keeps it across starts.
        /// </summary>
        public static bool ApplyCount(Context context, int badgeCount)
        {
            // Always returns true and stores the count on the device, whereas ShortcutBadger
            // returns false when the launcher does not support badges.
            AndroidHost.Device.BadgeCount = badgeCount;
            return true;
        }
    }
}
