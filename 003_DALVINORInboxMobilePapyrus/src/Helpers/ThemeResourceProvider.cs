namespace DALVINOR.Inbox.Mobile.Papyrus.Helpers;

/// <summary>
/// Provide theme resource according to theme.
/// </summary>
public class ThemeResourceProvider : IThemeResourceProvider
{
    /// <summary>
    /// Returns null when no application or resources exist yet, so callers must handle that case.
    /// </summary>
    public ICollection<ResourceDictionary>? GetCurrentRecourceDictionalry()
        => Application.Current?.Resources?.MergedDictionaries;
}
