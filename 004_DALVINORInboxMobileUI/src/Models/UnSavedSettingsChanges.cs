/*
 * Observable flags: SettingsNotChanged starts true and IsBlazorPage starts false, and both notify
 * on change.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace DALVINOR.Inbox.Mobile.UI.Models
{
    public partial class UnSavedSettingsChanges : ObservableObject
    {
        [ObservableProperty]
        private bool _settingsNotChanged = true;

        [ObservableProperty]
        private bool _isBlazorPage;
    }
}
