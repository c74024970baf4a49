/*
 * Bindable view state for one notification sub-category row. The CommunityToolkit source generator
 * turns each [ObservableProperty] field into a public property that raises change notifications,
 * covering identity, display text and styling, the checked, visible and important flags, sort
 * order and the chosen sound. NotificationCategoryId is a plain auto-property and does not notify.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using DALVINOR.Inbox.Mobile.UI.Constants;
using Microsoft.Maui.Controls;

namespace DALVINOR.Inbox.Mobile.UI.Models
{
    public partial class NotificationSubCategory : ObservableObject
    {
        public string? NotificationCategoryId { get; set; }

        [ObservableProperty]
        private string _id;

        [ObservableProperty]
        private string _name;

        [ObservableProperty]
        private FontAttributes _nameFontAttributes;

        [ObservableProperty]
        private Color _titleColor;

        [ObservableProperty]
        private bool _isChecked;

        [ObservableProperty]
        private bool _isVisible;

        [ObservableProperty]
        private bool _isImportant;

        [ObservableProperty]
        private string _soundName;

        [ObservableProperty]
        private double _soundNameOpacity;

        [ObservableProperty]
        private int _orderBy;

        [ObservableProperty]
        private string _soundIcon;

        [ObservableProperty]
        private string _displayName;
    }
}
