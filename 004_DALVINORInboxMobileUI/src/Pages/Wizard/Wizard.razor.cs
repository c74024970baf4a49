/*
 * Hosts the four-step first-run setup: a clickable step bar, the content for the active step and a
 * footer with Continue and Skip buttons. The active step comes from the route. The button label
 * and skip visibility live on WizardViewModel, and the page name lives on MainLayoutViewModel.
 * Forward moves go through the GoTo methods, which update those view models and then navigate.
 * Back presses arrive as a messenger message, move CurrentPageName back one step and call
 * history.back. Theme and font-size changes arrive as StateHasChangedMessage and trigger a
 * re-render.
 */
using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.UI.Constants;
using DALVINOR.Inbox.Mobile.UI.Controls;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using Size = MudBlazor.Size;
using Color = MudBlazor.Color;
using System;
using System.Threading.Tasks;

namespace DALVINOR.Inbox.Mobile.UI.Pages.Wizard;
/// <summary>
/// The step segment is optional and must be an integer. A URL like /wizard/3 sets ActiveWizardStep
/// to 3, and /wizard leaves it null until OnInitialized sets it to 1.
/// </summary>
[Route("/wizard/{ActiveWizardStep:int?}")]
public class Wizard : ComponentBase, IDisposable
{
    [Inject] IJSRuntime JSRuntime { get; set; }
    [Parameter] public int? ActiveWizardStep { get; set; }
    [Inject] private NavigationManager NavigationManager { get; set; }
    [Inject] WizardViewModel ViewModel { get; set; }
    [Inject] MainLayoutViewModel MainLayoutViewModel { get; set; }
    /// <summary>
    /// Cached from the user configuration so the step bar can choose dark or light classes without
    /// reading the view model while it renders.
    /// </summary>
    private bool _activeDarkMode;
    private Size _chipSize;
    private bool _disposed = false;
    private const string CONTINUE_BUTTON_TEXT = "Continue";
    private const string FINISH_BUTTON_TEXT = "Finish setup";

