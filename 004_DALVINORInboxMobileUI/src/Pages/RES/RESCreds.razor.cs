/*
 * Blazor page where the user enters a password, saves it through RESCredsViewModel and then sees
 * either a success snackbar or an error card. OnInitialized loads the stored password in the
 * background and registers for SaveChangesBeforeLeavingMessage, which runs the same save as the
 * Save button. Typing updates the shared unsaved-changes tracker on MainLayoutViewModel, and that
 * tracker together with _isSaveButtonDisabled decides whether Save is enabled. After a successful
 * save the page either opens a pending website route or navigates back. Dispose removes the
 * message registration.
 */
namespace DALVINOR.Inbox.Mobile.UI.Pages.RES
{
    using DALVINOR.Inbox.Mobile.Core.Messages;
    using DALVINOR.Inbox.Mobile.UI.Constants;
    using DALVINOR.Inbox.Mobile.UI.Controls;
    using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;
    using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Utilities;
    using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.MainPageNavigationWrapper;
    using DALVINOR.Inbox.Mobile.UI.ViewModels;
    using CommunityToolkit.Mvvm.Messaging;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.JSInterop;
    using MudBlazor;
    using System;
    using System.Threading.Tasks;
    using DALVINOR.Inbox.Mobile.Core.Interfaces;
    using DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks;
    using DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks.Factories;

    /// <summary>
    /// With plain /res the bool parameter stays false, so going back uses history.back; the second
    /// route sets it from the URL segment.
    /// </summary>
    [Route("/res")]
    [Route("/res/{NavigateToMauiPageOnBackClick:bool}")]
    public class RESCreds : ComponentBase, IDisposable
    {
        /// <summary>
        /// Added as a bare attribute to each element this component emits, which is how Blazor
        /// scoped CSS selectors reach them.
        /// </summary>
        private const string CssScope = "b-xq0mh1qku1";

        /// <summary>
        /// SVG markup passed to the success snackbar together with Severity.Success.
        /// </summary>
        private const string SuccessIconPath =
            "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm0 18c-4.41 0-8-3.59-8-8s3.59-8 8-8 8 3.59 8 8-3.59 8-8 8zm4.59-12.42L10 14.17l-2.59-2.58L6 13l4 4 8-8z\"/>";

        /// <summary>
        /// Copied into MainLayoutViewModel in OnInitialized and read again in
        /// GoBackBasedOnOpeningPlaceAsync to pick the back mechanism.
        /// </summary>
        [Parameter]
        public bool NavigateToMauiPageOnBackClick { get; set; }

        [Inject]
        private ISnackbar SnackBar { get; set; } = null!;

        [Inject]
        private RESCredsViewModel ViewModel { get; set; } = null!;

        [Inject]
        private MainLayoutViewModel MainLayoutViewModel { get; set; } = null!;

        [Inject]
        private IJSRuntime JsRuntime { get; set; } = null!;

        [Inject]
        private IWebsiteExternalLinksPagesFactory PagesFactory { get; set; } = null!;

        [Inject]
        private IDispatchKeyEventService DispatchKeyEventService { get; set; } = null!;

        [Inject] 
        public IMainPageNavigationWrapper MainPageNavigationWrapper { get; set; } = null!;

        [Inject]
        private NavigationManager NavigationManager { get; set; } = null!;

        [Inject] 
        private IPreferencesService PreferencesService { get; set; } = null!;

        /// <summary>
        /// Replaced on each successful save by the instance CreateSuccessSnackBar returns, so Hide
        /// at the start of a save acts on the latest one.
        /// </summary>
        private CustomizedMudSnackbar _customizedMudSnackBar = new();
        private bool _isSaveButtonDisabled;
        private bool _isErrorDialogShown;
        /// <summary>
        /// Null until the background load finishes; OnPasswordChanged overwrites it with each edit.
        /// </summary>
        private string _resPassword = null!;
        private bool _disposed;
        private bool _loading;
        /// <summary>
        /// Baseline for the unsaved-changes check; a null stored password becomes empty, so stored
        /// null, type "a", delete it back to "" counts as unchanged again.
        /// </summary>
        private string _initialResPassword = null!;

        protected override void OnInitialized()
        {
            // Not awaited, so initialization returns at once and the first render shows no
            // password; the loaded value appears when the task calls StateHasChanged.
            _ = Task.Run(InitializeSavedSabrePasswordAsync); 

            // A save triggered by this message goes through the same path as pressing Save,
            // including navigation on success.
            WeakReferenceMessenger.Default.Register<SaveChangesBeforeLeavingMessage>(this,
                async (_, _) => await SaveRESCredsAsync()
            );

            MainLayoutViewModel.NavigateToMauiPageOnBackClick = NavigateToMauiPageOnBackClick;
        }

