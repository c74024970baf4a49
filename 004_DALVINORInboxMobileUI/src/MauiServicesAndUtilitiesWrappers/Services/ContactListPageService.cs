/*
 * Builds contact-list navigation pages on request, giving each ContactListNavigationPage the
 * injected service provider and the flyout page it belongs to.
 */
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;
using DALVINOR.Inbox.Mobile.UI.Pages.ContactList;

namespace DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Services;

public class ContactListPageService : IContactListPageService
{
    private readonly IServiceProvider _serviceProvider;

    public ContactListPageService(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }

#nullable disable
    /// <summary>
    /// Returns a new page on every call; with nullable checks turned off here, a null flyoutPage is
    /// passed through unchecked.
    /// </summary>
    public ContactListNavigationPage GetContactListPage(FlyoutPage flyoutPage)
    {
        return new ContactListNavigationPage(_serviceProvider, flyoutPage);
    }
#nullable enable
}
