/*
 * Holds only parameters and keeps no state. The parent supplies the theme, the font size, an extra
 * CSS class and the actions run by the previous and next buttons.
 */
using DALVINOR.Inbox.Mobile.Core.Enums;
using Microsoft.AspNetCore.Components;

namespace DALVINOR.Inbox.Mobile.UI.Controls;

/// <summary>
/// The bottom bar of a notification's details: the previous and the next notification.
/// </summary>
public partial class PrevNextAppBar : ComponentBase
{
    private const string PrevIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M15.41 7.41L14 6l-6 6 6 6 1.41-1.41L10.83 12z\"/>";
    private const string NextIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M10 6L8.59 7.41 13.17 12l-4.58 4.59L10 18l6-6z\"/>";

    /// <summary>
    /// Empty by default rather than null.
    /// </summary>
    [Parameter]
    public string Class { get; set; } = string.Empty;

    [Parameter]
    public bool IsDarkTheme { get; set; }

    [Parameter]
    public ApplicationFontSizes FontSize { get; set; }

    /// <summary>
    /// A plain Action rather than an EventCallback, so calling it does not by itself re-render the
    /// parent.
    /// </summary>
    [Parameter]
    public Action PrevIconAction { get; set; } = null!;

    [Parameter]
    public Action NextIconAction { get; set; } = null!;
}
