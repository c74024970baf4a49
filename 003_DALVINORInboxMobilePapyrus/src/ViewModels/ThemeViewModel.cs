/*
 * Keeps the app's current theme values as observable properties that views can bind to: colors,
 * icon image names, font sizes and bar heights. They are refreshed whenever the user's theme or
 * font-size setting changes. The constructor stores a resource provider, subscribes to the change
 * events on UserConfig.Default and applies both current settings at once. On a theme change, Auto
 * is first resolved to Light or Dark. Each color is then looked up by key in the provider's first
 * resource dictionary, and each icon is set to a fixed name for that theme. On a font-size change,
 * one of three fixed size sets is applied.
 */
using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Papyrus.Helpers;
using CommunityToolkit.Mvvm.ComponentModel;


namespace DALVINOR.Inbox.Mobile.Papyrus.ViewModels;

public partial class ThemeViewModel : ObservableObject
{
    /// <summary>
    /// Static, so every instance shares it and each new construction replaces it; GetColor always
    /// reads through the most recently stored provider.
    /// </summary>
    private static IThemeResourceProvider? _resourceProvider;
    /// <summary>
    /// Re-evaluated on every access, and only the first dictionary the provider returns is
    /// searched. If no provider has been stored, this yields null.
    /// </summary>
    private static ResourceDictionary? ResourceDictionary => _resourceProvider?.GetCurrentRecourceDictionalry().FirstOrDefault();

    /// <summary>
    /// Shared instance filled by Initialize. The protected setter lets derived classes assign it
    /// too.
    /// </summary>
    public static ThemeViewModel? Default { get; protected set;}

    #region Colors

    /// <summary>
    /// Each field gets a generated public property (for example PrimaryBackgroundColor) that raises
    /// PropertyChanged when its value changes. The colors receive values only in OnLightThemeSet
    /// and OnDarkThemeSet.
    /// </summary>
    [ObservableProperty]
    private Color _primaryBackgroundColor;
    [ObservableProperty]
    private Color _secondaryBackgroundColor;
    [ObservableProperty]
    private Color _tertiaryBackgroundColor;
    [ObservableProperty]
    private Color _primaryTextColor;
    [ObservableProperty]
    private Color _secondaryTextColor;
    [ObservableProperty]
    private Color _tertiaryTextColor;
    [ObservableProperty]
    private Color _noResultsTextColor;
    [ObservableProperty]
    private Color _mainInteractionColor;
    [ObservableProperty]
    private Color _primarySelectionColor;
    [ObservableProperty]
    private Color _secondarySelectionColor;
    [ObservableProperty]
    private Color _checkboxFillColor;
    [ObservableProperty]
    private Color _checkboxOutlineColor;
    [ObservableProperty]
    private Color _downloadingIndicatorPrimaryColor;
    [ObservableProperty]
    private Color _downloadingIndicatorSecondaryColor;
    [ObservableProperty]
    private Color _textHighlightColor;
    [ObservableProperty]
    private Color _borderStrokeOutlineColor;
    [ObservableProperty]
    private Color _navigationBarBackgroundColor;
    [ObservableProperty]
    private Color _titleBarBackgroundColor;
    [ObservableProperty]
    private Color _folderTitleColor;
    [ObservableProperty]
    private Color _positiveSnackbarColor;
    [ObservableProperty]
    private Color _negativeSnackbarColor;
    [ObservableProperty]
    private Color _snackbarTextColor;
    [ObservableProperty]
    private Color _textMaskColor;
    [ObservableProperty]
    private Color _activeBorderColor;
    [ObservableProperty]
    private Color _cursorColor;
    [ObservableProperty]
    private Color _secondaryColor;
    [ObservableProperty]
    private Color _statusInfoColor;
    [ObservableProperty]
    private Color _statusWarningColor;

    #endregion Colors

    #region Icons

    [ObservableProperty]
    private string _closeButtonIcon;
    /// <summary>
    /// CloseIconLight and CloseIconDark start with fixed names and are not reassigned by the theme
    /// methods, unlike CloseButtonIcon, which switches with the theme.
    /// </summary>
    [ObservableProperty]
    private string _closeIconLight = "close_white";
    [ObservableProperty]
    private string _closeIconDark = "close_dark";
    [ObservableProperty]
    private string _folderIcon;
    [ObservableProperty]
    private string _favoriteIcon;
    [ObservableProperty]
    private string _filledFavoriteIcon;
    [ObservableProperty]
    private string _searchIcon;
    [ObservableProperty]
    private string _sortButtonIcon;
    [ObservableProperty]
    private string _highlightedSortButtonIcon;
    [ObservableProperty]
    private string _moreButtonIcon;
    [ObservableProperty]
    private string _backButtonIcon;
    [ObservableProperty]
    private string _clockIcon;
    [ObservableProperty]
    private string _unselectButtonIcon;
    [ObservableProperty]
    private string _addToFavoriteButtonIcon;
    [ObservableProperty]
    private string _removeFromFavoriteButtonIcon;
    [ObservableProperty]
    private string _navigateButtonIcon;
    [ObservableProperty]
    private string _clearButtonIcon;
    [ObservableProperty]
    private string _incidentInfoIcon;
    [ObservableProperty]
    private string _incidentWarningIcon;
    [ObservableProperty]
    private string _helpIcon;

