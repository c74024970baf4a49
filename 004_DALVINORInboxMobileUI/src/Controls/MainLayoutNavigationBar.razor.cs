/*
 * Renders the mobile inbox's top navigation bar from MainLayoutViewModel state and routes its taps
 * to native popups, to parent callbacks or to back navigation. BuildRenderTree reads view model
 * flags on every render to choose between a menu button and a back button and to decide whether
 * the four action buttons appear. Back requests arrive from the on-screen back buttons and from
 * BlazorPageBackButtonPressedMessage, which OnInitialized registers and Dispose unregisters, and
 * all of them go through GoBackAsync. A tap counter kept in two fields across calls to
 * OnTitleTapped turns five quick taps on the Settings title into a log file share.
 */
using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.UI.Helpers;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using CommunityToolkit.Mvvm.Messaging;
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Color = MudBlazor.Color;
using Microsoft.JSInterop;

namespace DALVINOR.Inbox.Mobile.UI.Controls
{
    public class MainLayoutNavigationBar : ComponentBase, IDisposable
    {
        #region Dependency Injection
        /// <summary>
        /// Every render reads its flags and texts, so view model changes show up only when this
        /// component re-renders.
        /// </summary>
        [Inject] MainLayoutViewModel ViewModel { get; set; }
        [Inject] INativePopupService PopupService { get; set; }
        [Inject] NavigationManager NavigationManager { get; set; }
        [Inject] IDispatchKeyEventService DispatchKeyEventService { get; set; }
        [Inject] IJSRuntime JsRuntime { get; set; }
        [Inject] IComponentsCommunicationService ComponentsCommunicationService { get; set; }
        #endregion

        #region Fields
        /// <summary>
        /// Taps counted on the Settings title in the current two-second window. Zero means no
        /// window is open.
        /// </summary>
        private int _tapCount = 0;
        /// <summary>
        /// Time of the first tap in the current window. DateTime.MinValue marks the reset state.
        /// </summary>
        private DateTime _tapStartTime = DateTime.MinValue;
        #endregion

        #region Markup
        /// <summary>
        /// Added as a bare attribute to each plain element this component emits, so styles keyed to
        /// that attribute match them. Child components do not receive it.
        /// </summary>
        private const string ScopeAttribute = "b-tjl1kx2g81";

        /// <summary>
        /// Holds only inner SVG path markup, as do NotificationsIcon and SettingsIcon, while the
        /// domicile and unread icons are complete svg elements. All of them are passed as the Icon
        /// parameter of CustomizedMudIconButton.
        /// </summary>
        private const string BackIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M15.41 7.41L14 6l-6 6 6 6 1.41-1.41L10.83 12z\"/>";