    protected override void OnInitialized()
    {
        ViewModel.SetUserConfigurationFromPreferences();
        _activeDarkMode = MainLayoutViewModel.UserApplicationConfiguration.IsDark;

        // Handlers on the shared default messenger run outside the renderer's event flow, so the
        // re-render goes through InvokeAsync. The dark flag and chip size are refreshed first so
        // the new render uses them.
        WeakReferenceMessenger.Default.Register<StateHasChangedMessage>(this, async (r, m) =>
        {
            _activeDarkMode = MainLayoutViewModel.UserApplicationConfiguration.IsDark;
            SetMudChipSize();
            await InvokeAsync(StateHasChanged);
        });

        // Back presses come in as a message rather than a DOM event. Each one moves
        // CurrentPageName back one step and then goes back in browser history.
        WeakReferenceMessenger.Default.Register<BlazorPageBackButtonPressedMessage>(this, async (r, m) =>
        {
            await HandleBackButtonPressed();
        });

        // A missing route value means the first step, so OnContinue and the step bar treat /wizard
        // as step 1.
        ActiveWizardStep ??= 1;
        ViewModel.IsSkipButtonVisible = true;
        SetCurrentPageWizardWelcome();

        // Step 4 also needs the Finish setup label, a hidden Skip button and its own page name. It
        // therefore reuses GoToAuthenticationSettingsView, which also navigates to that step's
        // route.
        if (ActiveWizardStep == 4)
        {
            GoToAuthenticationSettingsView();
        }

        SetMudChipSize();
        StateHasChanged();
    }
    /// <summary>
    /// Maps the app font size to an avatar size: Small to Small, Large to Large, and any other
    /// value to Medium.
    /// </summary>
    private void SetMudChipSize()
    {
        var activeApplicationFontSize = MainLayoutViewModel.UserApplicationConfiguration.FontSize;
        switch (activeApplicationFontSize)
        {
            case ApplicationFontSizes.Small:
                _chipSize = Size.Small;
                break;
            case ApplicationFontSizes.Large:
                _chipSize = Size.Large;
                break;
            default:
                _chipSize = Size.Medium;
                break;
        }
    }
    /// <summary>
    /// Advances one step per press: 1 goes to preferences, 2 to notifications, 3 to authentication,
    /// and 4 leaves for the dashboard. Any other value, such as 5 taken from the URL, makes
    /// Continue do nothing.
    /// </summary>
    private void OnContinue()
    {
        switch (ActiveWizardStep)
        {
            case 1:
                GoToPreferencesView();
                break;
            case 2:
                GoToNotificationsSettingsView();
                break;
            case 3:
                GoToAuthenticationSettingsView();
                break;
            case 4:
                GoToDashboard();
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Used both by Continue on the last step and by Skip setup. It updates the layout state and
    /// sends the status bar message before navigating; because replace is false, the navigation
    /// adds a history entry.
    /// </summary>
    private void GoToDashboard()
    {
        MainLayoutViewModel.ExpandNavMenu(false, false);
        MainLayoutViewModel.CurrentPageName = "Dashboard";
        WeakReferenceMessenger.Default.Send(new UpdateStatusBarMessage(true));
        NavigationManager.NavigateTo("/dashboard", forceLoad: false, replace: false);
    }
    /// <summary>
    /// Each forward GoTo method sets the footer state for its target step before navigating. It
    /// then records the page name that HandleBackButtonPressed reads later.
    /// </summary>
    private void GoToWelcomeView()
    {
        ViewModel.ContinueButtonText = CONTINUE_BUTTON_TEXT;
        ViewModel.IsSkipButtonVisible = true;
        NavigationManager.NavigateTo(ApplicationRoutes.WIZARD_WELCOME, forceLoad: false, replace: false);
        SetCurrentPageWizardWelcome();
    }
    private void GoToPreferencesView()
    {
        ViewModel.ContinueButtonText = CONTINUE_BUTTON_TEXT;
        ViewModel.IsSkipButtonVisible = true;
        NavigationManager.NavigateTo(ApplicationRoutes.WIZARD_PREFERENCES, forceLoad: false, replace: false);
        SetCurrentPagePreferences();
    }
    private void GoToNotificationsSettingsView()
    {
        ViewModel.ContinueButtonText = CONTINUE_BUTTON_TEXT;
        ViewModel.IsSkipButtonVisible = true;
        NavigationManager.NavigateTo(ApplicationRoutes.WIZARD_NOTITIFCATION_SETTINGS, forceLoad: false, replace: false);
        SetCurrentPageNotificationSettings();
    }
    /// <summary>
    /// The last step changes the label to Finish setup and hides Skip; HandleBackButtonPressed
    /// restores both when the user leaves this page.
    /// </summary>
    private void GoToAuthenticationSettingsView()
    {
        ViewModel.ContinueButtonText = FINISH_BUTTON_TEXT;
        ViewModel.IsSkipButtonVisible = false;
        NavigationManager.NavigateTo(ApplicationRoutes.WIZARD_AUTHENTICATION_SETTINGS, forceLoad: false, replace: false);
        MainLayoutViewModel.CurrentPageName = "Authentication settings";
    }
    /// <summary>
    /// Relies on CurrentPageName exactly matching the strings set by the SetCurrentPage methods and
    /// GoToAuthenticationSettingsView. A name that matches no case, such as Welcome, changes
    /// nothing but still goes back in history.
    /// </summary>
    private async Task HandleBackButtonPressed()
    {
        if (MainLayoutViewModel.CurrentPageName == "Authentication settings")
        {
            ViewModel.IsSkipButtonVisible = true;
            ViewModel.ContinueButtonText = CONTINUE_BUTTON_TEXT;
        }
        switch (MainLayoutViewModel.CurrentPageName)
        {
            case "Authentication settings":
                SetCurrentPageNotificationSettings();
                break;
            case "Notification Settings":
                SetCurrentPagePreferences();
                break;
            case "Preferences":
                SetCurrentPageWizardWelcome();
                break;
        }
        await JSRuntime.InvokeVoidAsync("history.back");
    }
    private void SetCurrentPageWizardWelcome()
    {
        MainLayoutViewModel.CurrentPageName = "Welcome";
    }
    private void SetCurrentPagePreferences()
    {
        MainLayoutViewModel.CurrentPageName = "Preferences";
    }
    private void SetCurrentPageNotificationSettings()
    {
        MainLayoutViewModel.CurrentPageName = "Notification Settings";
    }
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Standard dispose pattern: _disposed makes repeat calls do nothing, and the unregistrations
    /// run only when disposing is true.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!_disposed)
        {
            if (disposing)
            {
                // Removes both handlers so a disposed page no longer reacts to theme or
                // back-button messages.
                WeakReferenceMessenger.Default.Unregister<StateHasChangedMessage>(this);
                WeakReferenceMessenger.Default.Unregister<BlazorPageBackButtonPressedMessage>(this);
            }

            _disposed = true;
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CustomizedMudAppBar>(0);
        // The step bar draws avatars 1 to 4 joined by three lines, and clicking an avatar jumps
        // straight to that step's view.
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(appBar =>
        {
            BuildStepAvatar(appBar, 2, 1, GoToWelcomeView);
            BuildStepLine(appBar, 3);
            BuildStepAvatar(appBar, 4, 2, GoToPreferencesView);
            BuildStepLine(appBar, 5);
            BuildStepAvatar(appBar, 6, 3, GoToNotificationsSettingsView);
            BuildStepLine(appBar, 7);
            BuildStepAvatar(appBar, 8, 4, GoToAuthenticationSettingsView);
        }));
        builder.CloseComponent();

        builder.OpenElement(9, "section");
        builder.AddAttribute(10, "class", "content-container");

        // Renders only the component for the active step; a value outside 1 to 4 leaves the
        // content section empty.
        switch (ActiveWizardStep.GetValueOrDefault())
        {
            case 1:
                builder.OpenComponent<Welcome>(11);
                builder.CloseComponent();
                break;
            case 2:
                builder.OpenComponent<Preferences>(12);
                builder.CloseComponent();
                break;
            case 3:
                builder.OpenComponent<NotificationSettings>(13);
                builder.CloseComponent();
                break;
            case 4:
                builder.OpenComponent<AuthenticationSettings>(14);
                builder.CloseComponent();
                break;
        }

        builder.OpenComponent<CustomizedMudFooter>(15);
        builder.AddAttribute(16, "Classes", "footer-two-buttons");
        builder.AddAttribute(17, "ChildContent", (RenderFragment)(footer =>
        {
            footer.OpenComponent<CustomizedMudButton>(0);
            footer.AddAttribute(1, "ClickEvent", EventCallback.Factory.Create(this, OnContinue));
            footer.AddAttribute(2, "Label", ViewModel.ContinueButtonText);
            footer.AddAttribute(3, "Classes", "margin-bottom12 customized-button");
            footer.AddAttribute(4, "Id", "continue-button");
            footer.CloseComponent();

            footer.OpenElement(5, "div");
            // When Skip is off, for example on step 4, the skip container stays in the DOM but
            // collapses to 0px height with hidden visibility.
            footer.AddAttribute(6, "style",
                "height: " + (ViewModel.IsSkipButtonVisible ? "48px" : "0px") +
                "; visibility: " + (ViewModel.IsSkipButtonVisible ? "visible" : "hidden") + ";");
            footer.OpenComponent<MudButton>(7);
            footer.AddAttribute(8, "Variant", Variant.Text);
            footer.AddAttribute(9, "FullWidth", true);
            footer.AddAttribute(10, "Color", Color.Primary);
            footer.AddAttribute(11, "Class", "customized-button");
            footer.AddAttribute(12, "DisableElevation", true);
            footer.AddAttribute(13, "DisableRipple", true);
            footer.AddAttribute(14, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, GoToDashboard));
            footer.AddAttribute(15, "id", "skip-setup-button");
            footer.AddAttribute(16, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Skip setup")));
            footer.CloseComponent();
            footer.CloseElement();
        }));
        builder.CloseComponent();

        builder.CloseElement();
    }

    /// <summary>
    /// Draws one numbered step avatar, for example id step-2-selected when step 2 is active and
    /// step-2 otherwise. The active avatar is coloured Primary and, in dark mode, also gets the
    /// font-color-dark class.
    /// </summary>
    private void BuildStepAvatar(RenderTreeBuilder builder, int sequence, int step, Action onClick)
    {
        var isActiveStep = ActiveWizardStep.GetValueOrDefault() == step;

        // The region gives each call its own sequence numbering, so the inner numbers 0 to 7 can
        // repeat across the four calls without confusing the render diff.
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.OpenComponent<MudAvatar>(1);
        builder.AddAttribute(2, "Color", isActiveStep ? Color.Primary : Color.Dark);
        builder.AddAttribute(3, "Class", isActiveStep && _activeDarkMode ? "font-color-dark" : "");
        builder.AddAttribute(4, "Size", _chipSize);
        builder.AddAttribute(5, "id", isActiveStep ? "step-" + step + "-selected" : "step-" + step);
        builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(content => content.AddContent(0, step.ToString())));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Draws the connector between two avatars, styled line-dark or line-light from the cached
    /// dark-mode flag.
    /// </summary>
    private void BuildStepLine(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "line " + (_activeDarkMode ? "line-dark" : "line-light"));
        builder.CloseElement();
        builder.CloseRegion();
    }
}
