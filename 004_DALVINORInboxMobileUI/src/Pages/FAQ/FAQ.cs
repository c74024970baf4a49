/*
 * Renders a routed help page of four titled, collapsible question-and-answer sections. The answers
 * come from static lists of items whose content is a render fragment, which writes fixed HTML or,
 * in one case, a status component. On initialization the page copies the user's theme and
 * font-size settings into static fields that the status fragment reads when it renders. It then
 * builds the section list and subscribes to a back-button message through the weak-reference
 * messenger. Rendering emits one titled panel component per section and gives each one a callback
 * that collapses every item in all sections and re-renders. Dispose removes the messenger
 * subscription made during initialization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using CommunityToolkit.Mvvm.Messaging;
using Mopups.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using MudBlazor;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.UI.Controls;

namespace DALVINOR.Inbox.Mobile.UI.Pages.FAQ;

/// <summary>
/// The route attribute maps this component to the "/faq" path, and the template takes no route
/// values. Because the class implements IDisposable, the Blazor renderer calls Dispose when the
/// page leaves the render tree. That call is what tears down the back-button subscription made in
/// OnInitialized.
/// </summary>
[Route("/faq")]
public class FAQ : ComponentBase, IDisposable
{
    /// <summary>
    /// Used by the back-button handler to run history.back through JavaScript interop. Injected
    /// properties are filled before OnInitialized runs, so the handler can use it as soon as it is
    /// registered.
    /// </summary>
    [Inject]
    private Microsoft.JSInterop.IJSRuntime JSRuntime { get; set; }
    
    /// <summary>
    /// Source of the user's appearance settings. They are read once in OnInitialized, so later
    /// changes to the configuration do not reach this page until it is initialized again.
    /// </summary>
    [Inject]
    private ViewModelBase ViewModel { get; set; }
    
    /// <summary>
    /// Holds the flag that lets other code skip one back navigation. The back-button handler both
    /// reads and clears it, so this page changes state it shares with the rest of the app through
    /// the injected view model.
    /// </summary>
    [Inject]
    public MainLayoutViewModel MainLayoutViewModel { get; set; }

    /// <summary>
    /// Static so that the lambdas in the static item lists, which cannot reach instance members,
    /// can read it. Each instance writes it in OnInitialized, so the value seen at render time is
    /// the one written by whichever instance initialized last. It is passed to the status component
    /// as its FontSize.
    /// </summary>
    private static Core.Enums.ApplicationFontSizes _fontSize;

    /// <summary>
    /// Null until OnInitialized assigns it. Blazor runs OnInitialized before the first
    /// BuildRenderTree, so both the render loop and CloseAllPanels find it set. Its order is the
    /// order the sections appear on screen.
    /// </summary>
    private List<ExpansionSection> _expansionSections;

    /// <summary>
    /// A static auto-property for the same reason as _fontSize. The status fragment is defined in a
    /// static initializer and reads this value each time it renders, not when the list is created.
    /// </summary>
    private static bool _isDarkTheme { get; set; }
    /// <summary>
    /// Set once by Dispose(bool), so that repeated Dispose calls do not unregister from the
    /// messenger a second time.
    /// </summary>
    private bool _disposed;

    /// <summary>
    /// Runs once per component instance, before the first render. It fills the static appearance
    /// fields, builds the sections and hooks up back navigation.
    /// </summary>
    protected override void OnInitialized()
    {
        // Writing to a static field means this value also becomes what every other live instance's
        // status fragment shows on its next render.
        _isDarkTheme = ViewModel.UserApplicationConfiguration.IsDark;
        // Copied the same way as the theme flag. It is read later by the status fragment, so it
        // only has to be set before the first render, which it is.
        _fontSize = ViewModel.UserApplicationConfiguration.FontSize;

        // Builds a new wrapper list for this instance, but the item objects inside it are the
        // shared static ones. Expanded or collapsed state on those items therefore carries over
        // between visits to the page.
        _expansionSections = InitContent();

        //This registered message is used to perform back button navigation within this blazor page.
        WeakReferenceMessenger.Default.Register<BlazorPageBackButtonPressedMessage>(this, async (r, m) =>
        {
            // When the flag is set, this press is used up without navigating. For example, if the
            // flag is true, the first press resets it to false and returns, and the second press
            // reaches history.back. Each time the flag is set, exactly one back press is skipped.
            if (MainLayoutViewModel.IsBackNavigationOnHistoryIgnored)
            {
                // Clearing the flag before returning is what makes the skip one-shot. Without this
                // line, every later back press would also be swallowed and the page could not be
                // left with the back button.
                MainLayoutViewModel.IsBackNavigationOnHistoryIgnored = false;
                return;
            }

            // Moves the web view's browser history one step back through JavaScript interop, to
            // whatever page came before "/faq" in that history. The call is awaited inside the
            // async handler.
            await JSRuntime.InvokeVoidAsync("history.back");
        });
    }
    
    #region EXPANSION PANEL

    /// <summary>
    /// First of four static lists, holding eleven items. Each ExpansionPanelItem pairs a question
    /// (Text) with a render fragment (ExpandableContent) that writes the answer when the panel
    /// renders it. Because the list is static, these objects and their IsExpanded flags are shared
    /// by all page instances and last for the app's lifetime.
    /// </summary>
    private static List<ExpansionPanelItem> _dalvinorMobileItems = new List<ExpansionPanelItem>
    {
        new ExpansionPanelItem
        {
            // The question text shown as the panel heading, whether the panel is collapsed or
            // expanded.
            Text = "How do I customize the dashboard?",
            ExpandableContent = builder =>
            {
                // AddMarkupContent inserts the string as raw HTML rather than encoded text, so the
                // tags in it become real elements. Numbers with a leading zero are ordinary
                // decimal ints (00 is 0, 01 is 1). They are the fixed sequence numbers Blazor's
                // diff uses to match frames between renders.
                builder.AddMarkupContent(00, "<div>You may customize the side menu and dashboard to suit your preferences.</div>");
                builder.AddMarkupContent(01, "<ul class='margin-left20 margin-top margin-bottom'><li class='list-style-disk'>Select the side menu button (top left)</li><li class='list-style-disk'>Select the pencil icon (top right)</li><li class='list-style-disk'>Drag and drop menu items into your preferred order</li><li class='list-style-disk'>Click 'Save'</ul>");
                // The image source is an absolute https address, so the picture is fetched over
                // the network when this answer renders instead of coming from the app package.
                builder.AddMarkupContent(02, "<div class='image-container'><img src='https://faqcdn.example/apamobile-faq-images/apamobile/how-to-customize-the-dashboard.png' /></div>");
            }
        },
        new ExpansionPanelItem
        {
            Text = "How do I enable dark mode?",
            ExpandableContent = builder =>
            {
                // The "\r\n" inside the div is whitespace, which HTML collapses to a single space.
                // Both sentences therefore render in one paragraph, not on separate lines.
                builder.AddMarkupContent(00, "<div>You are able to select your preferred theme, either dark or light mode.\r\nCurrently this is only supported within the updated portions of the DALVINOR Pilot App, such as Trip Information, Reserve, Inbox, and SENTINEL Pay Audit. Expect that legacy applications will be updated and improved to support the new themes.</div>");
                builder.AddMarkupContent(01, "<ul class='margin-left20 margin-top margin-bottom'><li class='list-style-disk'>Select the gear icon (top right)</li><li class='list-style-disk'>Under Appearance, select 'Theme'</li><li class='list-style-disk'>Select preferred theme</li><li class='list-style-disk'>Click 'Save'</ul>");
                builder.AddMarkupContent(02, "<div class='margin-bottom'><b>NOTE:</b> Future releases will have the capability to respond to your mobile device's dark mode settings.</div>");
                builder.AddMarkupContent(03, "<div class='image-container'><img src='https://faqcdn.example/apamobile-faq-images/apamobile/how-to-enable-dark-mode.png' /></div>");
            }
        },
        new ExpansionPanelItem
        {
            Text = "How do I change the text and icon sizes?",
            ExpandableContent = builder =>
            {
                builder.AddMarkupContent(00, "<div>You may select smaller or larger text and icon sizes used by the application. To set up:</div>");
                builder.AddMarkupContent(01, "<ul class='margin-left20 margin-top margin-bottom'><li class='list-style-disk'>Select the gear icon (top right)</li><li class='list-style-disk'>Under Appearance, select 'Text and icon sizes'</li><li class='list-style-disk'>Select preferred size</li><li class='list-style-disk'>Click 'Save'</ul>");
                builder.AddMarkupContent(02, "<div class='image-container'><img src='https://faqcdn.example/apamobile-faq-images/apamobile/how-to-change-the-text-size.png' /></div>");
            }
        },
        new ExpansionPanelItem
        {
            Text = "How do I set up the SABRE password?",
            ExpandableContent = builder =>
            {
                builder.AddMarkupContent(00, "<div>The SABRE password is saved locally to the device. If you change your SABRE password with AA, you will need to update it in DALVINOR Pilot as well.</div>");
                builder.AddMarkupContent(01, "<ul class='margin-left20 margin-top margin-bottom'><li class='list-style-disk'>Select the gear icon (top right)</li><li class='list-style-disk'>Under Authentication, select 'SABRE password'</li><li class='list-style-disk'>Enter your SABRE password</li><li class='list-style-disk'>Click 'Save'</ul>");
                builder.AddMarkupContent(02, "<div><b>NOTE:</b></div>");
                // A second list after the bold NOTE heading. With its own margin classes it
                // appears as a separate block from the steps list above it.
                builder.AddMarkupContent(03, "<ul class='margin-left20 margin-top margin-bottom'><li class='list-style-disk'>Upon successful completion, you will receive an interaction stating that your SABRE password has been successfully saved.</li><li class='list-style-disk'>SABRE accounts lock after 3 failed log-in attempts.</li></ul>");
                builder.AddMarkupContent(04, "<div class='image-container'><img src='https://faqcdn.example/apamobile-faq-images/apamobile/how-to-set-up-the-SABRE-password.png' /></div>");
            }
        },        
        new ExpansionPanelItem
        {
            Text = "My SABRE password is not working.",
            ExpandableContent = builder =>
            {
                builder.AddMarkupContent(00, "<div>If you have recently changed your password, confirm it has been updated in DALVINOR Pilot as well.</div>");
                builder.AddMarkupContent(01, "<div class='margin-top'><b>NOTE:</b> SABRE accounts lock after 3 failed log-in attempts. Make sure it is updated in this app.</div>");
            }
        },
        new ExpansionPanelItem
        {
            Text = "How do I reset/update my SABRE password?",
            ExpandableContent = builder =>
            {
                builder.AddMarkupContent(00, "<div>If you have recently changed your password, confirm it has been updated in DALVINOR Pilot as well.</div>");
                builder.AddMarkupContent(01, "<div class='margin-top margin-bottom'><b>NOTE:</b> This must be done by contacting AA. SABRE is not owned by DALVINOR.</div>");
                builder.AddMarkupContent(02, "<div>Call the AA IT Helpdesk at 800-555-0100 or 800-555-0101, or you may reset via the JetNet “Forgot Password” link.</div>");
                builder.AddMarkupContent(03, "<ul class='margin-left20 margin-top margin-bottom'><li class='list-style-disk'>You will be sent to the AA portal.</li><li class='list-style-disk'>Navigate the screens to reset both SABRE and JetNet passwords. Both must be reset.</li><li class='list-style-disk'>Follow this procedure for SABRE/JetNet password resets every 90 days.</li></ul>");
            }
        },
        new ExpansionPanelItem
        {
            Text = "How do I set up Face ID and biometric login?",
            ExpandableContent = builder =>
            {
                builder.AddMarkupContent(00, "<div>This application supports biometric login, whether it is Face ID or Fingerprint ID.</div>");
                builder.AddMarkupContent(01, "<ul class='margin-left20 margin-top margin-bottom'><li class='list-style-disk'>Select the gear icon (top right)</li><li class='list-style-disk'>Under Authentication, enable 'Allow biometry'</li><li class='list-style-disk'>Set up the biometry authentication on your mobile device if not previously set up</li></ul>");
            }
        },
        new ExpansionPanelItem
        {
            Text = "What version of the DALVINOR Pilot Application is installed?",
            ExpandableContent = builder =>
            {
                builder.AddMarkupContent(00, "<ul class='margin-left20 margin-top margin-bottom'><li class='list-style-disk'>Select the side menu button (top left)</li><li class='list-style-disk'>Under Personal, select 'About App'</li><li class='list-style-disk'>The installed version is displayed at the top</li></ul>");
            }
        },
        new ExpansionPanelItem
        {
            Text = "How do I send technical feedback?",
            ExpandableContent = builder =>
            {
                builder.AddMarkupContent(00, "<div>You may send technical feedback regarding Mobile App 2.0 to the DALVINOR IT Developers and pilot volunteers on the IT Steering Committee.</div>");
                builder.AddMarkupContent(01, "<ul class='margin-left20 margin-top margin-bottom'><li class='list-style-disk'>Select the side menu button (top left)</li><li class='list-style-disk'>Under Personal, select 'Feedback'</li><li class='list-style-disk'>An email will open in your mobile device’s email client</li></ul>");
            }
        },
        new ExpansionPanelItem
        {
            Text = "How do I change my DALVINOR password?",
            ExpandableContent = builder =>
            {
                builder.AddMarkupContent(00, "<div>DALVINOR passwords can only be updated through the DALVINOR website. Use this link to change your password: Change Password</div>");
            }
        },
        new ExpansionPanelItem
        {
            Text = "My DALVINOR password is not working.",
            ExpandableContent = builder =>
            {
                builder.AddMarkupContent(00, "<div>Steps to take when your DALVINOR password is not working:</div>");
                builder.AddMarkupContent(01, "<ul class='margin-left20 margin-top margin-bottom'><li class='list-style-disk'>Ensure you have internet connection when attempting to log in</li><li class='list-style-disk'>If you have recently changed your password, log in using the new password</li><li class='list-style-disk'>If you are a retiree, you will not have access to DALVINOR Pilot, but you may use the DALVINOR website.</li><li class='list-style-disk'>Contact DALVINOR Helpdesk at 800-555-0102 if you are still having problems</li></ul>");
            }
        }
    };
    
    #endregion

    #region INBOX

    /// <summary>
    /// Second static list, holding eight items and shaped the same way: question text plus a
    /// fragment of fixed markup. Its objects are shared across instances like the first list.
    /// </summary>
    private static List<ExpansionPanelItem> _inboxItems = new List<ExpansionPanelItem>
    {
        new ExpansionPanelItem
        {
            Text = "How do I delete messages?",
            ExpandableContent = builder =>
            {
                builder.AddMarkupContent(00, "<div>There are two options for deleting inbox notification messages.</div>");
                // One list holds two long entries. Each entry is a single li, so the detailed
                // instructions stay inside one bullet.
                builder.AddMarkupContent(01, "<ul class='margin-left20 margin-top margin-bottom'><li class='list-style-disk'>Swipe to Delete: While viewing the inbox, you can swipe right-to-left over the specific notification message. This will open an interaction where you can select to DELETE the message or mark it READ/UNREAD.</li><li class='list-style-disk'>Bulk Deletion: Long press on a notification to open an interaction dialogue. Here you can either SELECT ALL or select individual messages to delete. When completed, select the trash can icon (top right) to delete the selected messages. Additionally, you can also select the mail icon to mark all messages as READ/UNREAD.</li></ul>");
                builder.AddMarkupContent(02, "<div class='margin-top margin-bottom'><b>NOTE:</b> If you only want to delete a subset of notifications, filter the messages before you perform the bulk deletion.</div>");
                // The double-image container holds two img elements side by side. The first one's
                // padding-right and margin-bottom classes keep a gap between them.
                builder.AddMarkupContent(03, "<div class='double-image-container'><img class='padding-right margin-bottom' src='https://faqcdn.example/apamobile-faq-images/inbox/how-to-delete-messages.png' /><img src='https://faqcdn.example/apamobile-faq-images/inbox/how-to-delete-messages-bulk-mode.png' /></div>");
            }
        },        
        new ExpansionPanelItem
        {
            Text = "How do I filter messages?",
            ExpandableContent = builder =>
            {
                builder.AddMarkupContent(00, "<div>At the top of the inbox, there are now filter options that are user selectable. To interact with these, select a filter, then swipe left and right to access all options.</div>");
                builder.AddMarkupContent(01, "<ul class='margin-left20 margin-top margin-bottom'><li class='list-style-disk'>Important: Filters and displays all notification categories you have configured and set up as important</li><li class='list-style-disk'>Unread: Filters and displays all unread notifications</li><li class='list-style-disk'>Flagged: Filters and displays all flagged notifications</li><li class='list-style-disk'>Category: Opens a category selection prompt</li><li class='list-style-disk'>Date: Opens a date range selection prompt</li><li class='list-style-disk'>Clear Filters: Clears all selected filters</li></ul>");
                builder.AddMarkupContent(02, "<div class='image-container'><img src='https://faqcdn.example/apamobile-faq-images/inbox/how-to-filter-messages.png' /></div>");
            }
        },
        new ExpansionPanelItem
        {
            Text = "How do I set up different alert ringtones for push notifications?",
            ExpandableContent = builder =>
            {
                builder.AddMarkupContent(00, "<div>You may select different ringtone alerts for multiple notification categories. To manage push notifications sounds:</div>");
                builder.AddMarkupContent(01, "<ul class='margin-left20 margin-top margin-bottom'><li class='list-style-disk'>Select the gear icon (top right)</li><li class='list-style-disk'>Under Notifications, select 'Manage notifications'</li><li class='list-style-disk'>Expand each category to view subcategories</li><li class='list-style-disk'>Select the gear icon next to the category or subcategory you wish to set up</li><li class='list-style-disk'>Select the link with the musical note icon opposite the 'Apply Sound' option</li><li class='list-style-disk'>Select your preferred sound (sound will play), then click 'Save'</li><li class='list-style-disk'>Continue set up of more categories or subcategories, or click 'Save' to exit</li></ul>");
                builder.AddMarkupContent(02, "<div class='image-container'><img src='https://faqcdn.example/apamobile-faq-images/inbox/how-to-set-up-different-alerts.png' /></div>");
            }
        },        
        new ExpansionPanelItem
        {
            Text = "How do I manage notification categories?",
            ExpandableContent = builder =>
            {
                builder.AddMarkupContent(00, "<div>To select categories of the notifications you wish to receive:</div>");
                builder.AddMarkupContent(01, "<ul class='margin-left20 margin-top margin-bottom'><li class='list-style-disk'>Select the gear icon (top right)</li><li class='list-style-disk'>Under Notifications, select 'Manage notifications'</li><li class='list-style-disk'>Select the gear icon next to the category or subcategory you wish to set up</li><li class='list-style-disk'>Enable toggle for ‘Notifications’</li><li class='list-style-disk'>Click ‘x’ icon in popup (top right) to close it</li><li class='list-style-disk'>Continue set up of more categories or subcategories, or click 'Save' to exit</li></ul>");
                builder.AddMarkupContent(02, "<div class='image-container'><img src='https://faqcdn.example/apamobile-faq-images/inbox/how-to-manage-notification-categories.png' /></div>");
            }
        },
        new ExpansionPanelItem
        {
            Text = "What is an important notification?",
            ExpandableContent = builder =>
            {
                builder.AddMarkupContent(00, "<div>Important notifications are messages you feel are most relevant to you. By setting a category as an important, these messages will be shown to you each time you visit the inbox. Additionally, a red ball exclamation will appear next to the message subject to identify it as important.</div>");
                builder.AddMarkupContent(01, "<div>To set up important messages:</div>");
                builder.AddMarkupContent(02, "<ul class='margin-left20 margin-top margin-bottom'><li class='list-style-disk'>Select the gear icon (top right)</li><li class='list-style-disk'>Under Notifications, select 'Manage notifications'</li><li class='list-style-disk'>Select the gear icon next to the category or subcategory you wish to set up</li><li class='list-style-disk'>Enable toggle for ‘Set as important’</li><li class='list-style-disk'>Click ‘x’ icon (top right) to close popup</li><li class='list-style-disk'>Continue set up of more categories or subcategories, or click 'Save' to exit</li></ul>");
                builder.AddMarkupContent(03, "<div class='image-container'><img src='https://faqcdn.example/apamobile-faq-images/inbox/what-is-priority-notification.png' /></div>");
            }
        },        
        new ExpansionPanelItem
        {
            Text = "How do I flag a message?",
            ExpandableContent = builder =>
            {
                builder.AddMarkupContent(00, "<div>Select the flag icon to flag/unflag individual messages. By flagging a message, this will identify it for filtering.</div>");
                builder.AddMarkupContent(01, "<div>To flag/unflag a message:</div>");
                builder.AddMarkupContent(02, "<ul class='margin-left20 margin-top margin-bottom'><li class='list-style-disk'>Select the bell icon (top right)</li><li class='list-style-disk'>Press the flag icon to the right of the message to flag it</li><li class='list-style-disk'>Press the flag icon again to unflag the message</li></ul>");
                builder.AddMarkupContent(03, "<div class='image-container'><img src='https://faqcdn.example/apamobile-faq-images/inbox/how-to-flag-message.png' /></div>");
            }
        },        
        new ExpansionPanelItem
        {
            Text = "What does the red badge on the bell notification icon indicate?",
            ExpandableContent = builder =>
            {
                builder.AddMarkupContent(00, "<div>The red badge indicates you have unread notifications. You must read or delete all messages to remove the badge indication.</div>");
                builder.AddMarkupContent(01, "<div class='image-container'><img src='https://faqcdn.example/apamobile-faq-images/inbox/what-red-badge-bell-indicate.png' /></div>");
            }
        },
        new ExpansionPanelItem
        {
            Text = "How do I set up and change My Open Time (MyOT) notification preferences?",
            ExpandableContent = builder =>
            {
                builder.AddMarkupContent(00, "<div>MyOT notification preferences are managed within the TASC SABRE application.</div>");
                builder.AddMarkupContent(01, "<ul class='margin-left20 margin-top margin-bottom'><li class='list-style-disk'>From the Dashboard, select 'SABRE'</li><li class='list-style-disk'>Select 'DECS Links\", then 'MyOT'</li><li class='list-style-disk'>Follow instructions on the screen to either add new or edit existing preferences</li><li class='list-style-disk'>Select 'Send Alerts' to send/activate alerts</li><li class='list-style-disk'>Click 'Save'</li></ul>");
                builder.AddMarkupContent(02, "<div class='image-container'><img src='https://faqcdn.example/apamobile-faq-images/inbox/how-to-setup-to-and-change-my-open-time.png' /></div>");
                builder.AddMarkupContent(03, "<div class='margin-top'><b>NOTE:</b> To ensure these MyOT notifications are sent to your DALVINOR Pilot Inbox, update your delivery address selections:</div>");
                // A second set of steps follows the first image, so this answer alternates list,
                // image, note, list, image, note. Its sequence numbers run 0 through 6 in that
                // order.
                builder.AddMarkupContent(04, "<ul class='margin-left20 margin-top margin-bottom'><li class='list-style-disk'>From the Dashboard, select 'SABRE'</li><li class='list-style-disk'>Select 'DECS Links', then 'MyOT'</li><li class='list-style-disk'>Select 'Change my alert address'</li><li class='list-style-disk'>Next to 'DALVINOR Pilot Inbox/Notifications', make sure the 'Send' box is checked</li><li class='list-style-disk'>Click 'Update' to save your settings</li></ul>");
                builder.AddMarkupContent(05, "<div class='image-container'><img src='https://faqcdn.example/apamobile-faq-images/inbox/how-to-setup-to-and-change-my-open-time_2.png' /></div>");
                builder.AddMarkupContent(06, "<div class='margin-top'><b>NOTE:</b> MyOT notifications can also be set up for delivery by email and SMS deliveries. At this time, we do not recommend utilizing SMS to receive MyOT notifications. Cell phone carriers are currently throttling or blocking all SMS messages, and we cannot guarantee the delivery of notifications when delivered as SMS.</div>");
            }
        }
    };
    
    #endregion

    #region TRIP INFO

    /// <summary>
    /// Third static list, holding five items, all rendered as fixed markup.
    /// </summary>
    private static List<ExpansionPanelItem> _tripInfoItems = new List<ExpansionPanelItem>
    {
        new ExpansionPanelItem
        {
            Text = "What is Trip Info?",
            ExpandableContent = builder =>
            {
                builder.AddMarkupContent(00, "<div>Trip Info is an application designed to put a pilot's flying information in one handy location. Every piece of information is at your fingertips and centralized for ease of access with emphasis on highlighting key information without having to pull up multiple FOS commands.</div>");
                builder.AddMarkupContent(01, "<div>Trip Info is broken down into multiple display pages:</div>");
                builder.AddMarkupContent(02, "<ul class='margin-left20 margin-top'><li class='list-style-disk'><b>Calendar Display</b> - Overview of your monthly schedule, including monthly totals. In addition, an interface is available to pull up your HI1 and HI2. By selecting a sequence you can drill down a level into the sequence overview.</li><li class='list-style-disk'><b>Sequence Display</b> - An expandable breakdown of your sequence. By selecting a specific leg, you can drill down a level to show the flight information for that leg.</li><li class='list-style-disk'><b>Flight Display</b> - The main feature of Trip Info is the flight leg display. Information covering this flight is located in expandable information cards for easy access at the pilot’s fingertips.</li></ul>");
                // A second ul follows the first list as a sibling element. Its larger left margin
                // and latin-style markers make it read as a breakdown of the last bullet above it.
                builder.AddMarkupContent(03, "<ul class='margin-left40'><li class='list-style-latin'><b>KCM</b> - Location, hours, and map information for the airport</li><li class='list-style-latin'><b>CREW</b> - Overview of crew names and contact information for texting and calling. Also a ability to request and display the NS</li><li class='list-style-latin'><b>RELEASE</b> - Overview of key information from the aircraft release presented with dispatch contact information</li><li class='list-style-latin'><b>WEATHER</b></li><li class='list-style-latin'><b>INBOUND FLIGHT</b> - Flight information for the inbound aircraft with crew names and contact information</li><li class='list-style-latin'><b>AIRCRAFT</b> - Overview of the aircraft and its routing, along with a quick link to the SAFE website</li><li class='list-style-latin'><b>LOAD/STANDBY LIST</b> - Overview of the passenger load and standby list</li></ul>");
            }
        },
        new ExpansionPanelItem
        {
            Text = "How do I access the HSS/HI3?",
            ExpandableContent = builder =>
            {
                builder.AddMarkupContent(00, "<div>You can easily access the sequence’s HSS/HI3 by clicking on the sequence number. This will open a popup window displaying the HSS/HI3.</div>");
                builder.AddMarkupContent(01, "<div class='image-container'><img src='https://faqcdn.example/apamobile-faq-images/tripinfo/how-to-access-hss.png' /></div>");
            }
        },        
        new ExpansionPanelItem
        {
            Text = "Where can I find the jet bridge codes?",
            ExpandableContent = builder =>
            {
                builder.AddMarkupContent(00, "<div>Click on the airport identifier (for example, MIA), and the field report will open in a popup window. Jet bridge codes are highlighted in yellow for ease of reference.</div>");
                builder.AddMarkupContent(01, "<div class='image-container'><img src='https://faqcdn.example/apamobile-faq-images/tripinfo/where-to-find-jet-bridge-codes.png' /></div>");
            }
        },        
        new ExpansionPanelItem
        {
            Text = "How do I refresh the information in Trip Info?",
            ExpandableContent = builder =>
            {
                builder.AddMarkupContent(00, "<div>At the bottom left of each card there is a refresh icon. Clicking that will refresh the data. To the right of the refresh button is a timestamp displaying how long it has been since the information was updated.</div>");
                builder.AddMarkupContent(01, "<div class='image-container'><img src='https://faqcdn.example/apamobile-faq-images/tripinfo/how-to-refresh-information-in-trip-info.png' /></div>");
            }
        },        
        new ExpansionPanelItem
        {
            Text = "Is the information stored for offline viewing?",
            ExpandableContent = builder =>
            {
                builder.AddMarkupContent(00, "<div>Offline viewing is available only if the pilot has already accessed their sequence information within the Trip Info app before entering offline mode.</div>");
            }
        }
    };
   

    #endregion

    #region SENTINEL

    /// <summary>
    /// Fourth static list, holding fifteen items. All but one of the answers are fixed markup. The
    /// exception renders a component and reads the static theme and font-size fields.
    /// </summary>
    private static List<ExpansionPanelItem> _sentinelItems = new List<ExpansionPanelItem>
    {
        new ExpansionPanelItem
        {
            Text = "What is SENTINEL?",
            ExpandableContent = builder =>
            {
                builder.AddMarkupContent(00, "<div>SENTINEL is the contract enforcement application that DALVINOR has developed to assist in monitoring compliance with the contract. There are three components to SENTINEL:</div>");
                builder.AddMarkupContent(01, "<ul class='margin-left20 margin-top margin-bottom'><li class='list-style-disk'>Pay Audit - Overview of a pilot's HI1 pay and activity with projected pay based on the hourly pay rate, while also highlighting any pay events SENTINEL has detected.</li><li class='list-style-disk'>Events - Listing of events detected by SENTINEL broken down into a summary of active and resolved events.</li><li class='list-style-disk'>Global Stats - Global view of events detected by SENTINEL and the value recovered, alone with a breakdown of the top events detected.</li></ul>");
            }
        },
        new ExpansionPanelItem
        {
            Text = "How is SENTINEL monitoring my pay and schedule?",
            ExpandableContent = builder =>
            {
                builder.AddMarkupContent(00, "<div>DALVINOR data servers are monitoring pilots' schedules in real-time. When a sequence completes, the SENTINEL application checks the sequence against the existing contract queries for missing pay, and then continuously monitors until paid. The open architecture nature of the design allows for rapid coding and development of contract queries.</div>");
            }
        },
        new ExpansionPanelItem
        {
            Text = "What is SENTINEL Pay Audit?",
            ExpandableContent = builder =>
            {
                builder.AddMarkupContent(00, "<div>This is a synthetic view of your monthly activity where in addition to the traditional hours the pay based upon your pay rate is also shown.</div>");
                builder.AddMarkupContent(01, "<ul class='margin-left20 margin-top margin-bottom'><li class='list-style-disk'>My Recovered Pay - Only shown if you have pay that has been recovered. This is a running total of what SENTINEL has assisted in recovering for you.</li><li class='list-style-disk'>Calendar - The calendar month allows you to browse backwards and forwards within the available SENTINEL data.</li><li class='list-style-disk'>Summary - Overview of your pay from your HI1 with pay rate applied. If SENTINEL detects a shortfall, a Calculated Total will be included with a breakout of pay owed.</li><li class='list-style-disk'>Errors - Listing of detected pay errors for the current month. You can select the event and drill down to the supporting information.</li><li class='list-style-disk'>Activity - Displays sequences, pay, and vacation on your HI1. At present, it does not show either Training or Reserve days, but these will be included in a future release.</li></ul>");
            }
        },
        new ExpansionPanelItem
        {
            Text = "What does PRV mean before my sequence in Pay Audit?",
            ExpandableContent = builder =>
            {
                builder.AddMarkupContent(00, "<div>This identifies a sequence that began in the previous month.</div>");
            }
        },
        new ExpansionPanelItem
        {
            Text = "Where do I find Training and Reserve days in the Pay Audit activity?",
            ExpandableContent = builder =>
            {
                builder.AddMarkupContent(00, "<div>These days are not currently displayed, but it is in development for a future release.</div>");
            }
        },
        new ExpansionPanelItem
        {
            Text = "Why is Premium pay not shown?",
            ExpandableContent = builder =>
            {
                builder.AddMarkupContent(00, "<div>This is currently in development and will be included in a future release.</div>");
            }
        },
        new ExpansionPanelItem
        {
            Text = "I am a Reserve pilot, and my Pay Audit summary is not correct.",
            ExpandableContent = builder =>
            {
                builder.AddMarkupContent(00, "<div>Currently, SENTINEL Pay Audit does not calculate your adjusted guarantee. The values shown are only the current PPROJ values off your HI1. The adjusted guarantee calculations are currently in development and will be included in a future release.</div>");
            }
        },
        new ExpansionPanelItem
        {
            Text = "What is SENTINEL Events?",
            ExpandableContent = builder =>
            {
                builder.AddMarkupContent(00, "<div>Here, a pilot can view all current contract events SENTINEL has detected for them.</div>");
                builder.AddMarkupContent(01, "<ul class='margin-left20 margin-top margin-bottom'><li class='list-style-disk'>My Events: Provides an overview of the number and value of both Active and Resolved events.</li><li class='list-style-disk'>Active Events: This is a list of all active contract events that are awaiting a resolution. Clicking on the event will open the Event Detail page.</li><li class='list-style-disk'>Resolved Events: This is a list of all events that have been resolved. The 'View All' feature allows you to view to filter all your events.</li></ul>");
                builder.AddMarkupContent(02, "<div>The Event Details page is the complete overview of the SENTINEL contract event. This provides information on the status, event date, date created, hours owed, the pay rate at the time of the event, value owed, contract reference, and sequence information.</div>");
                builder.AddMarkupContent(03, "<ul class='margin-left20 margin-top margin-bottom'><li class='list-style-disk'>Pilot Action: A message from SENTINEL informing the pilot if action is needed.</li><li class='list-style-disk'>References: Each time SENTINEL checks your pay, it will also save the HI1 and HSS. This will list the date saved after the file name.</li><li class='list-style-disk'>Activity: Overview of activity update on the particular SENTINEL contract event.</li><li class='list-style-disk'>Chat: Interaction prompt to open the chat window for this specific SENTINEL event.</li></ul>");
            }
        },
        new ExpansionPanelItem
        {
            Text = "What do event statuses mean?",
            ExpandableContent = builder =>
            {
                // Instead of markup, this fragment opens the EventStatuses component. Its
                // parameters must be added between OpenComponent and CloseComponent, and sequence
                // numbers 0 to 2 identify those frames for diffing.
                builder.OpenComponent<EventStatuses>(0);
                // nameof ties the attribute name to the component's parameter property, so
                // renaming that property keeps the two in step. The value is read when the
                // fragment runs, which makes it reflect the latest OnInitialized of any instance.
                builder.AddAttribute(1, nameof(EventStatuses.IsDarkTheme), _isDarkTheme);
                // Passes the static font-size setting the same way. Like the theme flag, its value
                // is read at render time, not when the static list was built.
                builder.AddAttribute(2, nameof(EventStatuses.FontSize), _fontSize);
                // Closes the component frame opened above. The builder requires every
                // OpenComponent to be matched before the fragment ends.
                builder.CloseComponent();
            }
        },
        new ExpansionPanelItem
        {
            Text = "What is the red ball either next to a SENTINEL event, at the top of the Events tab, or next to the chat icon?",
            ExpandableContent = builder =>
            {
                builder.AddMarkupContent(00, "<div>The red ball highlights that there has been an update or reply since you last viewed the event or chat.</div>");
            }
        },
        new ExpansionPanelItem
        {
            Text = "What is SENTINEL Global Stats?",
            ExpandableContent = builder =>
            {
                builder.AddMarkupContent(00, "<div>This is an overview of the existing contract enforcement queries that SENTINEL has run to date. It shows an overview of Total Value Recovered year to date (YTD) by dollar amount and total hours.</div>");
                builder.AddMarkupContent(01, "<div class='margin-top margin-bottom'>Additionally, this is further broken down into a Top Events list of the dollar amount and frequency of specific contract enforcement queries SENTINEL is running. The Top Events are listed in descending order by frequency of events.</div>");
            }
        },
        new ExpansionPanelItem
        {
            Text = "What does 'Action Required' mean under a SENTINEL Event?",
            ExpandableContent = builder =>
            {
                builder.AddMarkupContent(00, "<div>Within both the Pay Audit and Events page, the pilot can be prompted with action required. This opens an interaction that prompts the pilot to submit a Direct Connect along with the required information to submit.</div>");
            }
        },
        new ExpansionPanelItem
        {
            Text = "What is the SENTINEL event chat feature?",
            ExpandableContent = builder =>
            {
                builder.AddMarkupContent(00, "<div>With every SENTINEL event, the pilot will have the ability to chat with DALVINOR staff and volunteers. This is not a real-time chat, but an ability to streamline communication regarding a specific event. Pilots will be able to provide attachments, such as screenshots of their schedule, as part of the chat log.</div>");
            }
        },        
        new ExpansionPanelItem
        {
            Text = "What contract pay queries does SENTINEL track right now?",
            ExpandableContent = builder =>
            {
                builder.AddMarkupContent(00, "<div>The SENTINEL application is supported by the DALVINOR server infrastructure that is set up to monitor your sequences 24/7. At present, the following pay queries are currently running:</div>");
                builder.AddMarkupContent(01, "<ul class='margin-left20 margin-top margin-bottom'><li class='list-style-disk'>Reassignment Premium</li><li class='list-style-disk'>Sit Time</li><li class='list-style-disk'>Trailing Deadhead</li></ul>");
                builder.AddMarkupContent(02, "<div>In development:</div>");
                builder.AddMarkupContent(03, "<ul class='margin-left20 margin-top margin-bottom'><li class='list-style-disk'>Premium</li><li class='list-style-disk'>Sequence Protection</li><li class='list-style-disk'>Per Diem during Training</li><li class='list-style-disk'>New contract queries!</li></ul>");
                builder.AddMarkupContent(04, "<div>The open architecture nature of the design allows for rapid coding and development of contract queries. Currently, DALVINOR has a dedicated team of five DALVINOR developers and two pilot volunteers that are supporting the development of new contract queries. There are currently 81 queries road-mapped for the team. In addition, the team is identifying and fast-tracking SENTINEL queries that will be implemented with the new contract. The plan is to continually roll out new queries each month. The data set available to DALVINOR, unlike competing products, allows SENTINEL to search previous months whenever a new query is introduced.</div>");
            }
        },        
        new ExpansionPanelItem
        {
            Text = "What is an example of a SENTINEL alert and the process?",
            ExpandableContent = builder =>
            {
                builder.AddMarkupContent(00, "<div>An example of the logic behind SENTINEL monitoring a pilot’s pay for SIT TIME:</div>");
                builder.AddMarkupContent(01, "<ul class='margin-left20 margin-top margin-bottom'><li class='list-style-disk'>At sequence completion, the SENTINEL server will execute checks on the pilot’s sequence to evaluate if SIT TIME pay is owed.</li><li class='list-style-disk'>SENTINEL will create an event if the pilot is owed SIT TIME.</li><li class='list-style-disk'>The computed pay owed will be displayed on the Pay Audit page in red, allowing the pilot to see the computed shortfall.</li><li class='list-style-disk'>The pilot will be alerted that there is no action required. SENTINEL will continue to monitor whether the pay has posted.</li><li class='list-style-disk'>If pay posts properly, SENTINEL will update the event, mark it as resolved, and note that AA has paid the SIT TIME properly.</li><li class='list-style-disk'>If the pay does not post, SENTINEL will notify the pilot that action is required and let them know they need to submit a Direct Connect to AA Crew Comp. A dedicated action window with details and the link to Direct Connect will be provided to the pilot. The pilot can mark this interaction as completed by selecting the 'submitted' action within SENTINEL.</li><li class='list-style-disk'>SENTINEL will continue to monitor until monthly closeout (7th of the month) to determine if pay has posted. If unpaid, the event will automatically be elevated by SENTINEL for internal review at the committee level. This will provide DALVINOR staff and volunteers with a comprehensive list for follow-up to seek pay and compensation from AA on the pilot's behalf.</li><li class='list-style-disk'>DALVINOR staff and volunteers may close out an event as ‘Approved’ when the pilot has been paid; ‘Denied’ when AA has denied the pay; ‘Error’ when a SENTINEL query was determined to have erroneously triggered; or ‘Grievance’ when the event has been added to an existing grievance.</li></ul>");
            }
        } 
    };

    #endregion
    
    /// <summary>
    /// Returns a new list of four ExpansionSection wrappers that point at the static item lists.
    /// The list order sets the order in which sections render. Adding a section takes both a new
    /// static list and a matching entry here.
    /// </summary>
    private List<ExpansionSection> InitContent()
    {
        // Each wrapper holds a reference to a static list, not a copy. CloseAllPanels and the
        // panel components therefore change the same item objects.
        return new List<ExpansionSection>
        {
            new ExpansionSection { Title = "DALVINOR PILOT APP", ExpansionItems = _dalvinorMobileItems },
            new ExpansionSection { Title = "INBOX", ExpansionItems = _inboxItems },
            new ExpansionSection { Title = "TRIP INFO", ExpansionItems = _tripInfoItems },
            new ExpansionSection { Title = "SENTINEL", ExpansionItems = _sentinelItems },
        };
    }
    
    /// <summary>
    /// Builds the render tree by hand: one section element wrapping one panel component per
    /// ExpansionSection. It runs after OnInitialized and again whenever a re-render is requested,
    /// for example by StateHasChanged in CloseAllPanels.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The opening and closing calls must balance. This OpenElement is matched by the
        // CloseElement after the loop, and the class attribute must be added before any child
        // content.
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "faq-container");

        // Sequence numbers 2 to 5 repeat on every pass through the loop. Blazor's sequence numbers
        // identify code positions, not items, so with no key the diff matches panels by position.
        // For example, the four sections produce four components that all sit at sequence 2.
        foreach (var section in _expansionSections)
        {
            // Opens one titled panel component for the current section. The three attributes below
            // are its parameters and must come before CloseComponent.
            builder.OpenComponent<ExpansionPanelWithTitle>(2);
            builder.AddAttribute(3, nameof(ExpansionPanelWithTitle.Title), section.Title);
            // Passes the static list itself, so the child and CloseAllPanels act on the same
            // objects. A change to IsExpanded made by either side is seen by the other on the next
            // render.
            builder.AddAttribute(4, nameof(ExpansionPanelWithTitle.Items), section.ExpansionItems);
            // The cast to Action gives the method group a concrete delegate type, so it can be
            // passed as an attribute value. Every panel receives the same callback, so whenever
            // any panel invokes it, items in all four sections are reset.
            builder.AddAttribute(5, nameof(ExpansionPanelWithTitle.OnPanelClick), (Action)CloseAllPanels);
            builder.CloseComponent();
        }

        // Closes the section element opened before the loop. With zero sections, the output is an
        // empty section element.
        builder.CloseElement();
    }

    /// <summary>
    /// Collapses every item in every section, then asks for a re-render. With lists of 11, 8, 5 and
    /// 15 items, one call sets 39 flags to false. Because the items are static, the reset also
    /// affects any other live instance that shares them.
    /// </summary>
    private void CloseAllPanels()
    {
        foreach (var section in _expansionSections)
        {
            foreach (var item in section.ExpansionItems)
            {
                // A plain property write that the renderer cannot observe by itself. That is why
                // StateHasChanged follows the loops.
                item.IsExpanded = false;
            }
        }
            
        // Queues a re-render of this component so the updated items are passed down to the panels
        // again. Without it, nothing here would re-render until some other event triggered a
        // render.
        StateHasChanged();
    }
    
    /// <summary>
    /// The public IDisposable entry point, which the renderer calls when the page is removed. It
    /// forwards to Dispose(true) and then suppresses finalization, following the standard dispose
    /// pattern that lets a subclass override Dispose(bool).
    /// </summary>
    public void Dispose()
    {
        // Passing true marks this as an explicit dispose, which allows the managed cleanup branch
        // below to run.
        Dispose(true);
        // Tells the garbage collector that no finalizer needs to run for this object, because
        // cleanup has already been done.
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Here disposing is true when called from Dispose() and would be false on a finalizer path,
    /// where managed cleanup is skipped. The _disposed guard makes further calls do nothing.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        // On the second and later calls this check is false, so the messenger is not asked to
        // unregister again.
        if (!_disposed)
        {
            // Managed cleanup runs only on the explicit path, since other managed objects may
            // already be gone during finalization.
            if (disposing)
            {
                // Removes this page's back-button handler. After this, a later message no longer
                // runs history.back on behalf of a page that has left the screen. Without this
                // call, the entry would remain in the weak messenger until the page object is
                // collected.
                WeakReferenceMessenger.Default.Unregister<BlazorPageBackButtonPressedMessage>(this);
            }

            // Set outside the disposing check, so either path marks the object as done and later
            // calls return at once.
            _disposed = true;
        }
    }
}