        private const string DomicileRepIcon = "<svg width=\"24\" height=\"24\" viewBox=\"0 0 24 24\" fill=\"none\" xmlns=\"http://www.w3.org/2000/svg\">\n<path d=\"M5.32696 2.62734C5.23907 2.66145 5.05912 2.76378 4.92939 2.85759C4.79966 2.94713 4.13425 3.41189 3.4563 3.88945C2.77834 4.36274 2.21337 4.75928 2.205 4.76781C2.16315 4.80619 2.07108 5.33064 2.02924 5.78688C1.80325 8.25993 3.1508 12.2296 5.3981 15.6961C6.21416 16.954 6.92978 17.8665 7.87139 18.8514C9.07665 20.1135 10.194 20.9151 11.2905 21.3074L11.6127 21.4225L13.2281 20.6423C14.1823 20.1775 14.9146 19.798 15.0109 19.7127C15.1029 19.636 15.2159 19.491 15.2662 19.3929C15.3833 19.1584 15.4168 18.715 15.3289 18.506C15.2034 18.199 13.6131 15.4361 13.4917 15.3124C13.2239 15.0438 12.8012 14.9244 12.4581 15.0182C12.3576 15.0438 11.8638 15.2953 11.3658 15.5768C10.8636 15.8539 10.4326 16.0842 10.4033 16.0842C10.2735 16.0842 9.31519 14.9628 8.70838 14.0972C7.9802 13.0611 7.03859 11.3001 6.59917 10.1616C6.41504 9.68407 6.0928 8.65221 6.0928 8.53708C6.0928 8.52003 6.51548 8.24288 7.03441 7.92309C7.62867 7.55213 8.01786 7.2835 8.09738 7.18117C8.33173 6.89549 8.41543 6.44352 8.29825 6.10667C8.23548 5.93611 6.6745 3.16885 6.52385 2.96845C6.29367 2.65719 5.69523 2.48663 5.32696 2.62734Z\" fill=\"white\"/>\n<path d=\"M9.25662 5.81672C9.36124 6.10667 9.37798 6.63539 9.29847 6.95518C9.26081 7.10441 9.2357 7.23233 9.23988 7.2366C9.24825 7.24086 10.3238 7.9913 11.6337 8.90377C12.9435 9.81625 14.0316 10.5582 14.0484 10.5539C14.0735 10.5454 18.6978 7.32187 20.9912 5.71439C21.0916 5.64617 20.7568 5.6419 15.1448 5.6419L9.19385 5.63764L9.25662 5.81672Z\" fill=\"white\"/>\n<path d=\"M18.3756 8.78011C16.4212 10.1488 14.6803 11.364 14.5087 11.4792C13.9856 11.8373 14.2534 11.9695 11.2654 9.8802C9.8425 8.88671 8.65398 8.0851 8.62887 8.09789C8.60376 8.11495 8.49914 8.18743 8.39452 8.25992C8.28989 8.33667 7.99276 8.52428 7.73748 8.68631C7.47802 8.84407 7.26459 8.98905 7.26459 9.01036C7.26459 9.03168 7.3441 9.2662 7.43617 9.53056C7.88396 10.7671 8.71257 12.3447 9.537 13.5258C9.84669 13.965 10.3572 14.6216 10.4912 14.7496L10.5916 14.8391L11.2821 14.4596C11.7927 14.1782 12.048 14.0631 12.2781 14.0119C12.8054 13.8925 13.3871 13.9991 13.8391 14.2976C14.2032 14.5364 14.4585 14.8689 15.0067 15.8454L15.5298 16.7706L18.4593 16.7578C21.1251 16.7451 21.4013 16.7365 21.5184 16.6726C21.7026 16.5702 21.8993 16.3272 21.9495 16.1396C22.0039 15.952 22.0123 6.41366 21.962 6.33691C21.9453 6.30706 20.5978 7.2238 18.3756 8.78011Z\" fill=\"white\"/>\n</svg>\n";

        /// <summary>
        /// Shown in place of NotificationsIcon while ViewModel.HasUnreadNotifications is true.
        /// </summary>
        private const string UnreadNotificationsIcon = "<svg width=\"24\" height=\"24\" viewBox=\"0 0 24 24\" fill=\"none\" xmlns=\"http://www.w3.org/2000/svg\"><mask id=\"mask0_335_60706\" style=\"mask-type:alpha\" maskUnits=\"userSpaceOnUse\" x=\"0\" y=\"0\" width=\"24\" height=\"24\"><rect width=\"24\" height=\"24\" fill=\"#D9D9D9\"/></mask><g mask=\"url(#mask0_335_60706)\"><path d=\"M5.4375 18.3C5.17188 18.3 4.94906 18.2136 4.76906 18.0408C4.58969 17.8686 4.5 17.655 4.5 17.4C4.5 17.145 4.58969 16.9314 4.76906 16.7592C4.94906 16.5864 5.17188 16.5 5.4375 16.5H6.375V10.2C6.375 8.955 6.76562 7.8486 7.54688 6.8808C8.32812 5.9136 9.34375 5.28 10.5938 4.98V4.35C10.5938 3.975 10.7306 3.6564 11.0044 3.3942C11.2775 3.1314 11.6094 3 12 3C12.3906 3 12.7225 3.1314 12.9956 3.3942C13.2694 3.6564 13.4062 3.975 13.4062 4.35V4.98C14.6562 5.28 15.6719 5.9136 16.4531 6.8808C17.2344 7.8486 17.625 8.955 17.625 10.2V16.5H18.5625C18.8281 16.5 19.0506 16.5864 19.23 16.7592C19.41 16.9314 19.5 17.145 19.5 17.4C19.5 17.655 19.41 17.8686 19.23 18.0408C19.0506 18.2136 18.8281 18.3 18.5625 18.3H5.4375ZM12 21C11.4844 21 11.0431 20.8239 10.6763 20.4717C10.3088 20.1189 10.125 19.695 10.125 19.2H13.875C13.875 19.695 13.6916 20.1189 13.3247 20.4717C12.9572 20.8239 12.5156 21 12 21Z\" fill=\"white\"/><rect x=\"17.25\" y=\"0.75\" width=\"6\" height=\"6\" rx=\"3\" fill=\"#F6675C\"/></g></svg>";

