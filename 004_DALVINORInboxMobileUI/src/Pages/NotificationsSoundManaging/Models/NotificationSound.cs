/*
 * Holds one selectable notification sound; the toolkit's source generator turns each private field
 * into a public property that raises change notifications.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace DALVINOR.Inbox.Mobile.UI.Pages.NotificationsSoundManaging.Models
{
    public partial class NotificationSound : ObservableObject
    {
        [ObservableProperty]
        private string _id;

        [ObservableProperty]
        private bool _isChecked;

        [ObservableProperty]
        private string _soundName;

        [ObservableProperty]
        private string _imageSource;

        /// <summary>
        /// Turns hyphens into spaces, then title-cases using the current culture, so "soft-bell"
        /// becomes "Soft Bell"; it throws if SoundName is null.
        /// </summary>
        public string DisplayName => System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(SoundName.Replace('-', ' '));
    }
}
