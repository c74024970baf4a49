/*
 * Keeps the app-wide theme and font size in step with configuration messages and raises change
 * events for them. Initialize must run before Default is read, since Default stays null until
 * then. The constructor registers the instance with the weak-reference messenger, which then calls
 * Receive for each UserConfigurationUpdatedMessage.
 */
using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Core.Models;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DALVINOR.Inbox.Mobile.Papyrus.Helpers;

public class UserConfig : ObservableObject, IRecipient<UserConfigurationUpdatedMessage>
{
    private ApplicationTheme _theme;
    private ApplicationFontSizes _fontSize;
    
    public static UserConfig Default { get; protected set; } = null!;
    
    public ApplicationTheme Theme { get => _theme; protected set => SetProperty(ref _theme, value); }
    public ApplicationFontSizes FontSize { get => _fontSize; protected set => SetProperty(ref _fontSize, value); }

    public event Action<UserConfiguration> OnUserConfigurationChanged;
    
    public event EventHandler<ApplicationTheme> AppThemeChanged;
    public event EventHandler<ApplicationFontSizes> AppFontSizeChanged;

    public UserConfig()
    {
        WeakReferenceMessenger.Default.Register<UserConfigurationUpdatedMessage>(this);
    }

    public static void Initialize()
    {
        Default = new UserConfig();
    }
    
    public void Receive(UserConfigurationUpdatedMessage message)
    {
        var newConfig = message.Configuration;

        // SetProperty raises PropertyChanged before the specific event fires, and neither fires
        // when the value is unchanged.
        if (Theme != newConfig.Theme)
        {
            Theme = newConfig.Theme;
            AppThemeChanged?.Invoke(this, Theme);
        }

        if (FontSize != newConfig.FontSize)
        {
            FontSize = newConfig.FontSize;
            AppFontSizeChanged?.Invoke(this, FontSize);
        }

        // Fires on every message, even when neither value changed.
        OnUserConfigurationChanged?.Invoke(message.Configuration);
    }
}