    #endregion Icons

    #region Font Sizes

    /// <summary>
    /// This region also holds the bar heights and navigation button size, which the font-size
    /// methods set together with the fonts.
    /// </summary>
    [ObservableProperty]
    private double _tiniestFontSize;
    [ObservableProperty]
    private double _tinyFontSize;
    [ObservableProperty]
    private double _smallFontSize;
    [ObservableProperty]
    private double _mediumFontSize;
    [ObservableProperty]
    private double _largeFontSize;
    [ObservableProperty]
    private double _extraLargeFontSize;
    [ObservableProperty]
    private double _navigationBarHeight;
    [ObservableProperty]
    private double _selectionBarHeight;
    [ObservableProperty]
    private double _navigationButtonSize;

    #endregion Font Sizes

    public ThemeViewModel(IThemeResourceProvider provider)
    {
        // Must be stored before the theme is applied below, because GetColor reaches the resource
        // dictionary through this field.
        _resourceProvider = provider;
        // The handlers are attached before the initial apply, so a later change to either setting
        // refreshes these properties.
        UserConfig.Default.AppThemeChanged += OnAppThemeChanged;
        UserConfig.Default.AppFontSizeChanged += OnAppFontSizeChanged;
        // Applies the current settings immediately, so bindings see real values instead of
        // defaults before any change event fires.
        OnAppThemeChanged();
        OnAppFontSizeChanged(UserConfig.Default.FontSize);
    }

    public static void Initialize(IThemeResourceProvider provider)
    {
        // Only the first call creates the instance; a later call returns here even if it passes a
        // different provider.
        if (Default is not null)
        {
            return;
        }

        Default = new ThemeViewModel(provider);
    }

    /// <summary>
    /// Turns the user's choice into a concrete Light or Dark value. For Auto, the device's theme
    /// (Application.Current.RequestedTheme) decides: only Dark gives Dark; Light and Unspecified
    /// both give Light. This needs Application.Current to exist. Unknown enum values throw.
    /// </summary>
    public static AppTheme GetActualAppTheme() =>
        UserConfig.Default.Theme switch
        {
            ApplicationTheme.Auto => Application.Current!.RequestedTheme switch
            {
                AppTheme.Dark => AppTheme.Dark,
                _ => AppTheme.Light
            },
            ApplicationTheme.Light => AppTheme.Light,
            ApplicationTheme.Dark => AppTheme.Dark,
            _ => throw new NotImplementedException("Unknown app theme")
        };

    /// <summary>
    /// A missing key gives white (RGB 255, 255, 255). If the key exists but holds something other
    /// than a Color, the `as` cast returns null. The lookup relies on the provider having been
    /// stored and returning at least one dictionary.
    /// </summary>
    private static Color GetColor(string key)
    {
        return ResourceDictionary.TryGetValue(key, out var value)
            ? value as Color
            : Color.FromRgb(255, 255, 255);
    }

    /// <summary>
    /// Event adapter that ignores the theme in the event arguments. The parameterless overload
    /// reads the setting again through GetActualAppTheme, which also resolves Auto.
    /// </summary>
    private void OnAppThemeChanged(object? sender, ApplicationTheme theme)
    {
        OnAppThemeChanged();
    }

    /// <summary>
    /// Event adapter that passes the new size from the event arguments straight to the overload
    /// that applies it.
    /// </summary>
    private void OnAppFontSizeChanged(object? sender, ApplicationFontSizes fontSize)
    {
        OnAppFontSizeChanged(fontSize);
    }

    /// <summary>
    /// No default case is needed here: GetActualAppTheme only returns Light or Dark, or throws
    /// first.
    /// </summary>
    private void OnAppThemeChanged()
    {
        switch (GetActualAppTheme())
        {
            case AppTheme.Light:
                OnLightThemeSet();
                break;
            case AppTheme.Dark:
                OnDarkThemeSet();
                break;
        }
    }

