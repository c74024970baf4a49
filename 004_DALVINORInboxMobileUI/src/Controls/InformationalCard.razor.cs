/*
 * Renders a modal overlay around a card holding a title, a description, an optional cancel button,
 * a primary action button and an optional close icon. User choices go back to the parent through
 * callback parameters. On initialization it awaits a JavaScript scroll lock on the page body, sets
 * MainLayoutViewModel.IsInformationalCardModalOpened, and subscribes to CloseModalWindowMessage so
 * the card can be dismissed from elsewhere. Each of the four dismissal paths (close icon, cancel
 * button, action button or the message) invokes a parent callback and then clears the shared flag.
 * Dispose unregisters the message and calls the matching unlock function.
 */
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;

namespace DALVINOR.Inbox.Mobile.UI.Controls;

public class InformationalCard : ComponentBase, IDisposable
{
    /// <summary>
    /// Added as a valueless attribute on each element emitted here so stylesheet rules that select
    /// on it apply.
    /// </summary>
    private const string ScopeAttribute = "b-its3yj8yj4";

    /// <summary>
    /// SVG path markup used as the Icon of the header close button.
    /// </summary>
    private const string CloseIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M19 6.41L17.59 5 12 10.59 6.41 5 5 6.41 10.59 12 5 17.59 6.41 19 12 13.41 17.59 19 19 17.59 13.41 12 19 6.41z\"/>";

    [Parameter]
    public string Title { get; set; }

    /// <summary>
    /// When non-null it is rendered in place of Title, and Title is ignored.
    /// </summary>
    [Parameter]
    public RenderFragment TitleTemplate { get; set; }

    [Parameter]
    public string Description { get; set; }

    [Parameter]
    public string ButtonText { get; set; }

    [Parameter]
    public EventCallback ActionButtonClickEvent { get; set; }

    [Parameter]
    public Action CancelButtonAction { get; set; }

    [Parameter]
    public Action CloseDialogueButtonClickEvent { get; set; }

    /// <summary>
    /// Shown only when IsCancelButtonVisible is true.
    /// </summary>
    [Parameter]
    public string CancelButtonText { get; set; } = "Cancel";

    [Parameter]
    public bool IsDarkMode { get; set; }

    /// <summary>
    /// Controls both whether the header close icon is drawn and which callback an incoming
    /// CloseModalWindowMessage triggers.
    /// </summary>
    [Parameter]
    public bool IsCloseButtonVisible { get; set; } = true;

    /// <summary>
    /// Defaults to false, so the cancel button is hidden unless the parent sets this.
    /// </summary>
    [Parameter]
    public bool IsCancelButtonVisible { get; set; }

    [Inject]
    private IJSRuntime JsRuntime { get; set; }

    [Inject]
    private MainLayoutViewModel MainLayoutViewModel { get; set; }

    /// <summary>
    /// Makes Dispose idempotent, so unregister and unlock run at most once.
    /// </summary>
    private bool _disposed;

    protected override async Task OnInitializedAsync()
    {
        // Awaited before the flag is set, so a failing JavaScript call leaves the flag untouched.
        await LockScrollAsync();

        MainLayoutViewModel.IsInformationalCardModalOpened = true;

        // The message body is not read; receiving any CloseModalWindowMessage on the default
        // messenger dismisses the card.
        WeakReferenceMessenger.Default.Register<CloseModalWindowMessage>(this, (_, m) =>
        {
            CloseInfoCard();
        });
    }

    /// <summary>
    /// Behaves as if the user clicked the visible dismissal control, falling back to Cancel even
    /// when the cancel button is hidden as well. For example, with IsCloseButtonVisible false and
    /// IsCancelButtonVisible false, CancelButtonAction still runs.
    /// </summary>
    private void CloseInfoCard()
    {
        if(IsCloseButtonVisible)
        {
            OnDialogueCloseClicked();
        }
        else
        {
            OnCancelClicked();
        }
    }

    /// <summary>
    /// The flag is cleared only after the parent's awaited callback completes; if that callback
    /// throws, the flag stays true.
    /// </summary>
    private async Task OnButtonClickedAsync()
    {
        await ActionButtonClickEvent.InvokeAsync();

        MainLayoutViewModel.IsInformationalCardModalOpened = false;
    }

    /// <summary>
    /// CancelButtonAction is a plain Action rather than an EventCallback, so invoking it triggers
    /// no re-render by itself; StateHasChanged requests one for this component.
    /// </summary>
    private void OnCancelClicked()
    {
        // Invoked without a null check, so the parent must supply it whenever the cancel button is
        // visible or the close button is hidden.
        CancelButtonAction.Invoke();

        MainLayoutViewModel.IsInformationalCardModalOpened = false;

        StateHasChanged();
    }