        private const string NotificationsIcon = "<path d=\"M12 22c1.1 0 2-.9 2-2h-4c0 1.1.89 2 2 2zm6-6v-5c0-3.07-1.64-5.64-4.5-6.32V4c0-.83-.67-1.5-1.5-1.5s-1.5.67-1.5 1.5v.68C7.63 5.36 6 7.92 6 11v5l-2 2v1h16v-1l-2-2z\"/>";

        private const string SettingsIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M19.43 12.98c.04-.32.07-.64.07-.98 0-.34-.03-.66-.07-.98l2.11-1.65c.19-.15.24-.42.12-.64l-2-3.46c-.09-.16-.26-.25-.44-.25-.06 0-.12.01-.17.03l-2.49 1c-.52-.4-1.08-.73-1.69-.98l-.38-2.65C14.46 2.18 14.25 2 14 2h-4c-.25 0-.46.18-.49.42l-.38 2.65c-.61.25-1.17.59-1.690.98l-2.49-1c-.06-.02-.12-.03-.18-.03-.17 0-.34.09-.43.25l-2 3.46c-.13.22-.07.49.12.64l2.11 1.65c-.04.32-.07.65-.07.98 0 .33.03.66.07.98l-2.11 1.65c-.19.15-.24.42-.12.64l2 3.46c.09.16.26.25.44.25.06 0 .12-.01.17-.03l2.49-1c.52.4 1.08.73 1.69.98l.38 2.65c.03.24.24.42.49.42h4c.25 0 .46-.18.49-.42l.38-2.65c.61-.25 1.17-.59 1.69-.98l2.49 1c.06.02.12.03.18.03.17 0 .34-.09.43-.25l2-3.46c.12-.22.07-.49-.12-.64l-2.11-1.65zm-1.98-1.71c.04.31.05.52.05.73 0 .21-.02.43-.05.73l-.14 1.13.89.7 1.08.84-.7 1.21-1.27-.51-1.04-.42-.9.68c-.43.32-.84.56-1.25.73l-1.06.43-.16 1.13-.2 1.35h-1.4l-.19-1.35-.16-1.13-1.06-.43c-.43-.18-.83-.41-1.23-.71l-.91-.7-1.06.43-1.27.51-.7-1.21 1.08-.84.89-.7-.14-1.13c-.03-.31-.05-.54-.05-.74s.02-.43.05-.73l.14-1.13-.89-.7-1.08-.84.7-1.21 1.27.51 1.04.42.9-.68c.43-.32.84-.56 1.25-.73l1.06-.43.16-1.13.2-1.35h1.39l.19 1.35.16 1.13 1.06.43c.43.18.83.41 1.23.71l.91.7 1.06-.43 1.27-.51.7 1.21-1.07.85-.89.7.14 1.13zM12 8c-2.21 0-4 1.79-4 4s1.79 4 4 4 4-1.79 4-4-1.79-4-4-4zm0 6c-1.1 0-2-.9-2-2s.9-2 2-2 2 .9 2 2-.9 2-2 2z\"/>";
        #endregion

        /// <summary>
        /// Receives the route string from the notifications and settings buttons. The component
        /// never navigates to these routes itself and leaves that to the parent.
        /// </summary>
        [Parameter]
        public EventCallback<string> OnGoToRouteClicked { get; set; }

        /// <summary>
        /// Raised by the menu button, which only renders when the bar is not in back-button mode.
        /// </summary>
        [Parameter]
        public EventCallback OnOpenMenuClicked { get; set; }

        /// <summary>
        /// Makes Dispose idempotent, so the messenger unregistration runs at most once.
        /// </summary>
        private bool _disposed = false;

        protected override void OnInitialized()
        {
            base.OnInitialized();
            // WeakReferenceMessenger keeps only a weak reference to this recipient, yet the
            // handler is still removed explicitly in Dispose. A hardware or page back press then
            // follows the same path as the on-screen back button.
            WeakReferenceMessenger.Default.Register<BlazorPageBackButtonPressedMessage>(this, async (m, _) =>
            {
                await GoBackAsync();
            });
        }

        /// <summary>
        /// Sequence numbers are fixed literals, one per call site, which Blazor's diffing relies
        /// on. Keep each one unchanged when editing and give new call sites unused numbers.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            // The outer wrapper's class follows whether the navigation menu is collapsed.
            builder.AddAttribute(1, "class", ViewModel.IsNavMenuCollapsed ? "collapse" : "uncollapse");
            builder.AddAttribute(2, ScopeAttribute);