    /// <summary>
    /// An unrecognized size throws NotImplementedException, which also escapes from the constructor
    /// when the stored setting is unknown.
    /// </summary>
    private void OnAppFontSizeChanged(ApplicationFontSizes fontSize)
    {
        switch (fontSize)
        {
            // Small, Medium and Large map one-to-one onto the three fixed size sets below.
            case ApplicationFontSizes.Small:
                OnSmallFontSizeSet();
                break;
            case ApplicationFontSizes.Medium:
                OnMediumFontSizeSet();
                break;
            case ApplicationFontSizes.Large:
                OnLargeFontSizeSet();
                break;
            default:
                throw new NotImplementedException("Unknown app font size");
        }
    }

    /// <summary>
    /// Several properties share one key here: all three backgrounds and the title bar use
    /// "Primary", and both selection colors use "Selection". Changing a shared resource therefore
    /// changes each of them.
    /// </summary>
    private void OnLightThemeSet()
    {
        PrimaryBackgroundColor = GetColor("Primary");
        SecondaryBackgroundColor = GetColor("Primary");
        TertiaryBackgroundColor = GetColor("Primary");
        PrimaryTextColor = GetColor("TextPrimary");
        SecondaryTextColor = GetColor("TextSecondary");
        TertiaryTextColor = GetColor("TextTertiary");
        NoResultsTextColor = GetColor("TextPrimary");
        MainInteractionColor = GetColor("MainInteraction");
        PrimarySelectionColor = GetColor("Selection");
        SecondarySelectionColor = GetColor("Selection");
        CheckboxFillColor = GetColor("MainInteraction");
        CheckboxOutlineColor = GetColor("TextTertiary");
        DownloadingIndicatorPrimaryColor = GetColor("MainInteraction");
        DownloadingIndicatorSecondaryColor = GetColor("TextMask");
        TextHighlightColor = GetColor("TextHighlight");
        BorderStrokeOutlineColor = GetColor("BorderStrokeOutline");
        NavigationBarBackgroundColor = GetColor("Bold");
        TitleBarBackgroundColor = GetColor("Primary");
        FolderTitleColor = GetColor("TextSecondary");
        PositiveSnackbarColor = GetColor("PositiveSnackbarBackground");
        NegativeSnackbarColor = GetColor("NegativeSnackbarBackground");
        SnackbarTextColor = GetColor("TextSecondary");
        TextMaskColor = GetColor("TextMask");
        // The light theme takes ActiveBorderColor and StatusInfoColor from the key
        // "MenuItemSelectionDark", so editing that resource affects both themes.
        ActiveBorderColor = GetColor("MenuItemSelectionDark");
        CursorColor = GetColor("TextMask");
        SecondaryColor = GetColor("BackgroundSecondary");
        StatusInfoColor = GetColor("MenuItemSelectionDark");
        StatusWarningColor = GetColor("TextStatusWarningLight");
        // Icon values are image names and are not looked up in the resource dictionary. Each one
        // pairs with a "_dark" name in OnDarkThemeSet.
        CloseButtonIcon = "cross_light";
        FolderIcon = "folder_light";
        FavoriteIcon = "favorite_light";
        FilledFavoriteIcon = "favorite_filled_light";
        SearchIcon = "search_light";
        SortButtonIcon = "sort_light";
        HighlightedSortButtonIcon = "sort_highlighted_light";
        MoreButtonIcon = "more_light";
        BackButtonIcon = "back_light";
        ClockIcon = "clock_light";
        UnselectButtonIcon = "unselect_light";
        AddToFavoriteButtonIcon = "favorite_plus_alt_light";
        RemoveFromFavoriteButtonIcon = "favorite_minus_alt_light";
        NavigateButtonIcon = "navigate_light";
        ClearButtonIcon = "clear_light";
        // The info and warning icons swap between themes: light uses "warning_light" for info and
        // "warning_dark" for warning, and dark uses the reverse.
        IncidentInfoIcon = "warning_light";
        IncidentWarningIcon = "warning_dark";
        // The help icon is the only name here without a "_light" suffix; its dark counterpart is
        // "help_icon_dark".
        HelpIcon = "help";
    }