        private async Task InitializeSavedSabrePasswordAsync()
        {
            _resPassword = (await ViewModel.GetUserAccountAsync()).ResPassword;

            // An account with no stored password starts with Save disabled.
            _isSaveButtonDisabled = string.IsNullOrEmpty(_resPassword);
            // A freshly loaded value is not an unsaved change; this flag alone keeps Save disabled
            // until the user edits.
            MainLayoutViewModel.UnSavedSettingsChanges.SettingsNotChanged = true;
            _initialResPassword = _resPassword ?? string.Empty;
            
            // Runs on a thread-pool thread, so the re-render is marshalled to the renderer through
            // InvokeAsync.
            await InvokeAsync(StateHasChanged);
        }

        private async Task SaveRESCredsAsync()
        {
            _customizedMudSnackBar.Hide();

            // Set before the await so the button cannot start a second save and the loader
            // renders; OnReturnBackPageClickedAsync also returns early while _loading is true.
            _isSaveButtonDisabled = true;
            _loading = true;
            
            // Clearing the dirty flag here keeps Save disabled after the call even though
            // _isSaveButtonDisabled is reset below.
            MainLayoutViewModel.UnSavedSettingsChanges.SettingsNotChanged = true;

            // The outcome is read afterwards from ViewModel.ValidationErrorMessage.
            await ViewModel.SaveRESCreds(_resPassword);
            
            _loading = false;
            _isSaveButtonDisabled = false;

            // Vibrates on both success and failure.
            SystemUtilities.Vibrate();

            // On failure the error card opens and Save stays disabled until OnPasswordChanged
            // receives non-empty text.
            if (!string.IsNullOrEmpty(ViewModel.ValidationErrorMessage))
            {
                _isErrorDialogShown = true;
                _isSaveButtonDisabled = true;
            }
            else
            {
                _customizedMudSnackBar = _customizedMudSnackBar.CreateSuccessSnackBar(SnackBar, "RES password verified and setup completed!", false, "", null);
                
                MainLayoutViewModel.IsRESPasswordSaved = true;
                PreferencesService?.SetToDefault("hasRESAccount", true);
                
                _customizedMudSnackBar.Show(Severity.Success, SuccessIconPath);

                // A pending route means the user arrived here on the way to that page; it is
                // opened directly and cleared so it is used once, and the return skips back
                // navigation.
                if (!string.IsNullOrEmpty(MainLayoutViewModel.SabreRelatedAppRoute))
                {
                    MainLayoutViewModel.CurrentPageRoute = MainLayoutViewModel.SabreRelatedAppRoute;
                    MainLayoutViewModel.CurrentPageName = ApplicationRoutes.GetNameByRoute(MainLayoutViewModel.SabreRelatedAppRoute);
                    
                    await MainPageNavigationWrapper.OpenPageAsync(PagesFactory.ConstructPage<WebsitesPage>(MainLayoutViewModel.SabreRelatedAppRoute));
                    
                    MainLayoutViewModel.SabreRelatedAppRoute = string.Empty;
                    return;
                }
                await OnReturnBackPageClickedAsync();
            }
        }

        /// <summary>
        /// Save becomes possible only for non-empty text that differs from the loaded value: loaded
        /// "abc", typing "abcd" enables it, returning to "abc" disables it again.
        /// </summary>
        private void OnPasswordChanged(string password)
        {
            _isSaveButtonDisabled = string.IsNullOrEmpty(password);
            _resPassword = password;
            
            MainLayoutViewModel.UnSavedSettingsChanges.SettingsNotChanged = _initialResPassword == _resPassword;
            MainLayoutViewModel.UnSavedSettingsChanges.IsBlazorPage = true;

            StateHasChanged();
        }

        private void OnDialogClosedClicked()
        {
            _isErrorDialogShown = false;
            StateHasChanged();
        }

        /// <summary>
        /// Ignored while a save is in progress so the page is not left mid-save.
        /// </summary>
        private async Task OnReturnBackPageClickedAsync()
        {
            if (_loading)
            {
                return;
            }

            // The status bar update receives the negation of IsNavigatedFromWizard; the flag is
            // then reset so it affects only this exit.
            WeakReferenceMessenger.Default.Send(new UpdateStatusBarMessage(!MainLayoutViewModel.IsNavigatedFromWizard));

            MainLayoutViewModel.IsNavigatedFromWizard = false;

            await GoBackBasedOnOpeningPlaceAsync();
        }

