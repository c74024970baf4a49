/*
 * Returns a contact list navigation page, taking a flyout page as input.
 */
using DALVINOR.Inbox.Mobile.UI.Pages.ContactList;

namespace DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;

public interface IContactListPageService
{
    ContactListNavigationPage GetContactListPage(FlyoutPage flyoutPage);
}
