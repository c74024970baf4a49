/*
 * Keeps an app-wide theme and font size in step with UserConfigurationUpdatedMessage broadcasts.
 * Initialize must be called to create Default, which is null until then. Each instance registers
 * itself with the weak reference messenger when constructed. Receive copies both values through
 * SetProperty, which raises change notifications only when a value differs.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Core.Messages;

namespace DALVINOR.Inbox.Mobile.UI.Helpers;

public class UserAppConfiguration : ObservableObject, IRecipient<UserConfigurationUpdatedMessage>
{
    public static UserAppConfiguration Default { get; protected set; } = null;
    
    private ApplicationTheme _theme;
    public ApplicationTheme Theme
    {
        get => _theme;
        protected set => SetProperty(ref _theme, value);
    }
    
    private ApplicationFontSizes _fontSize;
    public ApplicationFontSizes FontSize
    {
        get => _fontSize;
        protected set => SetProperty(ref _fontSize, value);
    }

    public UserAppConfiguration()
    {
        WeakReferenceMessenger.Default.Register(this);
    }

    public static void Initialize()
    {
        Default = new UserAppConfiguration();
    }

    public void Receive(UserConfigurationUpdatedMessage message)
    {
        var newConfig = message.Configuration;
        
        Theme = newConfig.Theme;
        FontSize = newConfig.FontSize;
    }
}