            builder.OpenElement(3, "div");
            // The top bar's background class comes from GetNabBarCssClas, and its height comes
            // from NavBarHeight in pixels.
            builder.AddAttribute(4, "class", "top-appbar " + GetNabBarCssClas());
            builder.AddAttribute(5, "style", $"height: {ViewModel.NavBarHeight}px;");
            builder.AddAttribute(6, ScopeAttribute);

            // The header has three possible shapes. With IsNavMenuUseBackButton false it shows the
            // menu button and a plain title. With back-button mode on and
            // NoSettingsAndInboxButtonsOnNavBar false it shows a back button and a tappable title.
            // With NoSettingsAndInboxButtonsOnNavBar true the third block draws a back button and
            // a centered title, and the action buttons are left out.
            if (!ViewModel.IsNavMenuUseBackButton)
            {
                builder.OpenElement(7, "button");
                builder.AddAttribute(8, "style", "height: inherit; display: flex; justify-content: center; align-items: center;");
                builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenMenuAsync));
                builder.AddAttribute(10, ScopeAttribute);
                builder.OpenElement(11, "img");
                builder.AddAttribute(12, "style", "margin: 0 1rem 0 1rem");
                builder.AddAttribute(13, "class", ViewModel.IconCssStyle);
                builder.AddAttribute(14, "src", ViewModel.MenuIcon);
                builder.AddAttribute(15, ScopeAttribute);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(16, "\r\n            ");

