/*
 * Renders the text and icon size settings page at /application-text-size. The page shows a welcome
 * card, a font size selector that does not save on its own, and a footer Save button. It keeps a
 * copy of the layout's dark mode flag and refreshes it whenever a StateHasChangedMessage arrives.
 * Saving can start from the button or from a SaveChangesBeforeLeavingMessage, and both go through
 * Save, which acts once per instance and then navigates back. Dispose removes both messenger
 * registrations.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.UI.Controls;
using DALVINOR.Inbox.Mobile.UI.Controls.ControlsGroup;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace DALVINOR.Inbox.Mobile.UI.Shared;

[Route("/application-text-size")]
public class ManageApplicationTextSize : ComponentBase, IDisposable
{
    const string APP_BAR_TEXT = "Text and icon sizes";

    /// <summary>
    /// Cached copy of the layout's dark flag, read at initialization and again on each
    /// StateHasChangedMessage, used during render to pick the slider's background class.
    /// </summary>
    private bool _activeDarkMode;
    private bool _disposed;

    [Inject]
    private IJSRuntime JSRuntime { get; set; }

    [Inject]
    private IComponentsCommunicationService ComponentsCommunicationService { get; set; }

    [Inject]
    private MainLayoutViewModel MainLayoutViewModel { get; set; }

    [Inject]
    private IPreferencesService PreferencesService { get; set; }

    private UserConfiguration _userConfiguration;

    /// <summary>
    /// Set by the first Save and never cleared in this class, so later clicks or leave messages do
    /// nothing.
    /// </summary>
    private bool _saveButtonLocked;

    protected override void OnInitialized()
    {
        _activeDarkMode = MainLayoutViewModel.UserApplicationConfiguration.IsDark;

        // WeakReferenceMessenger throws when a recipient registers twice for the same message
        // type, so registration is skipped if this instance already holds one.
        if (!WeakReferenceMessenger.Default.IsRegistered<StateHasChangedMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<StateHasChangedMessage>(this, async (r, m) =>
            {
                _activeDarkMode = MainLayoutViewModel.UserApplicationConfiguration.IsDark;
                // The message can arrive outside the renderer's context, so the rerender is
                // marshalled through InvokeAsync.
                await InvokeAsync(StateHasChanged);
            });
        }

        WeakReferenceMessenger.Default.Register<SaveChangesBeforeLeavingMessage>(this, async (r, m) =>
        {
            await Save();
        });
    }

    private async Task Save()
    {
        if (!this._saveButtonLocked)
        {
            // The Save button reads this flag as IsDisabled, so setting it disables the button on
            // the next render.
            MainLayoutViewModel.UnSavedSettingsChanges.SettingsNotChanged = true;
            this._saveButtonLocked = true;
            WeakReferenceMessenger.Default.Send(new UpdateStatusBarMessage(true));

            ComponentsCommunicationService.SaveButtonClicked();

            // Browser history navigation happens only after the save has been signalled.
            await JSRuntime.InvokeVoidAsync("history.back");
        }
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        // Once _disposed is set, repeat calls skip the unregistering.
        if (!this._disposed)
        {
            if (disposing)
            {
                WeakReferenceMessenger.Default.Unregister<StateHasChangedMessage>(this);
                WeakReferenceMessenger.Default.Unregister<SaveChangesBeforeLeavingMessage>(this);
            }

            _disposed = true;
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals so Blazor's diff can match frames across renders;
        // each element carries the same attribute as its siblings.
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "b-sa491qcazz");

        builder.OpenElement(2, "section");
        builder.AddAttribute(3, "class", "welcome-card");
        builder.AddAttribute(4, "b-sa491qcazz");
        builder.OpenComponent<WelcomeUserCard>(5);
        builder.CloseComponent();
        builder.CloseElement();

        builder.AddMarkupContent(6, "\r\n\r\n\t");

        builder.OpenElement(7, "section");
        // With dark mode off the class is "slider " with a trailing space; with it on, "slider
        // background-dark".
        builder.AddAttribute(8, "class", "slider " + (_activeDarkMode ? "background-dark" : ""));
        builder.AddAttribute(9, "b-sa491qcazz");
        builder.OpenComponent<SelectAppFontSize>(10);
        // The selector is told not to save by itself; this page's Save button signals the save
        // instead.
        builder.AddComponentParameter(11, "IsAutoSave", false);
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();

        builder.AddMarkupContent(12, "\r\n\r\n");

        builder.OpenElement(13, "section");
        builder.AddAttribute(14, "class", "save-button");
        builder.AddAttribute(15, "b-sa491qcazz");
        builder.OpenComponent<CustomizedMudFooter>(16);
        builder.AddComponentParameter(17, "ElevationLevel", 0);
        builder.AddAttribute(18, "ChildContent", (RenderFragment)(footerBuilder =>
        {
            footerBuilder.OpenComponent<CustomizedMudButton>(19);
            footerBuilder.AddComponentParameter(20, "ClickEvent", EventCallback.Factory.Create(this, new Func<Task>(Save)));
            footerBuilder.AddComponentParameter(21, "Label", "Save");
            // Stays disabled while settings are marked unchanged, including right after Save sets
            // the flag.
            footerBuilder.AddComponentParameter(22, "IsDisabled", MainLayoutViewModel.UnSavedSettingsChanges.SettingsNotChanged);
            footerBuilder.AddComponentParameter(23, "Classes", "customized-button");
            footerBuilder.AddComponentParameter(24, "Id", "save-button");
            footerBuilder.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }
}