        private async Task GoBackBasedOnOpeningPlaceAsync()
        {
            // True uses DispatchKeyEventService with the NavigationManager; false steps back
            // through browser history by JS interop.
            if (NavigateToMauiPageOnBackClick)
            {
                await DispatchKeyEventService.GoBackAsync(NavigationManager);
            }
            else
            {
                await JsRuntime.InvokeVoidAsync("history.back");
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Repeated calls are no-ops through _disposed; unregistering stops later messages from
        /// running a save on a discarded component.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    WeakReferenceMessenger.Default.Unregister<SaveChangesBeforeLeavingMessage>(this);
                }
                
                _disposed = true;
            }
        }

        /// <summary>
        /// Sequence numbers are fixed per call site so Blazor's diff matches frames between
        /// renders; they must stay unique and unchanged when editing this tree.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "res-container");
            builder.AddAttribute(2, CssScope);

            builder.OpenElement(3, "section");
            builder.AddAttribute(4, "class", "res-description");
            builder.AddAttribute(5, CssScope);
            builder.OpenComponent<MudText>(6);
            builder.AddComponentParameter(7, "Typo", Typo.h5);
            builder.AddComponentParameter(8, "Color", Color.Inherit);
            builder.AddComponentParameter(9, "id", "in-app-section-text");
            builder.AddComponentParameter(10, "ChildContent", (RenderFragment)(content =>
                content.AddMarkupContent(11, "Add the RES password for smooth navigation between DALVINOR applications.")));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(12, "section");
            builder.AddAttribute(13, "class", "lbl-password");
            builder.AddAttribute(14, CssScope);
            builder.OpenComponent<MudText>(15);
            builder.AddComponentParameter(16, "Typo", Typo.h5);
            builder.AddComponentParameter(17, "Color", Color.Inherit);
            builder.AddComponentParameter(18, "ChildContent", (RenderFragment)(content =>
                content.AddContent(19, "Password")));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenComponent<PasswordInputBox>(20);
            // Null before the background load completes.
            builder.AddComponentParameter(21, "Password", _resPassword);
            builder.AddComponentParameter(22, "InputChanged", new Action<string>(OnPasswordChanged));
            builder.CloseComponent();

            // The loader exists only while SaveRESCredsAsync is awaiting the view model.
            if (_loading)
            {
                builder.OpenElement(23, "div");
                builder.AddAttribute(24, "class", "mt-5");
                builder.AddAttribute(25, CssScope);
                builder.OpenComponent<CustomizedMudLoader>(26);
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.OpenComponent<CustomizedMudFooter>(27);
            builder.AddComponentParameter(28, "Classes", "footer-two-buttons");
            builder.AddComponentParameter(29, "ChildContent", (RenderFragment)(footer =>
            {
                footer.OpenComponent<CustomizedMudButton>(30);
                footer.AddComponentParameter(31, "ClickEvent", EventCallback.Factory.Create(this, SaveRESCredsAsync));
                footer.AddComponentParameter(32, "Label", "Save");
                footer.AddComponentParameter(33, "Classes", "margin-bottom12 customized-button");
                footer.AddComponentParameter(34, "Id", "save-button");
                // Disabled when nothing changed since loading or saving, or when the local flag is
                // set after an empty entry or a failed save.
                footer.AddComponentParameter(35, "IsDisabled", MainLayoutViewModel.UnSavedSettingsChanges.SettingsNotChanged || _isSaveButtonDisabled);
                footer.CloseComponent();
            }));
            builder.CloseComponent();

            builder.CloseElement();

            // Rendered after the outer section closes; both the close action and the Ok button
            // call OnDialogClosedClicked, which only hides the card.
            if (_isErrorDialogShown)
            {
                builder.OpenComponent<InformationalCard>(36);
                // Theme comes from the view model's UserApplicationConfiguration.
                builder.AddComponentParameter(37, "IsDarkMode", ViewModel.UserApplicationConfiguration.IsDark);
                builder.AddComponentParameter(38, "Title", "Error");
                builder.AddComponentParameter(39, "Description", ViewModel.ValidationErrorMessage);
                builder.AddComponentParameter(40, "IsCancelButtonVisible", false);
                builder.AddComponentParameter(41, "ButtonText", "Ok");
                builder.AddComponentParameter(42, "CloseDialogueButtonClickEvent", new Action(OnDialogClosedClicked));
                builder.AddComponentParameter(43, "ActionButtonClickEvent", EventCallback.Factory.Create(this, OnDialogClosedClicked));
                builder.CloseComponent();
            }
        }
    }
}