    private void OnDialogueCloseClicked()
    {
        // Invoked without a null check, so the parent must supply it whenever IsCloseButtonVisible
        // is true.
        CloseDialogueButtonClickEvent.Invoke();

        MainLayoutViewModel.IsInformationalCardModalOpened = false;

        StateHasChanged();
    }

    private async Task LockScrollAsync()
    {
        await JsRuntime.InvokeVoidAsync("lockScroll", "body", "block-scroll");
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!_disposed)
        {
            if (disposing)
            {
                WeakReferenceMessenger.Default.Unregister<CloseModalWindowMessage>(this);

                // Uses the same selector and class name as the lock call; the task is started but
                // not awaited because Dispose is synchronous.
                JsRuntime.InvokeVoidAsync("unlockScroll", "body", "block-scroll");
            }

            _disposed = true;
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        // With IsDarkMode false this yields "overlay overlay-bg-light".
        builder.AddAttribute(1, "class", "overlay " + (IsDarkMode ? "overlay-bg-dark" : "overlay-bg-light"));
        builder.AddAttribute(2, ScopeAttribute);

        builder.OpenElement(3, "section");
        builder.AddAttribute(4, "class", "info-card-container");
        builder.AddAttribute(5, ScopeAttribute);

        builder.OpenComponent<MudCard>(6);
        // In light mode an empty class string is passed, leaving the card's default styling.
        builder.AddComponentParameter(7, "Class", IsDarkMode ? "background-dark" : "");
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<MudCardHeader>(9);
            card.AddAttribute(10, "CardHeaderContent", (RenderFragment)(header =>
            {
                // Falls back to plain Title text only when no template is supplied.
                if (TitleTemplate == null)
                {
                    header.OpenComponent<MudText>(11);
                    header.AddComponentParameter(12, "Typo", Typo.h5);
                    header.AddAttribute(13, "ChildContent", (RenderFragment)(title =>
                    {
                        title.AddContent(14, Title);
                    }));
                    header.CloseComponent();
                }
                else
                {
                    header.AddContent(15, TitleTemplate);
                }
            }));
            card.AddAttribute(16, "CardHeaderActions", (RenderFragment)(actions =>
            {
                // When false the header actions fragment renders nothing.
                if (IsCloseButtonVisible)
                {
                    actions.OpenComponent<MudIconButton>(17);
                    actions.AddComponentParameter(18, "Icon", CloseIcon);
                    actions.AddComponentParameter(19, "DisableRipple", true);
                    actions.AddComponentParameter(20, "Color", MudBlazor.Color.Default);
                    actions.AddComponentParameter(21, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnDialogueCloseClicked));
                    actions.CloseComponent();
                }
            }));
            card.CloseComponent();

            card.OpenComponent<MudCardContent>(23);
            card.AddAttribute(24, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudText>(25);
                content.AddComponentParameter(26, "Typo", Typo.subtitle2);
                content.AddComponentParameter(27, "Color", MudBlazor.Color.Secondary);
                content.AddAttribute(28, "ChildContent", (RenderFragment)(description =>
                {
                    description.AddContent(29, Description);
                }));
                content.CloseComponent();
            }));
            card.CloseComponent();

            card.OpenComponent<MudCardActions>(31);
            card.AddAttribute(32, "ChildContent", (RenderFragment)(buttons =>
            {
                // Emitted before the action button, so Cancel appears first in the actions row.
                if (IsCancelButtonVisible)
                {
                    buttons.OpenComponent<MudButton>(33);
                    buttons.AddComponentParameter(34, "Variant", Variant.Text);
                    buttons.AddComponentParameter(35, "DisableRipple", true);
                    buttons.AddComponentParameter(36, "Color", MudBlazor.Color.Tertiary);
                    buttons.AddComponentParameter(37, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCancelClicked));
                    buttons.AddAttribute(38, "ChildContent", (RenderFragment)(cancel =>
                    {
                        cancel.AddContent(39, CancelButtonText);
                    }));
                    buttons.CloseComponent();
                }

                buttons.OpenComponent<MudButton>(40);
                buttons.AddComponentParameter(41, "Variant", Variant.Text);
                buttons.AddComponentParameter(42, "DisableRipple", true);
                buttons.AddComponentParameter(43, "Color", MudBlazor.Color.Primary);
                // Because OnButtonClickedAsync returns a Task, Blazor awaits it before
                // re-rendering this component.
                buttons.AddComponentParameter(44, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnButtonClickedAsync));
                buttons.AddAttribute(45, "ChildContent", (RenderFragment)(action =>
                {
                    action.AddContent(46, ButtonText);
                }));
                buttons.CloseComponent();
            }));
            card.CloseComponent();
        }));
        builder.CloseComponent();

        // Closes the inner container and then the overlay section, matching the two OpenElement
        // calls in reverse.
        builder.CloseElement();
        builder.CloseElement();
    }
}
