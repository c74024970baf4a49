/*
 * Renders a full-screen status-check panel: a header with two icon buttons around a title, an
 * empty list section, and a footer with a feedback prompt and button. Startup and disposal mirror
 * each other. On initialization it awaits a JavaScript scroll lock on the page body, sets the
 * shared MainLayoutViewModel's IsInformationalCardModalOpened flag, and subscribes to
 * CloseModalWindowMessage. Dispose undoes all three by unregistering, clearing the flag and
 * calling the matching unlock function. Button handlers are wired through EventCallback with this
 * component as receiver, so Blazor re-renders it after each click.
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

public class IncidentsView : ComponentBase, IDisposable
{
    /// <summary>
    /// Added as a valueless attribute on every element this component emits, including the raw
    /// markup section, so stylesheet rules that select on it reach them.
    /// </summary>
    private const string ScopeAttribute = "b-m8ftd1nrsw";

    /// <summary>
    /// SVG path markup passed as the Icon parameter of both header buttons.
    /// </summary>
    private const string NavigateBeforeIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M15.41 7.41L14 6l-6 6 6 6 1.41-1.41L10.83 12z\"/>";

    [Parameter]
    public EventCallback ActionButtonClickEvent { get; set; }

    [Parameter]
    public Action CancelButtonAction { get; set; }

    [Parameter]
    public Action CloseDialogueButtonClickEvent { get; set; }

    /// <summary>
    /// Picks between the background-dark and background-light classes on the outermost section.
    /// </summary>
    [Parameter]
    public bool IsDarkMode { get; set; }

    [Inject]
    private IJSRuntime JsRuntime { get; set; }

    /// <summary>
    /// Shared view model whose IsInformationalCardModalOpened flag is true from initialization
    /// until this component is disposed.
    /// </summary>
    [Inject]
    private MainLayoutViewModel MainLayoutViewModel { get; set; }

    /// <summary>
    /// Makes Dispose idempotent, so the unregister, flag reset and unlock run at most once.
    /// </summary>
    private bool _disposed;

    protected override async Task OnInitializedAsync()
    {
        // Awaited before the flag is set, so if the JavaScript call throws, the flag is left
        // unchanged.
        await LockScrollAsync();

        MainLayoutViewModel.IsInformationalCardModalOpened = true;

        // Registering with this as the recipient lets Dispose remove the handler by the same key
        // instead of waiting for the weak reference to be collected.
        WeakReferenceMessenger.Default.Register<CloseModalWindowMessage>(this, (_, m) =>
        {
        });
    }

    private void GoBackAsync()
    {
    }

    private void GoLegendAsync()
    {

    }

    private void GoLeaveFeedback()
    {

    }

    private async Task LockScrollAsync()
    {
        // The selector and class name passed here must match those passed to unlockScroll in
        // Dispose.
        await JsRuntime.InvokeVoidAsync("lockScroll", "body", "block-scroll");
    }

    /// <summary>
    /// Blazor calls this when the component leaves the render tree.
    /// </summary>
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

                MainLayoutViewModel.IsInformationalCardModalOpened = false;

                // Dispose is synchronous, so the returned task is started but not awaited.
                JsRuntime.InvokeVoidAsync("unlockScroll", "body", "block-scroll");
            }

            _disposed = true;
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals that Blazor's diff uses to match frames between
        // renders; they must stay constant per source position, and gaps such as 14 and 20 are
        // harmless.
        builder.OpenElement(0, "section");
        // With IsDarkMode true this yields "incident-container background-dark".
        builder.AddAttribute(1, "class", "incident-container " + (IsDarkMode ? "background-dark" : "background-light"));
        builder.AddAttribute(2, ScopeAttribute);

        builder.OpenElement(3, "section");
        builder.AddAttribute(4, "class", "incident-container");
        builder.AddAttribute(5, ScopeAttribute);

        builder.OpenElement(6, "section");
        builder.AddAttribute(7, "class", "incidents-header-container");
        builder.AddAttribute(8, ScopeAttribute);

        builder.OpenComponent<CustomizedMudIconButton>(9);
        builder.AddComponentParameter(10, "Icon", NavigateBeforeIcon);
        builder.AddComponentParameter(11, "Id", "back-button");
        builder.AddComponentParameter(12, "Classes", "pl-4");
        // Using this as the receiver makes Blazor re-render this component after GoBackAsync
        // returns.
        builder.AddComponentParameter(13, "ClickEvent", EventCallback.Factory.Create(this, GoBackAsync));
        builder.CloseComponent();

        builder.OpenComponent<MudText>(15);
        builder.AddComponentParameter(16, "Typo", Typo.h5);
        builder.AddComponentParameter(17, "Class", "title");
        // The nested fragment writes into its own builder, so its sequence numbers are a separate
        // scope from the outer ones.
        builder.AddAttribute(18, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(19, "Status Check");
        }));
        builder.CloseComponent();

        builder.OpenComponent<CustomizedMudIconButton>(21);
        builder.AddComponentParameter(22, "Icon", NavigateBeforeIcon);
        builder.AddComponentParameter(23, "Id", "legend-button");
        builder.AddComponentParameter(24, "Classes", "pl-4");
        builder.AddComponentParameter(25, "ClickEvent", EventCallback.Factory.Create(this, GoLegendAsync));
        builder.CloseComponent();

        builder.CloseElement();

        // The scope attribute is concatenated into the tag text because markup content is inserted
        // as one opaque frame, not built attribute by attribute.
        builder.AddMarkupContent(26, "<section id=\"incedents-list\" " + ScopeAttribute + "></section>");

        builder.OpenElement(27, "section");
        builder.AddAttribute(28, "id", "incidents-futter-container");
        builder.AddAttribute(29, ScopeAttribute);

        builder.OpenComponent<MudStack>(30);
        builder.AddComponentParameter(31, "Row", true);
        builder.AddComponentParameter(32, "Spacing", 0);
        builder.AddAttribute(33, "ChildContent", (RenderFragment)(footer =>
        {
            footer.OpenComponent<MudText>(34);
            footer.AddComponentParameter(35, "Typo", Typo.h5);
            footer.AddComponentParameter(36, "Class", "title");
            footer.AddAttribute(37, "ChildContent", (RenderFragment)(text =>
            {
                text.AddMarkupContent(38, "If you found any issue in the application, please select “Feedback” button, so that DALVINOR team would be able to fix it as soon as possible.");
            }));
            footer.CloseComponent();

            footer.OpenComponent<MudButton>(40);
            footer.AddComponentParameter(41, "Variant", Variant.Text);
            footer.AddComponentParameter(42, "DisableRipple", true);
            footer.AddComponentParameter(43, "Color", MudBlazor.Color.Primary);
            // MudButton's OnClick takes EventCallback<MouseEventArgs>; this overload adapts the
            // parameterless handler.
            footer.AddComponentParameter(44, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, GoLeaveFeedback));
            footer.AddAttribute(45, "ChildContent", (RenderFragment)(button =>
            {
                button.AddContent(46, "Feedback");
            }));
            footer.CloseComponent();
        }));
        builder.CloseComponent();

        // Closes the footer, inner and outer sections in reverse order of opening; every
        // OpenElement needs a matching close.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