    /// <summary>
    /// Mirrors OnLightThemeSet property by property, but the backgrounds now come from three
    /// separate keys. PrimaryTextColor and FolderTitleColor use "Primary", the key that serves as
    /// the background in the light theme.
    /// </summary>
    private void OnDarkThemeSet()
    {
        PrimaryBackgroundColor = GetColor("PrimaryDark");
        SecondaryBackgroundColor = GetColor("BoldDark");
        TertiaryBackgroundColor = GetColor("ManageableItemDarkBackground");
        PrimaryTextColor = GetColor("Primary");
        SecondaryTextColor = GetColor("TextMenuItemDark");
        TertiaryTextColor = GetColor("TextMenuTitleDark");
        NoResultsTextColor = GetColor("TextMenuItemDark");
        MainInteractionColor = GetColor("MainInteractionDark");
        PrimarySelectionColor = GetColor("SelectionDark");
        SecondarySelectionColor = GetColor("MenuItemSelectionDark");
        CheckboxFillColor = GetColor("MainInteractionDark");
        CheckboxOutlineColor = GetColor("TextMenuTitleDark");
        DownloadingIndicatorPrimaryColor = GetColor("MainInteractionDark");
        DownloadingIndicatorSecondaryColor = GetColor("TextMaskDark");
        TextHighlightColor = GetColor("TextHighlightDark");
        BorderStrokeOutlineColor = GetColor("BorderStrokeOutlineDark");
        NavigationBarBackgroundColor = GetColor("BoldDark");
        TitleBarBackgroundColor = GetColor("BackgroundSecondaryDark");
        FolderTitleColor = GetColor("Primary");
        PositiveSnackbarColor = GetColor("PositiveSnackbarBackgroundDark");
        NegativeSnackbarColor = GetColor("NegativeSnackbarBackgroundDark");
        // SnackbarTextColor uses "TextSecondary" in both themes, unlike most dark colors, which
        // read a separate key.
        SnackbarTextColor = GetColor("TextSecondary");
        TextMaskColor = GetColor("TextMaskDark");
        ActiveBorderColor = GetColor("MainInteractionDark");
        CursorColor = GetColor("Primary");
        SecondaryColor = GetColor("ManageableItemDarkBackground");
        // StatusInfoColor and ActiveBorderColor both follow "MainInteractionDark" here, the same
        // key as MainInteractionColor and CheckboxFillColor.
        StatusInfoColor = GetColor("MainInteractionDark");
        StatusWarningColor = GetColor("TextStatusWarningDark");
        CloseButtonIcon = "cross_dark";
        FolderIcon = "folder_dark";
        FavoriteIcon = "favorite_dark";
        FilledFavoriteIcon = "favorite_filled_dark";
        SearchIcon = "search_dark";
        SortButtonIcon = "sort_dark";
        HighlightedSortButtonIcon = "sort_highlighted_dark";
        MoreButtonIcon = "more_dark";
        BackButtonIcon = "back_dark";
        ClockIcon = "clock_dark";
        UnselectButtonIcon = "unselect_dark";
        AddToFavoriteButtonIcon = "favorite_plus_alt_dark";
        RemoveFromFavoriteButtonIcon = "favorite_minus_alt_dark";
        NavigateButtonIcon = "navigate_dark";
        ClearButtonIcon = "clear_dark";
        IncidentInfoIcon = "warning_dark";
        IncidentWarningIcon = "warning_light";
        HelpIcon = "help_icon_dark";
    }

    /// <summary>
    /// Each step from Small to Medium to Large adds 2 to every font size and to the navigation
    /// button size. For example, TiniestFontSize goes 8, 10, 12 and ExtraLargeFontSize goes 18, 20,
    /// 22.
    /// </summary>
    private void OnSmallFontSizeSet()
    {
        TiniestFontSize = 8;
        TinyFontSize = 10;
        SmallFontSize = 12;
        MediumFontSize = 14;
        LargeFontSize = 16;
        ExtraLargeFontSize = 18;
        NavigationButtonSize = 22;
        // Both bar heights always match each other: 52 here, 64 for Medium and 72 for Large.
        NavigationBarHeight = 52;
        SelectionBarHeight = 52;
    }

    private void OnMediumFontSizeSet()
    {
        TiniestFontSize = 10;
        TinyFontSize = 12;
        SmallFontSize = 14;
        MediumFontSize = 16;
        LargeFontSize = 18;
        ExtraLargeFontSize = 20;
        // The medium set of sizes; it is 2 larger than Small in every font size and in
        // NavigationButtonSize.
        NavigationButtonSize = 24;
        NavigationBarHeight = 64;
        SelectionBarHeight = 64;
    }

    private void OnLargeFontSizeSet()
    {
        TiniestFontSize = 12;
        TinyFontSize = 14;
        SmallFontSize = 16;
        MediumFontSize = 18;
        LargeFontSize = 20;
        ExtraLargeFontSize = 22;
        // The largest button size, 26, is 4 above the small set's 22, in step with the fonts.
        NavigationButtonSize = 26;
        NavigationBarHeight = 72;
        SelectionBarHeight = 72;
    }
}