                builder.OpenComponent<MudText>(17);
                builder.AddComponentParameter(18, "Typo", Typo.h5);
                builder.AddComponentParameter(19, "Class", "title");
                // The fragment reads CurrentPageName when it renders, not when this method builds
                // it.
                builder.AddAttribute(20, "ChildContent", (RenderFragment)(title => title.AddContent(21, ViewModel.CurrentPageName)));
                builder.CloseComponent();
            }

            if (ViewModel.IsNavMenuUseBackButton && !ViewModel.NoSettingsAndInboxButtonsOnNavBar)
            {
                builder.OpenComponent<CustomizedMudIconButton>(22);
                builder.AddComponentParameter(23, "Icon", BackIcon);
                builder.AddComponentParameter(24, "Id", "back-button");
                builder.AddComponentParameter(25, "FontSize", ViewModel.UserApplicationConfiguration.FontSize);
                builder.AddComponentParameter(26, "Classes", "pl-4");
                builder.AddComponentParameter(27, "ClickEvent", EventCallback.Factory.Create(this, GoBackAsync));
                builder.CloseComponent();
                builder.AddMarkupContent(28, "\r\n            ");

                builder.OpenComponent<MudText>(29);
                builder.AddComponentParameter(30, "Typo", Typo.h5);
                builder.AddComponentParameter(31, "Class", "title");
                // Only this back-button variant wires title taps to OnTitleTapped, so the
                // log-sharing gesture works only in this layout.
                builder.AddComponentParameter(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnTitleTapped));
                builder.AddAttribute(33, "ChildContent", (RenderFragment)(title => title.AddContent(34, ViewModel.CurrentPageName)));
                builder.CloseComponent();
            }

            if (ViewModel.NoSettingsAndInboxButtonsOnNavBar)
            {
                builder.OpenComponent<CustomizedMudIconButton>(35);
                builder.AddComponentParameter(36, "Icon", BackIcon);
                builder.AddComponentParameter(37, "FontSize", ViewModel.UserApplicationConfiguration.FontSize);
                // In dark mode the back icon gets a blank class. In light mode it gets
                // main-icon-dark so it stands out on the light side-menu background.
                builder.AddComponentParameter(38, "Classes", ViewModel.UserApplicationConfiguration.IsDark ? " " : "main-icon-dark");
                builder.AddComponentParameter(39, "ClickEvent", EventCallback.Factory.Create(this, GoBackAsync));
                builder.CloseComponent();
                builder.AddMarkupContent(40, "\r\n            ");

                builder.OpenComponent<MudText>(41);
                builder.AddComponentParameter(42, "Typo", Typo.h5);
                builder.AddComponentParameter(43, "Color", Color.Inherit);
                // Color.Inherit leaves the text colour to the class that
                // SettingsSubScreensTitleCssColor supplies.
                builder.AddComponentParameter(44, "Class", ViewModel.SettingsSubScreensTitleCssColor);
                builder.AddComponentParameter(45, "Align", Align.Center);
                builder.AddAttribute(46, "ChildContent", (RenderFragment)(title => title.AddContent(47, ViewModel.CurrentPageName)));
                builder.CloseComponent();
            }

            // Left to right the buttons are the domicile representative popup, the status popup,
            // the notification list and the application settings.
            if (!ViewModel.NoSettingsAndInboxButtonsOnNavBar)
            {
                builder.OpenComponent<CustomizedMudIconButton>(48);
                builder.AddComponentParameter(49, "Icon", DomicileRepIcon);
                builder.AddComponentParameter(50, "Id", "test-button");
                builder.AddComponentParameter(51, "FontSize", ViewModel.UserApplicationConfiguration.FontSize);
                builder.AddComponentParameter(52, "Classes", "pr-3 pl-4");
                builder.AddComponentParameter(53, "ClickEvent", EventCallback.Factory.Create(this, GoToMyDomicileRep));
                builder.CloseComponent();

                builder.OpenComponent<CustomizedMudIconButton>(54);
                // The status button's icon comes from the view model, so it changes only when that
                // value changes and the bar re-renders.
                builder.AddComponentParameter(55, "Icon", ViewModel.RazorStatusIndicatorIconSource);
                builder.AddComponentParameter(56, "Id", "status-indicator-button");
                builder.AddComponentParameter(57, "FontSize", ViewModel.UserApplicationConfiguration.FontSize);
                builder.AddComponentParameter(58, "Classes", "pr-3 pl-4");
                builder.AddComponentParameter(59, "ClickEvent", EventCallback.Factory.Create(this, OpenStatusDetailsInfoAsync));
                builder.CloseComponent();

                builder.OpenComponent<CustomizedMudIconButton>(60);
                builder.AddComponentParameter(61, "Icon", ViewModel.HasUnreadNotifications ? UnreadNotificationsIcon : NotificationsIcon);
                builder.AddComponentParameter(62, "Id", "inbox-button");
                builder.AddComponentParameter(63, "FontSize", ViewModel.UserApplicationConfiguration.FontSize);
                builder.AddComponentParameter(64, "Classes", "pr-3 pl-4");
                // The lambdas capture fixed route literals and hand them to the parent through
                // OnGoToRouteClicked.
                builder.AddComponentParameter(65, "ClickEvent", EventCallback.Factory.Create(this, () => GoToRouteAsync("/notification-list")));
                builder.CloseComponent();

                builder.OpenComponent<CustomizedMudIconButton>(66);
                builder.AddComponentParameter(67, "Icon", SettingsIcon);
                builder.AddComponentParameter(68, "Id", "settings-button");
                builder.AddComponentParameter(69, "FontSize", ViewModel.UserApplicationConfiguration.FontSize);
                builder.AddComponentParameter(70, "Classes", "pr-4 pl-3");
                builder.AddComponentParameter(71, "ClickEvent", EventCallback.Factory.Create(this, () => GoToRouteAsync("/application-settings")));
                builder.CloseComponent();
            }

            // These close the inner top bar and then the outer wrapper. Every OpenElement above
            // must stay matched with a CloseElement.
            builder.CloseElement();
            builder.CloseElement();
        }

        #region Events
        private async void OpenMenuAsync()
        {
            // Forwards the click to the parent without passing any arguments.
            await OnOpenMenuClicked.InvokeAsync();
        }

        /// <summary>
        /// The checks run in a fixed order. The three listed pages ignore back entirely. Pending
        /// settings changes block navigation. Constrained pages use browser history. The two
        /// password pages choose between history and the dispatch service. For example, on "Sabre
        /// password" with NavigateToMauiPageOnBackClick true, SabreRelatedAppRoute is cleared and
        /// DispatchKeyEventService.GoBackAsync runs.
        /// </summary>
        private async Task GoBackAsync()
        {
            if (ViewModel.CurrentPageName == "DALVINOR Website" ||
                ViewModel.CurrentPageName == "External Links" ||
                ViewModel.CurrentPageName == "Inbox")
                return;

            // The unsaved-changes check runs before any navigation, so nothing moves while changes
            // are pending. The message is sent and the method returns.
            if (!ViewModel.UnSavedSettingsChanges.SettingsNotChanged)
            {
                WeakReferenceMessenger.Default.Send(new SettingsUnsavedChangesMessage());
                return;
            }

            if (ViewModel.HasConstraintsNavigationBarExceptSabreOrRes)
            {
                // Only the Theme and text-size pages notify the communication service, and they do
                // it before history.back runs.
                if (ViewModel.CurrentPageName == "Theme" || ViewModel.CurrentPageName == "Text and icon sizes")
                {
                    ComponentsCommunicationService.BackButtonClicked();
                }

                // Calls the browser's history.back through JS interop, so the web view goes back
                // one entry.
                await JsRuntime.InvokeVoidAsync("history.back");
                return;
            }

            if (ViewModel.CurrentPageName == "Sabre password")
            {
                // The Sabre route is cleared before leaving. The RES branch below is otherwise the
                // same but does not touch it.
                ViewModel.SabreRelatedAppRoute = string.Empty;
                if (ViewModel.NavigateToMauiPageOnBackClick)
                    await DispatchKeyEventService.GoBackAsync(NavigationManager);
                else
                    await JsRuntime.InvokeVoidAsync("history.back");
            }
            else if (ViewModel.CurrentPageName == "RES password")
            {
                if (ViewModel.NavigateToMauiPageOnBackClick)
                    await DispatchKeyEventService.GoBackAsync(NavigationManager);
                else
                    await JsRuntime.InvokeVoidAsync("history.back");
            }
            else
            {
                // Any other page goes back through the dispatch service, which is given the
                // NavigationManager.
                await DispatchKeyEventService.GoBackAsync(NavigationManager);
            }
        }

        private async Task OpenStatusDetailsInfoAsync()
        {
            // Shows the app status details in a native popup and does not navigate.
            await PopupService.ShowAppStatusInfo();
        }

        private async Task GoToRouteAsync(string route)
        {
            await OnGoToRouteClicked.InvokeAsync(route);
        }

        private async Task GoToMyDomicileRep()
        {
            // Shows the domicile representative in a native popup and does not navigate.
            await PopupService.ShowMyDomicileRep();
        }

        private async void SetInternetStatus(bool status)
        {
            // The status value is not used. InvokeAsync runs StateHasChanged on the component's
            // dispatcher, so this can be called from a non-UI thread.
            await InvokeAsync(StateHasChanged);
        }
        #endregion

        /// <summary>
        /// Dark mode always gives the dark background. In light mode the action-button layout gets
        /// background-color-light, and the layout without buttons gets background-side-menu-light.
        /// </summary>
        private string GetNabBarCssClas()
        {
            if (ViewModel.UserApplicationConfiguration.IsDark)
                return "background-color-dark";

            if (!ViewModel.NoSettingsAndInboxButtonsOnNavBar)
                return "background-color-light";

            return "background-side-menu-light";
        }

        private async Task OnTitleTapped()
        {

            // Taps count only on the Settings page and only while on-device logs are enabled. Any
            // other tap is ignored and leaves the counters as they are.
            if (ViewModel.CurrentPageName != "Settings" || !ViewModel.IsOnDeviceLogsEnabled)
                return;

            if (_tapCount == 0)
            {
                _tapStartTime = DateTime.Now;
            }

            _tapCount++;

            // Example: taps at 0.0, 0.4, 0.9, 1.3 and 1.8 seconds bring the count to 5 with 1.8
            // seconds elapsed, which is within two seconds, so the log is shared. If the fifth tap
            // came at 2.5 seconds instead, the next branch would reset the counters and that tap
            // would not start a new window.
            if (_tapCount >= 5 && (DateTime.Now - _tapStartTime) <= TimeSpan.FromSeconds(2))
            {
                // The counters reset before the share is awaited, so taps made during sharing
                // start a fresh window.
                _tapCount = 0;
                _tapStartTime = DateTime.MinValue;
                await FileLoggerHelper.ShareLogFile();
            }
            else if ((DateTime.Now - _tapStartTime) > TimeSpan.FromSeconds(2))
            {
                // A tap that arrives after the window has expired discards the whole window,
                // including itself. The next tap then sets a new start time.
                _tapCount = 0;
                _tapStartTime = DateTime.MinValue;
            }
        }

        public void Dispose()
        {
            // Runs the shared cleanup with disposing set to true.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Derived classes can override this to add their own cleanup. The _disposed flag turns
        /// repeated calls into no-ops, and the messenger unregistration happens only when disposing
        /// is true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // Unsubscribe from events
                    WeakReferenceMessenger.Default.Unregister<BlazorPageBackButtonPressedMessage>(this);
                }

                _disposed = true;
            }
        }
    }
}
