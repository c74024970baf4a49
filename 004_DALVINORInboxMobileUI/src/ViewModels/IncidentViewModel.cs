/*
 * Converts one incident's raw fields into display-ready properties for a list row. The constructor
 * stores the text fields, formats the opening time into a string and then applies a
 * severity-specific badge background, icon, label colour and label text. Priority is stored
 * privately and only changes the Warning icon.
 */
using DALVINOR.Inbox.Mobile.Infrastructure.ServiceMonitor;
using DALVINOR.Inbox.Mobile.Papyrus.ViewModels;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Utilities;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Maui.Graphics;
using System;
using System.Diagnostics.CodeAnalysis;

namespace DALVINOR.Inbox.Mobile.UI.ViewModels
{
    public partial class IncidentViewModel : ObservableObject
    {
        /// <summary>
        /// Not observable; it exists only so SetWarningAppearance can pick an icon, and it must be
        /// assigned before the appearance is set.
        /// </summary>
        private int _priority;

        [ObservableProperty]
        private string _name;

        [ObservableProperty]
        private string _message;

        [ObservableProperty]
        private Severity _severity;

        /// <summary>
        /// Holds the text produced by DateTimeUtilities.GetTimeWhenOpened rather than the raw
        /// timestamp.
        /// </summary>
        [ObservableProperty]
        private string _whenOpened;

        [ObservableProperty]
        private Microsoft.Maui.Graphics.Color _badgeBackgroundColor;

        [ObservableProperty]
        private string _badgeIconSource;

        [ObservableProperty]
        private Microsoft.Maui.Graphics.Color _badgeLabelColor;

        [ObservableProperty]
        private string _badgeLabelText;

        public ThemeViewModel ThemeViewModel => ThemeViewModel.Default;

        public IncidentViewModel(string name, string message, Severity severity, int priority, DateTimeOffset whenOpened)
        {
            Name = name;
            Message = message;
            Severity = severity;
            _priority = priority;

            // The appearance is applied last because the Warning branch reads _priority, which was
            // assigned just above.
            WhenOpened = DateTimeUtilities.GetTimeWhenOpened(whenOpened);

            SetAppearanceBasedOnSeverity(severity);
        }

        private void SetAppearanceBasedOnSeverity(Severity severity)
        {
            // Any Severity value other than these three leaves every badge property at its
            // default.
            switch (severity)
            {
                case Severity.Info:
                    SetInfoAppearance();
                    break;
                case Severity.Critical:
                    SetCriticalAppearance();
                    break;
                case Severity.Warning:
                    SetWarningAppearance();
                    break;
            }
        }

        private void SetInfoAppearance()
        {
            BadgeBackgroundColor = Microsoft.Maui.Graphics.Color.FromArgb("#75BEF8");
            BadgeIconSource = "info_categories_light";
            // The label colour comes from the shared theme, while the background is a fixed
            // colour.
            BadgeLabelColor = ThemeViewModel.StatusInfoColor;
            BadgeLabelText = "Info";
        }

        private void SetCriticalAppearance()
        {
            BadgeBackgroundColor = Microsoft.Maui.Graphics.Color.FromArgb("#CF392E");
            BadgeIconSource = "status_critical";
            // Critical uses the same fixed red for the badge background and the label.
            BadgeLabelColor = Microsoft.Maui.Graphics.Color.FromArgb("#CF392E");
            BadgeLabelText = "Critical";
        }

        private void SetWarningAppearance()
        {
            // A priority of exactly 0 gets the delay icon; any other value, including a negative
            // one, gets the alert icon.
            if (_priority == 0)
            {
                BadgeIconSource = "status_delay_no_fill";
            }
            else
            {
                BadgeIconSource = "status_alert";
            }
            BadgeBackgroundColor = Microsoft.Maui.Graphics.Color.FromArgb("#FCCC55");
            BadgeLabelColor = ThemeViewModel.StatusWarningColor;
            BadgeLabelText = "Warning";
        }
    }
}
